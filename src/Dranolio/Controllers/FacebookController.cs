/*
 * Wraps the Facebook SDK start-up. Initialize either activates an already initialised SDK or
 * starts FB.Init, whose callback activates the app and raises Initialized with the outcome.
 * DoAfterFacebookInitialized lets callers queue work on that event. A failed init still raises the
 * event (with false), and queued work keeps waiting for a later success.
 */
using System;
using Facebook.Unity;
using Dranolio.Plugins.PanLog;
using Dranolio.Plugins.Utility;

namespace Dranolio.Controllers
{
    /// <summary>
    /// Initialises the Facebook SDK and marks the app as activated.
    /// </summary>
    public class FacebookController : Singleton<FacebookController>
    {
        /// <summary>
        /// Raised only from the init callback, with true or false. An Initialize call on an already
        /// initialised SDK does not raise it.
        /// </summary>
        public static event Action<bool> Initialized;

        protected readonly PanLog Log = new PanLog(nameof(FacebookController), DebugLevels.Debug);

        public bool IsInitialized => FB.IsInitialized;

        public void Initialize()
        {
            // If the SDK is already up, activation is repeated without re-initialising and without
            // raising Initialized.
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
                return;
            }

            FB.Init(OnInitComplete);
        }

        private void OnInitComplete()
        {
            Log.Debug("Facebook initialized: " + FB.IsInitialized, nameof(OnInitComplete));
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }

            // Raised whether or not init succeeded, so listeners must check the flag.
            Initialized?.Invoke(FB.IsInitialized);
        }

        /// <summary>
        /// Runs now if Facebook is initialised, otherwise once it initialises successfully.
        /// </summary>
        public static void DoAfterFacebookInitialized(Action action)
        {
            if (Instance.IsInitialized)
            {
                action();
                return;
            }

            // On a false result the handler stays subscribed, so the action still runs after a
            // later successful init. It unsubscribes before calling the action, so the action runs
            // at most once.
            void EventHandler(bool isInitialized)
            {
                if (!isInitialized)
                {
                    return;
                }

                Initialized -= EventHandler;
                action();
            }

            Initialized += EventHandler;
        }
    }
}
