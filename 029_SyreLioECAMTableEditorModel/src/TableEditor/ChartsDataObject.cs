/*
 * Holds four signal series (position, velocity, acceleration, jerk) for the table editor's charts,
 * each as a ChartPoints pair of X and Y lists, plus an optional ChartData per series. The
 * constructor always creates the four empty ChartPoints, and it creates the ChartData objects only
 * when asked. Init then fills all four ChartPoints at once. IsInitialized reports data as present
 * once Init has given Position at least one X value, or once IsSignalsDataUpToDate has been set.
 */
using System.Collections.Generic;
using SyreLio.Recorder.Model;

namespace SyreLio.View.Model.TableEditor
{
    public class ChartsDataObject
    {
        /// <summary>
        /// Shared object for callers to lock on when they touch the chart data; nothing in this
        /// class takes the lock itself.
        /// </summary>
        public object ChartsDataLocker = new object();

        public ChartsDataObject(bool usingChartsData = false)
        {
            if (usingChartsData)
            {
                // Each ChartData gets a distinct integer, 0 to 3, in the order position, velocity,
                // acceleration, jerk; without the flag the four ChartData properties stay null.
                PositionChartData = new ChartData(0);
                VelocityChartData = new ChartData(1);
                AccelerationChartData = new ChartData(2);
                JerkChartData = new ChartData(3);
            }

            Position = new ChartPoints();
            Velocity = new ChartPoints();
            Acceleration = new ChartPoints();
            Jerk = new ChartPoints();
        }

        public bool IsSignalsDataUpToDate { get; set; }

        public bool IsInitialized
        {
            get
            {
                // Either condition is enough: the flag alone gives true even with no points, while
                // with the flag false an empty positionX passed to Init gives false.
                return IsSignalsDataUpToDate || (Position != null && Position.XValues != null && Position.XValues.Count > 0);
            }
        }

        public void Init(List<double> positionX, List<double> positionY,
           List<double> velocityX, List<double> velocityY,
           List<double> accX, List<double> accY,
           List<double> jerkX, List<double> jerkY)
        {
            // The lists are assigned by reference, so later changes the caller makes to them show
            // here; the ChartPoints targets must be non-null, as the constructor leaves them.
            Position.XValues = positionX;
            Position.Values = positionY;

            Velocity.XValues = velocityX;
            Velocity.Values = velocityY;

            Acceleration.XValues = accX;
            Acceleration.Values = accY;

            Jerk.XValues = jerkX;
            Jerk.Values = jerkY;
        }

        public ChartData PositionChartData { get; set; }
        public ChartData VelocityChartData { get; set; }
        public ChartData AccelerationChartData { get; set; }
        public ChartData JerkChartData { get; set; }

        public ChartPoints Position { get; set; }
        public ChartPoints Velocity { get; set; }
        public ChartPoints Acceleration { get; set; }
        public ChartPoints Jerk { get; set; }
    }

    public class ChartPoints
    {
        public List<double> XValues { get; set; }
        public List<double> Values { get; set; }

        public SignalData SignalData { get; set; }
    }
}
