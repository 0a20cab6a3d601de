// Stand-in for Unity's uGUI (UnityEngine.UI) controls: they hold their state and fire their events; a host clicks a
// button with button.onClick.Invoke() and types with inputField.text = ... (onValueChanged) / onEndEdit.Invoke(text).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string _text = string.Empty;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        /// <summary>Setting a different text fires onValueChanged, as in Unity.</summary>
        public string text
        {
            get => _text;
            set
            {
                value = value ?? string.Empty;
                if (_text == value)
                {
                    return;
                }
                _text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped,
        }

        public RectTransform content { get; set; }

        public MovementType movementType { get; set; } = MovementType.Elastic;

        /// <summary>Held as set (1 = top); no layout measures the content here.</summary>
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}
