/*
 * Abstract input source. Subclasses report whether input is pressed and give a horizontal target.
 * They may accept a rectification offset, which is ignored by default, and call NotifyOnDown to
 * raise onDown.
 */
using UnityEngine;
using System;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/BaseInput")]
    public abstract class Input_Base : MonoBehaviour
    {
        public Action onDown;
        public virtual float Rectification { set { } }

        public abstract bool Pressed { get; }
        public abstract float HorizontalTarget { get; }
        protected void NotifyOnDown()
        {
            if (onDown != null)
                onDown();
        }
    }
}
