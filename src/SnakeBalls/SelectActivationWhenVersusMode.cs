/*
 * Switches an Activator to index 1 in versus mode and index 0 otherwise, re-applying the choice on
 * every game-mode change.
 */
using UnityEngine;
using UniGameMode;
using UniActivation;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/SelectActivationWhenVersusMode")]
    public class SelectActivationWhenVersusMode : MonoBehaviour
    {
        public Activator activator = null;

        void Awake()
        {
            GameModeManager.onGameModeChange += OnGameModeChange;
            // Applied once right away so the selection matches the mode already active before any
            // change event.
            OnGameModeChange();
        }

        void OnDestroy()
        {
            GameModeManager.onGameModeChange -= OnGameModeChange;
        }

        void OnGameModeChange()
        {
            if (VersusModeManager.ModeEnabled == true)
            {
                activator.SelectedIndex = 1;
            }
            else
            {
                activator.SelectedIndex = 0;
            }
        }
    }
}
