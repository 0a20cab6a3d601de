using UnityEngine;
using UniGameMode;

namespace GameFramework.SimpleGame
{
    /// <summary>
    /// Keeps one best score per game mode.
    /// </summary>
    [AddComponentMenu("GameFramework/SimpleGame/ScoreManager_GameMode")]
    public class ScoreManager_GameMode : ScoreManager
    {
        protected override string BestScoreSaveKey
        {
            get { return base.BestScoreSaveKey + "_" + GameModeManager.GameMode; }
        }
    }
}
