/*
 * Boolean stat kept in an ObscuredBool. Get and Set accept only bool as T, and Set reports whether
 * the value changed.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Dranolio.Plugins.PanStats.Models
{
    public class BoolStat : BaseStat
    {
        public ObscuredBool Current { get; private set; }

        public BoolStat(bool current)
        {
            Current = current;
        }

        public override T Get<T>()
        {
            ValidateType(typeof(T));
            return (T)Convert.ChangeType((bool)Current, typeof(T));
        }

        public override bool Set<T>(T value)
        {
            ValidateType(typeof(T));

            var state = Convert.ToBoolean(value);
            // Returns false without marking dirty when the value is unchanged, so setting true
            // twice flags only the first call.
            if (state == Current)
                return false;

            Current = state;
            return base.Set(state);
        }

        public override Type GetStatType()
        {
            return typeof(bool);
        }
    }
}
