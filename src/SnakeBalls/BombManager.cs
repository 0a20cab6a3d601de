using System.Collections.Generic;
using SnakeBalls.PowerUpControllers;
using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// Bomb settings. Bombs exist while this component is enabled; the player's snake breaking a
    /// bomb block sets off bombController, and a launch breaks every block on screen.
    /// </summary>
    [AddComponentMenu("SnakeBalls/BombManager")]
    public class BombManager : MonoBehaviour
    {
        public float StartBombValue = 5;
        public BombController bombController;

        static BombManager instance;
        public static BombManager Instance { get { return instance; } }

        public static bool BombAvailable { get { return instance != null && instance.isActiveAndEnabled; } }

        public void NotifyBombLaunch()
        {
            // A copy, since a killed block leaves BlockManager's list.
            foreach (var block in new List<Block>(BlockManager.Instance.Blocks))
            {
                if (block.Position.y >= Spawner.Instance.Bottom && block.Position.y <= Spawner.Instance.Top)
                    block.Kill(null);
            }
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

        void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }
    }
}
