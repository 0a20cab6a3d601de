/*
 * An integer stat kept between Min and Max in ObscuredInt properties, starting at Min. Get
 * converts the stored int to T. Set converts the input with Convert.ToInt32 and clamps it. It
 * calls base.Set only when the value really changes, and returns base.Set's result.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace Dranolio.Plugins.PanStats.Models
{
    public class IntStat : BaseStat
    {
        public ObscuredInt Min { get; private set; }

        public ObscuredInt Max { get; private set; }

        public ObscuredInt Current { get; private set; }

        public IntStat(int min, int max)
        {
            Min = min;
            Max = max;
            Current = Min;
        }

        public override T Get<T>()
        {
            ValidateType(typeof(T));
            // With Current 7, T float gives 7f and T string gives "7", provided ValidateType lets
            // T through.
            return (T)Convert.ChangeType((int)Current, typeof(T));
        }

        public override bool Set<T>(T value)
        {
            ValidateType(typeof(T));

            // Clamped to Min..Max, so with min 0 setting -3 stores 0.
            var clamped = Mathf.Clamp(Convert.ToInt32(value), Min, Max);
            // Setting the same value twice returns false the second time and skips base.Set.
            if (clamped == Current)
                return false;

            Current = clamped;
            return base.Set(clamped);
        }

        public override Type GetStatType()
        {
            return typeof(int);
        }
    }
}
