// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): ObscuredLong holds a long; the value is kept plainly, with no memory encryption.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredLong
    {
        private readonly long _value;

        private ObscuredLong(long value)
        {
            _value = value;
        }

        public static implicit operator ObscuredLong(long value) => new ObscuredLong(value);

        public static implicit operator long(ObscuredLong value) => value._value;

        public override string ToString() => _value.ToString();
    }
}
