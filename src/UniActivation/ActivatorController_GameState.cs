using GameFramework;
using UnityEngine;

namespace UniActivation
{
    /// <summary>
    /// Keeps activator on the child of the game's state: 0 menu, 1 playing, 2 game over.
    /// </summary>
    [AddComponentMenu("UniActivation/ActivatorController_GameState")]
    public class ActivatorController_GameState : MonoBehaviour
    {
        public Activator activator;

        GameState shownState = (GameState)(-1);

        void LateUpdate()
        {
            GameState state = GameFramework.Game.Instance.State;

            if (state != shownState)
            {
                shownState = state;
                activator.SelectedIndex = (int)state;
            }
        }
    }
}
