/*
 * Reports two game events through the inherited Report, each as an event name plus a dictionary of
 * named values.
 */
using System.Collections.Generic;
using Dranolio.Plugins.PanAnalytics;

namespace Game.Scripts.Controllers
{
    /// <summary>
    /// The game's analytics: the framework's events plus the game's own.
    /// </summary>
    public class AnalyticsController : PanAnalyticsController
    {
        /// <summary>
        /// A single instance, made with new when the class is first used, not taken from a scene.
        /// </summary>
        public static AnalyticsController Instance { get; } = new AnalyticsController();

        public void ReportSnakeSkinUnlocked(string skinId)
        {
            // The event name and the SkinId key are literal strings, so changing either changes
            // what gets reported.
            Report("Snake Skin Unlocked", new Dictionary<string, object>
            {
                {"SkinId", skinId}
            });
        }

        public void ReportChallengeGameStartEvent(int challengeNo, string challengeName, bool continueUsed)
        {
            Report("Challenge Game Start", new Dictionary<string, object>
            {
                {"ChallengeNo", challengeNo},
                {"ChallengeName", challengeName},
                {"ContinueUsed", continueUsed}
            });
        }
    }
}
