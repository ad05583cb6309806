using System;
using System.Collections.Generic;

namespace SyreLio.Recorder.View.Chart
{
    /// <summary>
    /// Data of the gain-phase (Nichols) grid: the curves of constant closed-loop gain drawn over an
    /// open-loop phase of -360..0 degrees and a gain of -40..40 dB.
    /// </summary>
    public static class GallerexChartUtils
    {
        /// <summary>The closed-loop gains (dB) of the curves; ExtensionNIGraph labels each one.</summary>
        private static readonly double[] ClosedLoopGainsDb = { -20, -12, -6, -3, -1, 0, 0.25, 0.5, 1, 3, 6 };

        /// <summary>
        /// Flat (phase, gain dB) pairs. The pair (-720, -99) ends a curve; every curve, the last
        /// included, is followed by it.
        /// </summary>
        public static readonly double[] NicholsGridData = CreateNicholsGridData();

        private const double PhaseStep = 2;

        private static double[] CreateNicholsGridData()
        {
            var data = new List<double>();
            foreach (double gainDb in ClosedLoopGainsDb)
            {
                double m = Math.Pow(10, gainDb / 20);
                if (gainDb < 0)
                {
                    // |G| / |1 + G| = M < 1 has one open-loop gain at every phase.
                    for (double phase = -360; phase <= 0; phase += PhaseStep)
                    {
                        double c = Math.Cos(phase * Math.PI / 180);
                        AddPoint(data, phase, (m * m * c + Math.Sqrt(m * m * m * m * c * c + m * m * (1 - m * m))) / (1 - m * m));
                    }
                }
                else if (gainDb == 0)
                {
                    // |G| = |1 + G| holds on |G| = -1 / (2 cos(phase)), between -270 and -90 degrees.
                    for (double phase = -268; phase <= -92; phase += PhaseStep)
                    {
                        AddPoint(data, phase, -1 / (2 * Math.Cos(phase * Math.PI / 180)));
                    }
                }
                else
                {
                    // M > 1 gives a closed curve around (-180, 0 dB): the upper root from left to
                    // right, then the lower root back, where cos(phase)^2 >= (M^2 - 1) / M^2.
                    double halfWidth = Math.Acos(Math.Sqrt(m * m - 1) / m) * 180 / Math.PI;
                    var phases = new List<double> { -180 - halfWidth };
                    for (double phase = Math.Ceiling((-180 - halfWidth) / PhaseStep) * PhaseStep; phase < -180 + halfWidth; phase += PhaseStep)
                    {
                        if (phase > -180 - halfWidth)
                        {
                            phases.Add(phase);
                        }
                    }
                    phases.Add(-180 + halfWidth);

                    foreach (double phase in phases)
                    {
                        AddPoint(data, phase, ClosedCurveGain(m, phase, 1));
                    }
                    for (int i = phases.Count - 1; i >= 0; i--)
                    {
                        AddPoint(data, phases[i], ClosedCurveGain(m, phases[i], -1));
                    }
                }

                data.Add(-720);
                data.Add(-99);
            }

            return data.ToArray();
        }

        private static double ClosedCurveGain(double m, double phase, int root)
        {
            double c = Math.Cos(phase * Math.PI / 180);
            // Rounding can leave the discriminant a hair below zero at the curve's ends.
            double discriminant = Math.Max(0, m * m * m * m * c * c - m * m * (m * m - 1));
            return (-m * m * c + root * Math.Sqrt(discriminant)) / (m * m - 1);
        }

        private static void AddPoint(List<double> data, double phase, double gain)
        {
            data.Add(phase);
            data.Add(20 * Math.Log10(gain));
        }
    }
}
