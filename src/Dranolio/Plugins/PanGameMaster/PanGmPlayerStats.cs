/*
 * Initializes PlayerStats from PlayerData.DefaultPlayerStats on construction, whether or not a
 * connection exists; only the offline path logs a warning. Completion sets IsInitialized and
 * raises Updated, and DoAfterInitialized runs an action at once if that already happened or
 * otherwise waits for the next Updated.
 */
using Game.Scripts.Models;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.PanStats;
using UnityEngine;

namespace Dranolio.Plugins.PanGameMaster
{
    public class PanGmPlayerStats
    {
        public static bool IsInitialized = false;

        public PanGmPlayerStats()
        {
            if (!Controllers.InternetConnectionController.HasConnection)
            {
                Log.Warning($"No Internet Connection! Read from ObscuredPrefs", string.Empty);
                InitializeInOfflineMode();
                return;
            }
            InitializeInOfflineMode();
        }

        public static event System.Action Updated;
        
        private static void InitializeInOfflineMode()
        {
            PlayerStats.Initialize(PlayerData.DefaultPlayerStats);
            IsInitialized = true;
            Updated?.Invoke();
        }

        public static void DoAfterInitialized(System.Action action)
        {
            if (IsInitialized)
            {
                action();
            }
            else
            {
                // The local handler removes itself after one call, so each queued action runs
                // once.
                void EventHandler()
                {
                    action();
                    Updated -= EventHandler;
                }

                Updated += EventHandler;
            }
        }

        protected static readonly PanLog.PanLog Log = new PanLog.PanLog(nameof(PanGmRemoteSettings), DebugLevels.Info);
    }
    }
