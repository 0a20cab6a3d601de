/*
 * Extends the game-mode score manager so that, in versus mode, both the current and best score
 * texts show a placement followed by the points, and keeps the best placement in PlayerPrefs. A
 * smaller placement number counts as better, and onPlacementChange fires only when Placement
 * actually changes.
 */
using System;
using UnityEngine;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/ScoreManager_SnakeBalls")]
    public class ScoreManager_SnakeBalls : GameFramework.SimpleGame.ScoreManager_GameMode
    {
        static string bestPlacement_saveKey = "BestPlacement";
        public static Action onPlacementChange;

        public static ScoreManager_SnakeBalls Instance_SnakeBalls
        {
            get
            {
                // Null when the registered ScoreManager instance is some other subclass.
                return GameFramework.SimpleGame.ScoreManager.Instance as ScoreManager_SnakeBalls;
            }
        }

        public override string ScoreDisplay
        {
            get
            {
                if (VersusModeManager.ModeEnabled)
                {
                    return GetScoreDisplay(placement, Score);
                }

                return base.ScoreDisplay;

            }
        }

        public override string BestScoreDisplay
        {
            get
            {
                if (VersusModeManager.ModeEnabled)
                {
                    return GetScoreDisplay(BestPlacement, BestScore);
                }

                return base.BestScoreDisplay;
            }
        }

        int placement = 0;

        public int Placement
        {
            get
            {
                return placement;
            }
            set
            {
                if (placement == value)
                {
                    return;
                }

                placement = value;

                // Records a new best only when saving is on and the place is lower, e.g. best 10
                // then placement 3 stores 3, while a later 5 leaves 3.
                if (saveBestScore && placement < _BestPlacement)
                {
                    _BestPlacement = placement;
                }

                if (onPlacementChange != null)
                {
                    onPlacementChange.Invoke();
                }
            }
        }

        public int BestPlacement
        {
            get
            {
                return _BestPlacement;
            }
        }

        int _BestPlacement
        {
            get
            {
                // Defaults to placesCount when nothing is stored; the default argument is
                // evaluated on every read, so PlacementManager.Instance must exist even once a
                // value is saved.
                return PlayerPrefs.GetInt(bestPlacement_saveKey, PlacementManager.Instance.placesCount);
            }
            set
            {
                Debug.Log("_BestPlacement = " + value);
                PlayerPrefs.SetInt(bestPlacement_saveKey, value);
            }
        }

        string GetScoreDisplay(int placement, int score)
        {
            // Yields the placement text directly followed by the points, e.g. a score of 120 ends
            // in "(120pt)".
            return PlacementManager.GetPlacementDisplay(placement) + "(" + score + "pt)";
        }
    }
}
