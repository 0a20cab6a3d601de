using System;
using System.Runtime.InteropServices;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Dranolio.Plugins.Utility
{
    /// <summary>
    /// Describes the device for the game server.
    /// </summary>
    public static class DeviceUtility
    {
        private const string DeviceUniqueIdKey = "DeviceUniqueId";

        public static string GetDeviceModel()
        {
            return RuntimeInformation.OSArchitecture + " " + Environment.MachineName;
        }

        public static string GetDeviceOs()
        {
            return RuntimeInformation.OSDescription;
        }

        /// <summary>
        /// Made once per install and kept in ObscuredPrefs, so it stays the same across runs.
        /// </summary>
        public static string GetDeviceUniqueId()
        {
            if (!ObscuredPrefs.HasKey(DeviceUniqueIdKey))
            {
                ObscuredPrefs.SetString(DeviceUniqueIdKey, Guid.NewGuid().ToString("N"));
            }

            return ObscuredPrefs.GetString(DeviceUniqueIdKey);
        }
    }
}
