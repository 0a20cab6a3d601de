/*
 * Forwards both timing calls unchanged to the plugin's CoroutineController of the same name,
 * keeping its parameters and their defaults, so game code can use the shorter namespace.
 */
using System;

namespace Controllers
{
    /// <summary>
    /// The game's name for Dranolio.Plugins.PanCoroutine.CoroutineController; it only forwards.
    /// </summary>
    public static class CoroutineController
    {
        /// <summary>
        /// The key and overrideIfExists are passed through as they are, so how a repeated key
        /// behaves is decided entirely by the plugin.
        /// </summary>
        public static void DoAfterFixedUpdate(Action action, string key = null, bool overrideIfExists = false)
        {
            Dranolio.Plugins.PanCoroutine.CoroutineController.DoAfterFixedUpdate(action, key, overrideIfExists);
        }

        /// <summary>
        /// The delay is in seconds of scaled time unless realtime is true; all arguments are passed
        /// through unchanged.
        /// </summary>
        public static void DoAfterGivenTime(float time, Action action, string key = null, bool realtime = false)
        {
            Dranolio.Plugins.PanCoroutine.CoroutineController.DoAfterGivenTime(time, action, key, realtime);
        }
    }
}
