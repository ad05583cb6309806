// Stand-in for the tuner's numeric engine (not in this source tree, names hidden): commutation and
// sensor calibration from recorded rotations, computed plainly from the samples given. Angles are in
// counts of one electrical period (512 for the field angle); status 0 means success.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyreLio.Tuner.A
{
    /// <summary>Unwraps the positive and negative rotation field angles in place.</summary>
    public static class A30
    {
        public static void A30_M1(int period, int count, double[] positive, double[] negative, ref int status)
        {
            status = 0;
            foreach (double[] a in new[] { positive, negative })
            {
                if (a == null || a.Length < count || count < 2) { status = -1; return; }
                Unwrap(a, count, period);
                if (Math.Abs(a[count - 1] - a[0]) < period / 2.0) status = 1;
            }
        }

        internal static double[] Unwrap(double[] a, int count, int period)
        {
            for (int i = 1; i < count; i++) a[i] = a[i - 1] + Num.AngleDiff(a[i], a[i - 1], period);
            return a;
        }

        internal static double[] Unwrapped(double[] a, int count, int period) => Unwrap((double[])a.Clone(), Math.Min(count, a.Length), period);
    }

    /// <summary>Pole pairs: electrical turns of the field angle per mechanical turn of the sensor.</summary>
    public static class A09
    {
        public static void A09_M1(int period, int countsPerRevolution, int count, double[] fieldAngle, double[] sensor, ref int polePairs, ref int status)
        {
            status = 0;
            if (fieldAngle == null || sensor == null || count < 2 || countsPerRevolution <= 0) { status = -1; return; }
            int n = Math.Min(count, Math.Min(fieldAngle.Length, sensor.Length));
            double turns = Math.Abs(sensor[n - 1] - sensor[0]) / countsPerRevolution;
            if (turns == 0) { status = 1; return; }
            polePairs = (int)Math.Round(Math.Abs(fieldAngle[n - 1] - fieldAngle[0]) / period / turns);
        }
    }

    /// <summary>Commutation offset from an absolute sensor: field angle minus the sensor's electrical angle.</summary>
    public static class A01
    {
        public static void A01_M1(int period, int tolerance, int count, int polePairs, int bits, int countsPerRevolution, double[] sensorPositive, double[] sensorNegative,
            double[] fieldPositive, double[] fieldNegative, ref double offsetPositive, ref double offsetNegative, ref int offset, ref int status)
        {
            double perTurn = bits > 0 ? Math.Pow(2, bits) : countsPerRevolution;
            if (perTurn <= 0 || polePairs <= 0) { status = -1; return; }
            Func<double, double> electrical = s => s / perTurn * polePairs * period;
            A02.Offsets(period, tolerance, count, sensorPositive, sensorNegative, fieldPositive, fieldNegative, electrical, ref offsetPositive, ref offsetNegative, ref offset, ref status);
        }
    }

    /// <summary>
    /// Commutation from a sin/cos angle (65536 counts a turn): the ratio of field turns to sensor turns
    /// and the offset between the field angle and the scaled sensor angle.
    /// </summary>
    public static class A02
    {
        public static void A02_M1(int period, int tolerance, int count, double[] sensorPositive, double[] sensorNegative, double[] fieldPositive, double[] fieldNegative,
            ref int offset, ref double ratio, ref double offsetPositive, ref double offsetNegative, ref int status)
        {
            if (sensorPositive == null || sensorNegative == null || fieldPositive == null || fieldNegative == null || count < 2) { status = -1; return; }
            double[] sp = A30.Unwrapped(sensorPositive, count, 65536), fp = A30.Unwrapped(fieldPositive, count, period);
            int n = Math.Min(sp.Length, fp.Length);
            double sensorTurns = Math.Abs(sp[n - 1] - sp[0]) / 65536;
            if (sensorTurns == 0) { status = 1; return; }
            ratio = Math.Abs(fp[n - 1] - fp[0]) / period / sensorTurns;
            double r = ratio;
            Offsets(period, tolerance, count, sensorPositive, sensorNegative, fieldPositive, fieldNegative, s => s / 65536 * r * period,
                ref offsetPositive, ref offsetNegative, ref offset, ref status);
        }

        internal static void Offsets(int period, int tolerance, int count, double[] sensorPositive, double[] sensorNegative, double[] fieldPositive, double[] fieldNegative,
            Func<double, double> electrical, ref double offsetPositive, ref double offsetNegative, ref int offset, ref int status)
        {
            if (sensorPositive == null || sensorNegative == null || fieldPositive == null || fieldNegative == null) { status = -1; return; }
            Func<double[], double[], double> mean = (s, f) =>
                Num.AngleMean(Enumerable.Range(0, Math.Min(count, Math.Min(s.Length, f.Length))).Select(i => f[i] - electrical(s[i])), period);
            offsetPositive = mean(sensorPositive, fieldPositive);
            offsetNegative = mean(sensorNegative, fieldNegative);
            offset = (int)Math.Round(Num.AngleMean(new[] { offsetPositive, offsetNegative }, period)) % period;
            status = Math.Abs(Num.AngleDiff(offsetPositive, offsetNegative, period)) > tolerance ? 2 : 0;
        }
    }

    /// <summary>
    /// Digital halls (bit 0 = A, 1 = B, 2 = C): status is the mask of halls that never change, or -4
    /// when the two directions disagree by more than the tolerance. Result: the field angle of each
    /// hall's rising edge, the order of the halls (1 to 3) and, for two runs, the commutation offset.
    /// </summary>
    public static class A18
    {
        public static void A18_M1(int period, int tolerance, int count, double[] fieldPositive, double[] fieldNegative, double[] hallPositive, double[] hallNegative,
            double[] result, ref double offsetPositive, ref double offsetNegative, ref int status)
        {
            status = Disconnected(count, hallPositive, hallNegative);
            if (status != 0) return;
            double[] pos = Edges(period, count, fieldPositive, hallPositive), neg = Edges(period, count, fieldNegative, hallNegative);
            offsetPositive = pos[0];
            offsetNegative = neg[0];
            if (Math.Abs(Num.AngleDiff(pos[0], neg[0], period)) > tolerance) { status = -4; return; }
            Fill(period, Enumerable.Range(0, 3).Select(b => Num.AngleMean(new[] { pos[b], neg[b] }, period)).ToArray(), result);
            if (result.Length > 6) result[6] = Math.Round(Num.AngleMean(new[] { pos[0], neg[0] }, period)) % period;
        }

        public static void A18_M2(int period, double[] fieldAngle, double[] halls, double[] result, ref int status)
        {
            int count = Math.Min(fieldAngle?.Length ?? 0, halls?.Length ?? 0);
            status = Disconnected(count, halls);
            if (status == 0) Fill(period, Edges(period, count, fieldAngle, halls), result);
        }

        static int Disconnected(int count, params double[][] runs)
        {
            int mask = 0;
            for (int b = 0; b < 3; b++)
                if (runs.All(h => h == null || Enumerable.Range(1, Math.Max(0, Math.Min(count, h.Length) - 1)).All(i => Bit(h[i], b) == Bit(h[i - 1], b))))
                    mask |= 1 << b;
            return mask;
        }

        static bool Bit(double hall, int bit) => (((int)hall >> bit) & 1) == 1;

        /// <summary>Field angle where each hall turns on as the angle grows, whichever way the run turned.</summary>
        static double[] Edges(int period, int count, double[] field, double[] halls)
        {
            int n = Math.Min(count, Math.Min(field.Length, halls.Length));
            double[] unwrapped = A30.Unwrapped(field, n, period);
            bool up = unwrapped[n - 1] >= unwrapped[0];
            return Enumerable.Range(0, 3).Select(b => Num.AngleMean(Enumerable.Range(1, n - 1)
                .Where(i => Bit(halls[i], b) == up && Bit(halls[i - 1], b) != up).Select(i => field[i]), period)).ToArray();
        }

        static void Fill(int period, double[] angles, double[] result)
        {
            for (int b = 0; b < 3; b++)
            {
                result[b] = Math.Round(angles[b]) % period;
                double rel = (angles[b] - angles[0] + period) % period;
                result[3 + b] = 1 + Enumerable.Range(0, 3).Count(o => (angles[o] - angles[0] + period) % period < rel);
            }
        }
    }

    /// <summary>
    /// Sin/cos calibration: offsets M and N are the means, B the ratio of the cosine to the sine
    /// amplitude and B2 the least-squares coupling of the cosine on the sine.
    /// </summary>
    public static class A10
    {
        public static void A10_M1(double[] sin, double[] cos, ref double b, ref double b2, ref double m, ref double n, ref int status)
        {
            if (sin == null || cos == null || sin.Length == 0 || sin.Length != cos.Length) { status = -1; return; }
            m = sin.Average();
            n = cos.Average();
            double mm = m, nn = n;
            double ss = sin.Sum(x => (x - mm) * (x - mm)), sc = sin.Zip(cos, (x, y) => (x - mm) * (y - nn)).Sum();
            if (ss == 0) { status = 1; return; }
            b2 = sc / ss;
            double bb2 = b2;
            double rest = sin.Zip(cos, (x, y) => y - nn - bb2 * (x - mm)).Sum(r => r * r);
            b = Math.Sqrt(rest / ss);
            status = 0;
        }
    }
}
