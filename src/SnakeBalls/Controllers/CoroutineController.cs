using System;

namespace SnakeBalls.Controllers
{
    /// <summary>
    /// The SnakeBalls name for Dranolio.Plugins.PanCoroutine.CoroutineController; it only forwards.
    /// </summary>
    public static class CoroutineController
    {
        public static void DoAfterGivenTime(float time, Action action, string key = null, bool realtime = false)
        {
            Dranolio.Plugins.PanCoroutine.CoroutineController.DoAfterGivenTime(time, action, key, realtime);
        }
    }
}
