using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using Dranolio.Plugins.PanStats.Models;

namespace Dranolio.Plugins.PanStats
{
    /// <summary>
    /// The player's stats, each kept in ObscuredPrefs under its bare key, so a value set in one run
    /// is read in the next. Every read goes through the prefs: a key that is missing, for example
    /// one deleted directly, reads as the stat's default.
    /// </summary>
    public static class PlayerStats
    {
        private static readonly MethodInfo GetMethod = typeof(BaseStat).GetMethod(nameof(BaseStat.Get));
        private static readonly MethodInfo SetMethod = typeof(BaseStat).GetMethod(nameof(BaseStat.Set));

        private static Dictionary<string, BaseStat> _stats;
        private static Dictionary<string, object> _defaultValues;

        /// <summary>
        /// Raised with the stat key after a Set that changed the value.
        /// </summary>
        public static event Action<string> Changed;

        /// <summary>
        /// The given stats give each key its type, bounds and default value; they hold the working
        /// values from now on.
        /// </summary>
        public static void Initialize(Dictionary<string, BaseStat> defaultStats)
        {
            _stats = defaultStats;
            _defaultValues = new Dictionary<string, object>();
            foreach (var stat in defaultStats)
            {
                _defaultValues[stat.Key] = GetValue(stat.Value);
            }
        }

        public static T Get<T>(string key)
        {
            return Load(key).Get<T>();
        }

        /// <summary>
        /// Returns false, stores nothing and raises nothing when the stat keeps its value, for
        /// example a bounded stat set past its bound that it already holds.
        /// </summary>
        public static bool Set<T>(string key, T value)
        {
            var stat = Load(key);
            if (!stat.Set(value))
            {
                return false;
            }

            var stored = GetValue(stat);
            ObscuredPrefs.SetString(key, stored is DateTime date
                ? date.Ticks.ToString(CultureInfo.InvariantCulture)
                : Convert.ToString(stored, CultureInfo.InvariantCulture));
            Changed?.Invoke(key);
            return true;
        }

        private static BaseStat Load(string key)
        {
            var stat = _stats[key];
            var type = stat.GetStatType();
            object value = _defaultValues[key];
            if (ObscuredPrefs.HasKey(key))
            {
                var stored = ObscuredPrefs.GetString(key);
                value = type == typeof(DateTime)
                    ? new DateTime(long.Parse(stored, CultureInfo.InvariantCulture))
                    : Convert.ChangeType(stored, type, CultureInfo.InvariantCulture);
            }

            SetMethod.MakeGenericMethod(type).Invoke(stat, new[] {value});
            return stat;
        }

        private static object GetValue(BaseStat stat)
        {
            return GetMethod.MakeGenericMethod(stat.GetStatType()).Invoke(stat, null);
        }
    }
}
