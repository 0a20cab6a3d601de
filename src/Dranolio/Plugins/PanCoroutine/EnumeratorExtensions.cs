/*
 * Extension methods that start or stop an IEnumerator through CoroutineController, either untagged
 * or under a string key, with an optional override of a running one and a finished callback taking
 * a bool.
 */
using System;
using System.Collections;

namespace Dranolio.Plugins.PanCoroutine
{
    public static class EnumeratorExtensions
    {
        public static void StartCoroutine(this IEnumerator iEnumerator, bool overrideIfExists = false,
            Action<bool> onFinished = null)
        {
            CoroutineController.StartCoroutine(iEnumerator, overrideIfExists, onFinished);
        }

        public static void StartCoroutine(this IEnumerator iEnumerator, string key, bool overrideIfExists = false,
            Action<bool> onFinished = null)
        {
            CoroutineController.StartCoroutine(iEnumerator, key, overrideIfExists, onFinished);
        }

        public static void StopCoroutine(this IEnumerator iEnumerator)
        {
            CoroutineController.StopCoroutine(iEnumerator);
        }

        /// <summary>
        /// This overload ignores the enumerator and stops whatever runs under the key.
        /// </summary>
        public static void StopCoroutine(this IEnumerator iEnumerator, string key)
        {
            CoroutineController.StopCoroutine(key);
        }
    }
}
