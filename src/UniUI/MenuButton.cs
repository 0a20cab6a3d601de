using UnityEngine;
using UnityEngine.UI;

namespace UniUI
{
    /// <summary>
    /// Calls OnClick when the Button on the same GameObject is clicked.
    /// </summary>
    [AddComponentMenu("UniUI/MenuButton")]
    public class MenuButton : MonoBehaviour
    {
        Button button;

        void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(OnClick);
        }

        void OnDestroy()
        {
            button.onClick.RemoveListener(OnClick);
        }

        public virtual void OnClick()
        {
        }
    }
}
