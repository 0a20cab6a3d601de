/*
 * Bundles the label, color and click action for one button. GeneralInformationPopupParams accepts
 * up to three of these.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Game.Scripts.Models
{
    public class CustomizableButtonParams
    {
        public CustomizableButtonParams(string text, Color color, UnityAction action)
        {
            Text = text;
            Color = color;
            Action = action;
        }

        public string Text;
        public Color Color;
        public UnityAction Action;
    }
}
