/*
 * Binds an input field to UsernameManager.PlayerUsername. On awake it fills the field and adds
 * listeners. Each edit writes the new text to the manager, and ending an edit reloads the field
 * from the manager's stored value. The listeners are removed in OnAwakeEnd, and loading a game
 * reactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/PlayerUsernameField")]
    public class PlayerUsernameField : GameFramework.GameBehaviour
    {
        public InputField inputField;
        protected override void OnLoadGame()
        {
            base.OnLoadGame();

            gameObject.SetActive(true);
        }

        protected override void OnGameStart()
        {
            base.OnGameStart();
        }

        protected override void OnAwake()
        {
            base.OnAwake();

            inputField.text = UsernameManager.PlayerUsername;

            inputField.onValueChanged.AddListener(OnValueChanged);
            inputField.onEndEdit.AddListener(OnEndEdit);
        }

        protected override void OnAwakeEnd()
        {
            base.OnAwakeEnd();

            inputField.onValueChanged.RemoveListener(OnValueChanged);
            inputField.onEndEdit.RemoveListener(OnEndEdit);
        }

        void OnValueChanged(string value)
        {
            UsernameManager.PlayerUsername = value;
        }

        void OnEndEdit(string value)
        {
            inputField.text = UsernameManager.PlayerUsername;
        }
    }
}
