using UnityEngine;
using UnityEngine.UI;

namespace SnakeBalls
{
    /// <summary>
    /// Shows the score manager's score and best score (with the placement in versus mode); read
    /// every frame, so both stay current while playing and at game over.
    /// </summary>
    [AddComponentMenu("SnakeBalls/ScoreText")]
    public class ScoreText : MonoBehaviour
    {
        public Text scoreText;
        public Text bestScoreText;

        void Update()
        {
            var scoreManager = GameFramework.SimpleGame.ScoreManager.Instance;
            if (scoreManager == null)
            {
                return;
            }

            scoreText.text = scoreManager.ScoreDisplay;
            bestScoreText.text = scoreManager.BestScoreDisplay;
        }
    }
}
