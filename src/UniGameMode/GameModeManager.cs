using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniGameMode
{
    /// <summary>
    /// Each game mode is a GameObject; the selected one is the only one active (its components,
    /// e.g. VersusModeManager, switch on with it). onGameModeChange follows each selection.
    /// </summary>
    [AddComponentMenu("UniGameMode/GameModeManager")]
    public class GameModeManager : MonoBehaviour
    {
        public static Action onGameModeChange;

        public List<GameObject> gameModes = new List<GameObject>();

        static string gameMode = string.Empty;

        /// <summary>
        /// Name of the selected mode's GameObject; empty before any selection.
        /// </summary>
        public static string GameMode
        {
            get { return gameMode; }
        }

        void Awake()
        {
            if (gameModes.Count > 0)
            {
                SelectGameMode(0);
            }
        }

        public void SelectGameMode(int index)
        {
            for (int i = 0; i < gameModes.Count; i++)
            {
                gameModes[i].SetActive(i == index);
            }

            gameMode = gameModes[index].name;

            if (onGameModeChange != null)
            {
                onGameModeChange();
            }
        }
    }
}
