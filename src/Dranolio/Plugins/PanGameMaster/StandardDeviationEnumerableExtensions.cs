/*
 * LINQ extensions that measure how spread out a sequence's selected values are and filter out the
 * values far from their mean. Both compute the population standard deviation, dividing the summed
 * squared distances by the item count rather than by count minus one. Both enumerate the source
 * more than once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dranolio.Plugins.PanGameMaster
{
    public static class StandardDeviationEnumerableExtensions
    {
        public static double StandardDeviation<T>(this IEnumerable<T> enumerable, Func<T, double> selector)
        {
            double totalSquaredDistance = 0;
            // Average throws on an empty sequence, so the count == 0 branch is never reached with an
            // empty input.
            double average = enumerable.Average(selector);
            var count = 0;
            foreach (var item in enumerable)
            {
                double distance = selector(item) - average;
                totalSquaredDistance += distance * distance;
                count++;
            }

            // Example: the values 2, 4, 4, 4, 5, 5, 7, 9 have mean 5 and squared distances summing
            // to 32, so the result is sqrt(32 / 8) = 2.
            return count == 0 ? 0 : Math.Sqrt(totalSquaredDistance / count);
        }

        /// <summary>
        /// Runs lazily through yield, so nothing is computed until the result is first enumerated,
        /// and an empty source only throws at that point. With the sample values above and k = 1,
        /// delta is 2, so only values from 3 to 7 pass and 2 and 9 are dropped.
        /// </summary>
        public static IEnumerable<T> SkipOutliers<T>(this IEnumerable<T> enumerable, double k, Func<T, double> selector)
        {
            double totalSquaredDistance = 0;
            double average = enumerable.Average(selector);
            var count = 0;
            foreach (var item in enumerable)
            {
                double distance = selector(item) - average;
                totalSquaredDistance += distance * distance;
                count++;
            }

            var standardDeviation = count == 0 ? 0 : Math.Sqrt(totalSquaredDistance / count);
            double delta = k * standardDeviation;
            foreach (var item in enumerable)
            {
                if (Math.Abs(selector(item) - average) <= delta)
                    yield return item;
            }
        }
    }
}
