/*
 * Float stat clamped to a Min to Max range held in ObscuredFloat fields. Get and Set accept only
 * float as T, and Set reports whether the stored value actually moved.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace Dranolio.Plugins.PanStats.Models
{
    public class FloatStat : BaseStat
    {
        public ObscuredFloat Min { get; private set; }

        public ObscuredFloat Max { get; private set; }

        public ObscuredFloat Current { get; private set; }

        /// <summary>
        /// Current is stored as given, without clamping to the range.
        /// </summary>
        public FloatStat(float min, float max, float current)
        {
            Min = min;
            Max = max;
            Current = current;
        }

        public FloatStat(float min, float max)
        {
            Min = min;
            Max = max;
            Current = Min;
        }

        public override T Get<T>()
        {
            ValidateType(typeof(T));
            return (T)Convert.ChangeType((float)Current, typeof(T));
        }

        public override bool Set<T>(T value)
        {
            ValidateType(typeof(T));

            // For example, with Min 0 and Max 10, setting 15 stores 10.
            var clamped = Mathf.Clamp(Convert.ToSingle(value), Min, Max);
            // Changes smaller than Mathf.Epsilon count as no change and return false without
            // marking dirty.
            if (Math.Abs(clamped - Current) < Mathf.Epsilon)
                return false;

            Current = clamped;
            return base.Set(clamped);
        }

        public override Type GetStatType()
        {
            return typeof(float);
        }
    }
}
