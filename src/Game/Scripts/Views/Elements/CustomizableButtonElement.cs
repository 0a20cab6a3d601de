using UnityEngine;
using UnityEngine.UI;

namespace Game.Scripts.Views.Elements
{
    /// <summary>
    /// A popup button whose label and background colour are set from CustomizableButtonParams.
    /// </summary>
    public class CustomizableButtonElement : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private Text _text;
        [SerializeField] private Image _background;

        public Button Button => _button;

        public string Text
        {
            get => _text.text;
            set => _text.text = value;
        }

        public Color Color
        {
            get => _background.color;
            set => _background.color = value;
        }
    }
}
