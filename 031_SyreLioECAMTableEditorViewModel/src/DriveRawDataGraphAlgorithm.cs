using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.ECAMTableEditor.Model;

namespace SyreLio.ECAMTableEditor.ViewModel
{
    /// <summary>
    /// Curves of a drive table's raw data, the points the drive keeps in its ET array, as the drive
    /// interpolates them. Master positions are shifted by the starting position and slave positions
    /// are divided by the input ratio; velocity and acceleration are taken over time with the
    /// master moving at the master speed. A table whose master positions do not rise from point to
    /// point has no curves.
    /// </summary>
    public static class DriveRawDataGraphAlgorithm
    {
        /// <summary>
        /// Each interval follows the parabola through its first point and the next two (the last
        /// interval uses the last three points; two points give a line). With plotOnlyDataDesign
        /// only the table points are returned, otherwise up to maxPoints samples. All four lists
        /// share the master positions as X.
        /// </summary>
        public static bool GetQuadraticInterpolation(DriveECAMTableModel table, int maxPoints, bool plotOnlyDataDesign,
            out List<double> masterPositions, out List<double> slavePositions, out List<double> velocity, out List<double> acceleration,
            double startingPosition, double inputRatio, double masterSpeed)
        {
            masterPositions = slavePositions = velocity = acceleration = null;

            double[] m, s;
            if (!GetPoints(table, startingPosition, inputRatio, out m, out s))
                return false;

            int intervals = m.Length - 1;
            int samplesPerInterval = plotOnlyDataDesign ? 1 : Math.Max(1, maxPoints / intervals);

            masterPositions = new List<double>();
            slavePositions = new List<double>();
            velocity = new List<double>();
            acceleration = new List<double>();

            for (int k = 0; k <= intervals; k++)
            {
                // The last point is drawn on the parabola of the last interval.
                int interval = Math.Min(k, intervals - 1);
                int j = Math.Max(0, Math.Min(interval, m.Length - 3));
                double slope01 = (s[j + 1] - s[j]) / (m[j + 1] - m[j]);
                double curve = 0;
                if (m.Length > 2)
                {
                    double slope12 = (s[j + 2] - s[j + 1]) / (m[j + 2] - m[j + 1]);
                    curve = (slope12 - slope01) / (m[j + 2] - m[j]);
                }

                int samples = k == intervals ? 1 : samplesPerInterval;
                for (int t = 0; t < samples; t++)
                {
                    double x = k == intervals ? m[k] : m[k] + (m[k + 1] - m[k]) * t / samples;
                    masterPositions.Add(x);
                    slavePositions.Add(s[j] + slope01 * (x - m[j]) + curve * (x - m[j]) * (x - m[j + 1]));
                    velocity.Add((slope01 + curve * (2 * x - m[j] - m[j + 1])) * masterSpeed);
                    acceleration.Add(2 * curve * masterSpeed * masterSpeed);
                }
            }

            return true;
        }

        /// <summary>
        /// Straight lines between the points: the velocity is constant over each interval (drawn
        /// as steps, two X values per interval) and changes at the inner points, where the
        /// acceleration is that change over the time between the centres of the two intervals.
        /// </summary>
        public static bool GetLinearInterpolation(DriveECAMTableModel table,
            out List<double> masterPositions, out List<double> slavePositions,
            out List<double> velocityMasterPositions, out List<double> velocity,
            out List<double> accelerationMasterPositions, out List<double> acceleration,
            double startingPosition, double inputRatio, double masterSpeed)
        {
            masterPositions = slavePositions = velocityMasterPositions = velocity = accelerationMasterPositions = acceleration = null;

            double[] m, s;
            if (!GetPoints(table, startingPosition, inputRatio, out m, out s))
                return false;

            masterPositions = m.ToList();
            slavePositions = s.ToList();
            velocityMasterPositions = new List<double>();
            velocity = new List<double>();
            accelerationMasterPositions = new List<double>();
            acceleration = new List<double>();

            double[] intervalVelocity = new double[m.Length - 1];
            for (int k = 0; k < intervalVelocity.Length; k++)
            {
                intervalVelocity[k] = (s[k + 1] - s[k]) / (m[k + 1] - m[k]) * masterSpeed;
                velocityMasterPositions.Add(m[k]);
                velocity.Add(intervalVelocity[k]);
                velocityMasterPositions.Add(m[k + 1]);
                velocity.Add(intervalVelocity[k]);
            }

            for (int k = 1; k < intervalVelocity.Length; k++)
            {
                double time = (m[k + 1] - m[k - 1]) / 2 / masterSpeed;
                accelerationMasterPositions.Add(m[k]);
                acceleration.Add((intervalVelocity[k] - intervalVelocity[k - 1]) / time);
            }

            return true;
        }

        private static bool GetPoints(DriveECAMTableModel table, double startingPosition, double inputRatio, out double[] masterPositions, out double[] slavePositions)
        {
            masterPositions = slavePositions = null;
            if (table == null || table.RawDataModel == null || table.RawDataModel.TableRows == null || table.RawDataModel.TableRows.Count < 2 ||
                inputRatio == 0 || double.IsNaN(inputRatio) || double.IsInfinity(inputRatio))
                return false;

            masterPositions = table.RawDataModel.TableRows.Select(r => r.MasterPos + startingPosition).ToArray();
            slavePositions = table.RawDataModel.TableRows.Select(r => r.SlavePos / inputRatio).ToArray();

            for (int i = 1; i < masterPositions.Length; i++)
            {
                if (masterPositions[i] <= masterPositions[i - 1])
                    return false;
            }

            return true;
        }
    }
}
