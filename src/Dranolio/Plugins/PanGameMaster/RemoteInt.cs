/*
 * Wraps a remotely configured integer setting: UpdateValue reads Value from PanGmRemoteSettings by
 * key, and the implicit conversion lets callers use the setting as a plain int.
 */
using UnityEngine;

namespace Dranolio.Plugins.PanGameMaster
{
    public class RemoteInt : RemoteVariable
    {
        public RemoteInt(string remoteKey, int defaultValue) : base(remoteKey, defaultValue)
        {

        }
        public static implicit operator int(RemoteInt i)
        {
            return (int)i.Value;
        }

        protected override string ConvertToString()
        {
            return ((int)Value).ToString();
        }

        public int Default => (int)DefaultValue;

        protected override void UpdateValue()
        {
            // The second argument passed here is 0, not DefaultValue.
            Value = PanGmRemoteSettings.GetInt(RemoteKey, 0);
        }
    }
}
