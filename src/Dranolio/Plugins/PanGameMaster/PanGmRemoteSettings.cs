/*
 * Holds a key-value settings dictionary from the PanGm server and exposes typed static getters
 * over it. When online, the constructor waits for PanGm's Initialized or InitializationFailed
 * event; a server JSON string is parsed and cached in ObscuredPrefs, while a failure, a missing
 * key or no connection falls back to the cached string. Either way RemoteSettingsReceived fires at
 * once and Initialized after a fixed update, each with a flag telling whether any settings exist.
 * Getters return the given default until settings are received, when the key is absent, or when
 * the value cannot be converted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.MiniJSON;
using Dranolio.Plugins.PanCoroutine;
using Dranolio.Plugins.PanLog;
using UnityEngine;

namespace Dranolio.Plugins.PanGameMaster
{
    public class PanGmRemoteSettings
    {
        public static bool IsInitialized = false;
        public static bool IsRemoteSettingsReceived = false;
        /// <summary>
        /// Empty until parsed; it stays empty if neither the server nor the cache supplied
        /// settings.
        /// </summary>
        private static Dictionary<string, object> _settings = new Dictionary<string, object>();
        private const string _remoteSettingsKey = "settings";

        public PanGmRemoteSettings()
        {
            if (!Controllers.InternetConnectionController.HasConnection)
            {
                Log.Warning($"No Internet Connection! Read from ObscuredPrefs", string.Empty);
                InitializeInOfflineMode();
                return;
            }
            // Each handler unsubscribes itself, so only the first outcome is handled.
            PanGm.Initialized += PanGmOnInitialized;
            PanGm.InitializationFailed += PanGmOnInitializationFailed;
        }
        
        public static event Action<bool> Initialized;

        public static event Action<bool> RemoteSettingsReceived;

        private void PanGmOnInitialized(Dictionary<string, object> parameters)
        {
            PanGm.Initialized -= PanGmOnInitialized;
            
            if (!parameters.ContainsKey(_remoteSettingsKey))
            {
                Log.Debug("Server did NOT return any RemoteSettings", string.Empty);
                // Without a settings key, the cached copy is used as when initialisation fails.
                InitializeInOfflineMode();
                return;
            }

            var settingsString = parameters[_remoteSettingsKey].ToString();
            _settings = Json.Deserialize(settingsString) as Dictionary<string, object>;
            // The raw string is cached so a later start without a connection or without server
            // success can reuse it.
            ObscuredPrefs.SetString(_remoteSettingsKey, settingsString);
            SetRemoteSettingsReceived(true);
        }

        private void PanGmOnInitializationFailed()
        {
            PanGm.InitializationFailed -= PanGmOnInitializationFailed;
            InitializeInOfflineMode();
        }

        private void InitializeInOfflineMode()
        {
            // Success here only means a cached string exists; without one,
            // IsRemoteSettingsReceived becomes false and every getter returns its default.
            var isSuccess = ObscuredPrefs.HasKey(_remoteSettingsKey);
            if (isSuccess)
            {
                _settings = Json.Deserialize(ObscuredPrefs.GetString(_remoteSettingsKey, string.Empty)) as Dictionary<string, object>;
            }
            SetRemoteSettingsReceived(isSuccess);
        }
        
        private void SetRemoteSettingsReceived(bool isSuccess = true)
        {
            // Set before either event, so RemoteSettingsReceived handlers can already read values.
            // IsInitialized only turns true in the deferred delegate, so DoAfterInitialized calls
            // made in between still queue.
            IsRemoteSettingsReceived = isSuccess;
            RemoteSettingsReceived?.Invoke(isSuccess);
            CoroutineController.DoAfterFixedUpdate(delegate
            {
                IsInitialized = true;
                Initialized?.Invoke(isSuccess);
            });
        }

        public static void DoAfterInitialized(Action action)
        {
            if (IsInitialized)
            {
                action();
            }
            else
            {
                // Ignores isSuccess and removes itself after one call, so the action runs once
                // whether or not settings arrived.
                void EventHandler(bool isSuccess)
                {
                    action();
                    Initialized -= EventHandler;
                }
                Initialized += EventHandler;
            }
        }
        
        /// <summary>
        /// Returns false before settings arrive, logging an error, so callers cannot tell that case
        /// from a missing key.
        /// </summary>
        public static bool HasKey(string key)
        {
            if (!IsRemoteSettingsReceived)
            {
                Log.Error("PanRemoteSettings did NOT received!", string.Empty);
                return false;
            }
            
            return _settings.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = default(int))
        {
            // Values come from JSON as objects and are converted through their ToString text; e.g.
            // a stored 3 or "3" gives 3, while 3.5 fails and yields the default.
            var value = defaultValue;
            if (!IsRemoteSettingsReceived)
            {
                Log.Error("PanRemoteSettings did NOT received!", string.Empty);
                return value;
            }
            
            if (!_settings.ContainsKey(key))
            {
                return value;
            }

            // A failed parse returns defaultValue.
            if (!int.TryParse(_settings[key].ToString(), out value))
            {
                value = defaultValue;
            }

            return value;
        }

        public static float GetFloat(string key, float defaultValue = default(float))
        {
            // Parsed from ToString text like GetInt, so both integer and decimal values convert.
            var value = defaultValue;
            if (!IsRemoteSettingsReceived)
            {
                Log.Error("PanRemoteSettings did NOT received!", string.Empty);
                return value;
            }
            
            if (!_settings.ContainsKey(key))
            {
                return value;
            }

            // A failed parse returns defaultValue.
            if (!float.TryParse(_settings[key].ToString(), out value))
            {
                value = defaultValue;
            }

            return value;
        }

        public static bool GetBool(string key, bool defaultValue = default(bool))
        {
            var value = defaultValue;
            if (!IsRemoteSettingsReceived)
            {
                Log.Error("PanRemoteSettings did NOT received!", string.Empty);
                return value;
            }

            if (!_settings.ContainsKey(key))
            {
                return value;
            }

            // A failed parse returns defaultValue. Only "true" or "false" in any letter case parse.
            if (!bool.TryParse(_settings[key].ToString(), out value))
            {
                value = defaultValue;
            }

            return value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            var value = defaultValue;
            if (!IsRemoteSettingsReceived)
            {
                Log.Error("PanRemoteSettings did NOT received!", string.Empty);
                return value;
            }
            
            if (!_settings.ContainsKey(key))
            {
                return value;
            }

            // Any value type comes back as its ToString text, not only strings.
            value = _settings[key].ToString();

            return value;
        }

        public static Dictionary<string, object> GetObject(string key, Dictionary<string, object> defaultValue = null)
        {
            var value = defaultValue;
            if (!IsRemoteSettingsReceived)
            {
                Log.Error("PanRemoteSettings did NOT received!", string.Empty);
                return value;
            }
            
            if (!_settings.ContainsKey(key))
            {
                return value;
            }

            // A value that is present but not a JSON object yields the default.
            if (_settings[key] is Dictionary<string, object> dictionary)
            {
                value = dictionary;
            }

            return value;
        }
        
        public static List<Dictionary<string, object>> GetArray(string key, List<Dictionary<string, object>> defaultValue = null)
        {
            // When a list is given, matching entries are appended to that same list.
            var list = defaultValue ?? new List<Dictionary<string, object>>();
            if (!IsRemoteSettingsReceived)
            {
                Log.Error("PanRemoteSettings did NOT received!", string.Empty);
                return list;
            }
            if (!_settings.ContainsKey(key))
            {
                return list;
            }

            if (!(_settings[key] is IList objectList))
            {
                Log.Error("Incoming object is NOT list!!!!", string.Empty);
                return list;
            }

            foreach (object o in objectList)
            {
                // Non-object elements are skipped; e.g. [{...}, 5, {...}] adds two dictionaries.
                if (o is Dictionary<string, object> dictionary)
                {
                    list.Add(dictionary);
                }
            }

            return list;
        }

        protected static readonly PanLog.PanLog Log = new PanLog.PanLog(nameof(PanGmRemoteSettings), DebugLevels.Info);
    }
}
