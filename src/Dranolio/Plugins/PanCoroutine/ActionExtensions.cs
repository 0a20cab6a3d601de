/*
 * Extension methods that let an Action schedule itself through CoroutineController, reordering the
 * arguments so the action comes first and passing the optional key through unchanged.
 */
using System;

namespace Dranolio.Plugins.PanCoroutine
{
    public static class ActionExtensions
    {
        public static void DoAfterFixedUpdate(this Action action, string key = null)
        {
            CoroutineController.DoAfterFixedUpdate(action, key);
        }

        public static void DoAfterCondition(this Action action, Func<bool> predicate, string key = null)
        {
            CoroutineController.DoAfterCondition(predicate, action, key);
        }

        public static void DoAfterGivenTime(this Action action, float time, string key = null)
        {
            CoroutineController.DoAfterGivenTime(time, action, key);
        }
    }
}
