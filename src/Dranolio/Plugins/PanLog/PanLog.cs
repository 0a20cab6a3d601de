/*
 * Per-component logger that sends messages to the Unity console under a global on/off switch and a
 * per-instance level threshold. Each public method first checks the static IsDebugModeOn, then
 * compares the instance's DebugLevel with its own level before handing the message to ShowLog.
 * ShowLog formats the message, may record a Crashlytics breadcrumb and then picks the matching
 * Unity log call.
 */
using UnityEngine;

namespace Dranolio.Plugins.PanLog
{
    public class PanLog
    {
        public DebugLevels DebugLevel;

        private string _componentName;

        /// <summary>
        /// Shared by every instance and false until set, so no PanLog writes anything until
        /// something turns it on.
        /// </summary>
        public static bool IsDebugModeOn = false;

        public PanLog(string componentName, DebugLevels debugLevel = DebugLevels.Debug)
        {
            ComponentName = componentName;
            DebugLevel = debugLevel;
        }

        public string ComponentName
        {
            // Empty when unset; otherwise the name in brackets with a trailing space, ready to
            // prefix the message.
            get => string.IsNullOrEmpty(_componentName) ? string.Empty : string.Format("[{0}] ", _componentName);
            set => _componentName = value;
        }

        public void Debug(string log, string prefix = "")
        {
            if (!IsDebugModeOn) return;

            // A level method logs when the instance's DebugLevel is at or below that method's
            // level in the enum's order, so a higher threshold silences the lower methods.
            if (DebugLevel <= DebugLevels.Debug) ShowLog(log, DebugLevels.Debug, prefix);

        }

        public void Info(string log, string prefix = "")
        {
            if (!IsDebugModeOn) return;

            if (DebugLevel <= DebugLevels.Info) ShowLog(log, DebugLevels.Info, prefix);
        }

        public void Warning(string log, string prefix = "")
        {
            if (!IsDebugModeOn) return;

            if (DebugLevel <= DebugLevels.Warning) ShowLog(log, DebugLevels.Warning, prefix);
        }

        public void Exception(string log, string prefix = "")
        {
            if (!IsDebugModeOn) return;

            if (DebugLevel <= DebugLevels.Exception) ShowLog(log, DebugLevels.Exception, prefix);
        }

        public void Error(string log, string prefix = "")
        {
            if (!IsDebugModeOn) return;

            if (DebugLevel <= DebugLevels.Error) ShowLog(log, DebugLevels.Error, prefix);
        }

        public void Crashlytics(int id, string log, string prefix = "")
        {
            if (!IsDebugModeOn) return;

            // Gated like Error and logged as an error, with the id placed ahead of the text.
            if (DebugLevel <= DebugLevels.Error) ShowLog("[CrashlyticsIssue: #" + id + "] : " + log, DebugLevels.Error, prefix);
        }

        public void Special(string log, string prefix = "")
        {
            if (!IsDebugModeOn) return;

            // Uses equality rather than a threshold, so Special messages appear only when the
            // instance level is exactly Special.
            if (DebugLevel == DebugLevels.Special) ShowLog(log, DebugLevels.Special, prefix);
        }

        private void ShowLog(string log, DebugLevels debugLevel, string prefix)
        {
            if (!string.IsNullOrEmpty(prefix))
                prefix = string.Format("[{0}]", prefix);

            // Example: component "Shop", prefix "Buy" and log "done" give "[Shop] [Buy]: done".
            var message = string.Format("{0}{1}: {2}", ComponentName, prefix, log);

            // Depends on the instance's threshold, not the message level, so an instance set above
            // Debug sends every message it shows as a breadcrumb. A breadcrumb failure is caught
            // and logged, so it never stops the console output below.
            if (DebugLevel > DebugLevels.Debug)
            {
                try
                {
                    Fabric.Crashlytics.Crashlytics.Log(message);
                }
                catch (System.Exception exception)
                {
                    UnityEngine.Debug.Log("Fabric breadcrumb error. Err: " + exception);
                }
            }

            switch (debugLevel)
            {
                case DebugLevels.Debug:
                    // Debug messages go through LogWarning with a [DEBUG] tag rather than through
                    // Log.
                    UnityEngine.Debug.LogWarning("[DEBUG] " + message);
                    break;
                case DebugLevels.Info:
                    UnityEngine.Debug.Log(message);
                    break;
                case DebugLevels.Warning:
                    UnityEngine.Debug.LogWarning(message);
                    break;
                case DebugLevels.Exception:
                    // Wraps the text in a new Exception so Unity logs it as an exception entry;
                    // nothing is thrown.
                    UnityEngine.Debug.LogException(new System.Exception(message));
                    break;
                case DebugLevels.Error:
                    UnityEngine.Debug.LogError(message);
                    break;
                case DebugLevels.Special:
                    UnityEngine.Debug.LogError(message);
                    break;
            }
        }
    }
}
