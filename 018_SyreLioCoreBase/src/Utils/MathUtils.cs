/*
 * Tolerance equality for double and float: two values count as equal when their absolute
 * difference is at most the offset, 0.0001 by default.
 */
using System;

namespace SyreLio.Core.Base.Utils
{
	public class MathUtils
	{
        public static bool AlmostEqual(double first, double second, double equalityOffset = 0.0001)
		{
            double diff = Math.Abs(second - first);

		    return diff <= equalityOffset;
		}

        public static bool AlmostEqual(float first, float second, float equalityOffset = 0.0001f)
        {
            float diff = Math.Abs(second - first);

            return diff <= equalityOffset;
        }

    }
}
