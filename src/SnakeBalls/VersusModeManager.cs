using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// Versus mode (the player against AI snakes) is on while this component is enabled; the game
    /// mode turns it on and off with its GameObject.
    /// </summary>
    [AddComponentMenu("SnakeBalls/VersusModeManager")]
    public class VersusModeManager : MonoBehaviour
    {
        static VersusModeManager instance;

        public static bool ModeEnabled { get { return instance != null; } }

        void OnEnable()
        {
            instance = this;
        }

        void OnDisable()
        {
            if (instance == this)
                instance = null;
        }
    }
}
