/*
 * Date stat stored as DateTime ticks in ObscuredLong fields, bounded by the full DateTime tick
 * range. Get and Set work only with DateTime as T, converting between ticks and DateTime.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Dranolio.Plugins.PanStats.Models
{
    public class DateStat : BaseStat
    {
        public ObscuredLong Min { get; private set; }

        public ObscuredLong Max { get; private set; }

        public ObscuredLong Current { get; private set; }

        public DateStat(long current)
        {
            Min = DateTime.MinValue.Ticks;
            Max = DateTime.MaxValue.Ticks;
            Current = current;
        }

        /// <summary>
        /// Defaults to DateTime.MinValue, which is tick 0.
        /// </summary>
        public DateStat()
        {
            Min = DateTime.MinValue.Ticks;
            Max = DateTime.MaxValue.Ticks;
            Current = Min;
        }


        public override T Get<T>()
        {
            ValidateType(typeof(T));
            return (T)Convert.ChangeType(new DateTime(Current), typeof(T));
        }

        public override bool Set<T>(T value)
        {
            ValidateType(typeof(T));

            var v = Convert.ToDateTime(value);
            // Both constructors set these bounds, so any DateTime's ticks already fit and the
            // clamp leaves them unchanged.
            var val = Math.Min(Max, Math.Max(Min, Convert.ToInt64(v.Ticks)));
            // Equal ticks return false and leave IsDirty untouched.
            if (val == Current)
                return false;

            Current = val;
            return base.Set(val);
        }

        public override Type GetStatType()
        {
            return typeof(DateTime);
        }
    }
}
