/*
 * Base for settings whose value may be overridden remotely: it starts at the default and, when a
 * remote key is given, reads PanGmRemoteSettings at once and again on every RemoteSettingsReceived
 * event. Subclasses supply UpdateValue to read the typed value and ConvertToString for the
 * implicit string conversion, and the finalizer unsubscribes.
 */
using Dranolio.Plugins.PanGameMaster;
using Dranolio.Plugins.PanLog;
using UnityEngine;

namespace Dranolio.Plugins
{
    public abstract class RemoteVariable
    {
        protected string RemoteKey;

        protected object DefaultValue;

        protected object Value;

        private readonly PanLog.PanLog _log = new PanLog.PanLog(nameof(RemoteVariable), DebugLevels.Debug);

        protected RemoteVariable(string remoteKey, object defaultValue)
        {
            RemoteKey = remoteKey;
            DefaultValue = defaultValue;
            Value = DefaultValue;

            if (!string.IsNullOrEmpty(RemoteKey))
            {
                TryUpdateValue();
                PanGmRemoteSettings.RemoteSettingsReceived += TryUpdateValue;
            }
        }
        
        ~RemoteVariable()
        {
            PanGmRemoteSettings.RemoteSettingsReceived -= TryUpdateValue;
        }

        public static implicit operator string(RemoteVariable i)
        {
            return i.ConvertToString();
        }

        protected abstract string ConvertToString();

        private void TryUpdateValue(bool isSuccess = true)
        {
            // isSuccess is unused; the received flag is checked directly, so after a failed
            // receipt or with a missing key the current Value stays.
            if (!PanGmRemoteSettings.IsRemoteSettingsReceived)
            {
                return;
            }
            if (!PanGmRemoteSettings.HasKey(RemoteKey))
            {
                _log.Error("Key: '" + RemoteKey + "' does not exist in PanRemoteSettings.", string.Empty);
                return;
            }
            UpdateValue();
        }

        protected abstract void UpdateValue();
    }
}
