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
        /// A stat built without a value starts at the earliest date.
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
            // Current holds ticks, so Get rebuilds a DateTime. Any Kind on the input is lost.
            return (T)Convert.ChangeType(new DateTime(Current), typeof(T));
        }

        public override bool Set<T>(T value)
        {
            ValidateType(typeof(T));

            var date = Convert.ToDateTime(value);
            // Ticks are clamped to Min..Max. With the default bounds every valid DateTime passes
            // through unchanged.
            var ticks = Math.Min(Max, Math.Max(Min, date.Ticks));
            if (ticks == Current)
                return false;

            Current = ticks;
            return base.Set(ticks);
        }

        public override Type GetStatType()
        {
            return typeof(DateTime);
        }
    }
}
