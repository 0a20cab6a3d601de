/*
 * Chains skin lookups to a parent through the OwnSkins and Parent overrides, and relays the
 * parent's change notifications by subscribing NotifySkinChange to its onSkinChange.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UniSkin
{
    /// <summary>
    /// Reads its own skin (optional), then ParentSkinUser; onSkinChange follows the parent's and
    /// is raised when the parent is set.
    /// </summary>
    [AddComponentMenu("UniSkin/SkinUserSimple")]
    public class SkinUserSimple : SkinUserBase
    {
        public Skin skin;

        SkinUserBase parentSkinUser;

        public SkinUserBase ParentSkinUser
        {
            get { return parentSkinUser; }
            set
            {
                // The old parent is unsubscribed first, so assigning the same parent again leaves
                // one subscription, not two. The final NotifySkinChange runs even for null or an
                // unchanged value.
                if (parentSkinUser != null)
                {
                    parentSkinUser.onSkinChange -= NotifySkinChange;
                }

                parentSkinUser = value;

                if (parentSkinUser != null)
                {
                    parentSkinUser.onSkinChange += NotifySkinChange;
                }

                NotifySkinChange();
            }
        }

        void OnDestroy()
        {
            // Without this, the parent's event would keep calling into a destroyed component.
            if (parentSkinUser != null)
            {
                parentSkinUser.onSkinChange -= NotifySkinChange;
            }
        }

        protected override IEnumerable<Skin> OwnSkins
        {
            // An unset skin still yields a one-element array holding null.
            get { return new[] { skin }; }
        }

        protected override SkinUserBase Parent
        {
            get { return parentSkinUser; }
        }
    }
}
