using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// The player's place in a versus run among placesCount snakes. A run starts last; each AI
    /// spawned ahead is a better snake the player has caught up with (one place up), each AI
    /// spawned behind is a worse snake that caught up with the player (one place down). The place
    /// is shown through ScoreManager_SnakeBalls.Placement.
    /// </summary>
    [AddComponentMenu("SnakeBalls/PlacementManager")]
    public class PlacementManager : MonoBehaviour
    {
        public int placesCount = 50;

        static PlacementManager instance;
        public static PlacementManager Instance { get { return instance; } }

        int placement;

        /// <summary>
        /// Some snake is still ahead of the player.
        /// </summary>
        public bool CanSpawnBetter { get { return placement > 1; } }

        /// <summary>
        /// Some snake is still behind the player.
        /// </summary>
        public bool CanSpawnWorst { get { return placement < placesCount; } }

        /// <summary>
        /// 1 gives "1st", 2 "2nd", 3 "3rd", 11 "11th", 22 "22nd".
        /// </summary>
        public static string GetPlacementDisplay(int placement)
        {
            string suffix = "th";
            if (placement % 100 < 11 || placement % 100 > 13)
            {
                switch (placement % 10)
                {
                    case 1: suffix = "st"; break;
                    case 2: suffix = "nd"; break;
                    case 3: suffix = "rd"; break;
                }
            }

            return placement + suffix;
        }

        public void NotifySpawnAI(bool better)
        {
            SetPlacement(better ? placement - 1 : placement + 1);
        }

        public void NotifyWinner()
        {
            SetPlacement(1);
        }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Debug.LogWarning("A singleton can only be instantiated once!");
                Destroy(gameObject);
            }
        }

        void Start()
        {
            SetPlacement(placesCount);
        }

        void OnEnable()
        {
            GameFramework.Game.onLoadGameEnd += OnLoadGameEnd;
        }

        void OnDisable()
        {
            GameFramework.Game.onLoadGameEnd -= OnLoadGameEnd;
        }

        void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        void OnLoadGameEnd()
        {
            SetPlacement(placesCount);
        }

        void SetPlacement(int value)
        {
            placement = value;

            if (ScoreManager_SnakeBalls.Instance_SnakeBalls != null)
                ScoreManager_SnakeBalls.Instance_SnakeBalls.Placement = placement;
        }
    }
}
