using System;

namespace Dranolio.Plugins.PanStats.Models
{
    public class StringStat : BaseStat
    {
        public string Current { get; private set; }

        public StringStat(string current)
        {
            Current = current;
        }

        public override T Get<T>()
        {
            ValidateType(typeof(T));
            return (T)(object)Current;
        }

        public override bool Set<T>(T value)
        {
            ValidateType(typeof(T));

            var s = Convert.ToString(value);
            if (s == Current)
                return false;

            Current = s;
            return base.Set(s);
        }

        public override Type GetStatType()
        {
            return typeof(string);
        }
    }
}
