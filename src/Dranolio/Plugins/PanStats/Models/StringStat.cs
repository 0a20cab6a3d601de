/*
 * A text stat. Get hands back Current cast to T, and Set stores the Convert.ToString text of the
 * value, calling base.Set only when that text differs.
 */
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
            // A plain cast with no conversion, unlike IntStat.Get.
            return (T)(object)Current;
        }

        public override bool Set<T>(T value)
        {
            ValidateType(typeof(T));

            var text = Convert.ToString(value);
            // The comparison is ordinal and case-sensitive, so "abc" replacing "ABC" counts as a
            // change; a null value becomes an empty string.
            if (text == Current)
                return false;

            Current = text;
            return base.Set(text);
        }

        public override Type GetStatType()
        {
            return typeof(string);
        }
    }
}
