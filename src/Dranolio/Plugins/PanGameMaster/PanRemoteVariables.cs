/*
 * Typed wrappers over remote configuration entries, one each for bool, string and float. Each
 * subclass passes its constructor default to the RemoteVariable base and exposes it again as a
 * typed Default. UpdateValue refreshes Value by reading PanGmRemoteSettings under RemoteKey. An
 * implicit conversion lets callers use the object wherever the plain type is expected.
 */
namespace Dranolio.Plugins.PanGameMaster
{
    public class RemoteBool : RemoteVariable
    {
        public RemoteBool(string remoteKey, bool defaultValue) : base(remoteKey, defaultValue)
        {
        }

        /// <summary>
        /// Unboxes Value with a cast, so Value must hold a bool at this point; a null or
        /// differently typed Value throws at the conversion.
        /// </summary>
        public static implicit operator bool(RemoteBool i)
        {
            return (bool) i.Value;
        }

        protected override string ConvertToString()
        {
            return ((bool) Value).ToString();
        }

        public bool Default => (bool) DefaultValue;

        protected override void UpdateValue()
        {
            Value = PanGmRemoteSettings.GetBool(RemoteKey, false);
        }
    }

    public class RemoteString : RemoteVariable
    {
        public RemoteString(string remoteKey, string defaultValue) : base(remoteKey, defaultValue)
        {
        }

        public static implicit operator string(RemoteString i)
        {
            return (string) i.Value;
        }

        protected override string ConvertToString()
        {
            return (string) Value;
        }

        public string Default => (string) DefaultValue;

        protected override void UpdateValue()
        {
            Value = PanGmRemoteSettings.GetString(RemoteKey, string.Empty);
        }
    }

    public class RemoteFloat : RemoteVariable
    {
        public RemoteFloat(string remoteKey, float defaultValue) : base(remoteKey, defaultValue)
        {
        }

        public static implicit operator float(RemoteFloat i)
        {
            return (float) i.Value;
        }

        protected override string ConvertToString()
        {
            // float.ToString() with no format uses the current culture, so the decimal separator
            // depends on the device locale.
            return ((float) Value).ToString();
        }

        public float Default => (float) DefaultValue;

        protected override void UpdateValue()
        {
            Value = PanGmRemoteSettings.GetFloat(RemoteKey, 0f);
        }
    }
}
