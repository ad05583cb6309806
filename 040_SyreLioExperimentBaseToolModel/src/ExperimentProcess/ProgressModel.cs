/*
 * Progress models work out a time for a tree of movements, and an explicitly set
 * ActualProgressTime always wins over any computed value. Parallel targets report the longest
 * child, repetitions report the sum of their children, and a statistics leaf falls back to the
 * average of the recorded execution times. StatisticsProgressModel writes its measured times back
 * into a shared ExecutionStatisticsModel under its own Guid, so every model that holds the same
 * statistics object sees the changed average. TargetMovementKey gives movements value equality,
 * and MovementStatisticsModel pairs a key with its statistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Target.Model;
using SyreLio.ExperimentBaseTool.Model.Params;

namespace SyreLio.ExperimentBaseTool.Model.ExperimentProcess
{
    public class MultiAsyncMovementProgressModel : ProgressBaseModel
    {
        public IDictionary<ITargetModel, StatisticsProgressModel> ChildrenProgress { get; set; }

        public override double ProgressTime
        {
            get
            {
                double progressTime = 0;
                if (ActualProgressTime != null)
                {
                    progressTime = ActualProgressTime.Value;

                }
                else if (ChildrenProgress != null && ChildrenProgress.Count > 0)
                {
                    // Children run in parallel, so the longest one decides: children at 2.0, 5.0
                    // and null give 5.0, because a null child counts as 0. The Count check above
                    // matters because Max throws on an empty sequence.
                    var maxValue = ChildrenProgress.Values.Max((target) => target != null ? target.ProgressTime : 0);
                    progressTime = maxValue;
                }
                return progressTime;
            }
        }


        public MultiAsyncMovementProgressModel()
        {
            ChildrenProgress = new Dictionary<ITargetModel, StatisticsProgressModel>();
        }
    }

    public class MultiRepetitionsProgressModel : ProgressBaseModel
    {
        public Dictionary<string, StatisticsProgressModel> ChildrenProgress { get; set; }
        public int RepetitionsAmount { get; set; }
        public bool IsBackAndForthRepetition { get; set; }

        public override double ProgressTime
        {
            get
            {
                double progressTime = 0;
                if (ActualProgressTime != null)
                {
                    progressTime = ActualProgressTime.Value;

                }
                else if (ChildrenProgress != null && ChildrenProgress.Count > 0)
                {
                    // Repetitions run one after another, so their times add up: children at 2.0
                    // and 3.0 give 5.0. The Count check makes an empty dictionary give 0.
                    var maxValue = ChildrenProgress.Values.Sum(target => target != null ? target.ProgressTime : 0);

                    progressTime = maxValue;
                }
                return progressTime;
            }
        }

        /// <summary>
        /// A new instance starts with back-and-forth repetition switched on and no children.
        /// </summary>
        public MultiRepetitionsProgressModel(MovementStatisticsModel progressStatisticsModel, int repetitionsAmount)
        {
            IsBackAndForthRepetition = true;
            RepetitionsAmount = repetitionsAmount;
            ChildrenProgress = new Dictionary<string, StatisticsProgressModel>();

        }
    }

    public class StatisticsProgressModel : ProgressBaseModel, IProgressTraceDuringTime
    {
        private double? _actualMovementTime;
        private double? _duringMovementTime;

        public ExecutionStatisticsModel ExecutionStatistics { get; set; }

        public override double ProgressTime
        {
            get
            {
                double progressTime = 0;
                if (ActualProgressTime != null)
                {
                    progressTime = ActualProgressTime.Value;

                }
                else if (ExecutionStatistics != null)
                {
                    // With no actual time, this uses the average of the recorded times, or
                    // EstimatedTime when none are recorded yet.
                    progressTime = ExecutionStatistics.ExecutionTimesAvg;
                }
                return progressTime;
            }


        }

        public override double? ActualProgressTime
        {
            get
            {
                return _actualMovementTime;
            }
            set
            {
                _actualMovementTime = value;
                if (_actualMovementTime != null && ExecutionStatistics != null && ExecutionStatistics.ExecutionTimes != null)
                {
                    // Stores the measured time under this model's Guid. Any earlier
                    // during-movement value under that key is replaced, so the shared average
                    // counts this movement once. Setting null clears only the field and leaves the
                    // stored entry.
                    ExecutionStatistics.ExecutionTimes[Guid]=_actualMovementTime.Value;
                }
            }

        }

        public double? DuringMovementTime
        {
            get
            {
                return _duringMovementTime;
            }
            set
            {
                _duringMovementTime = value;
                if (_duringMovementTime != null)
                {
                    // Running times are fed into the statistics only while no actual time is
                    // known.
                    if (_actualMovementTime == null && ExecutionStatistics != null && ExecutionStatistics.ExecutionTimes != null)
                    {
                        // Once an entry exists, it is overwritten. Otherwise the entry is added
                        // only when the elapsed time already exceeds the average, so a shorter
                        // partial time is not counted. With times {4, 6} the average is 5: a
                        // running 3 is skipped, and a running 7 is added, giving an average of
                        // about 5.67. A later 8 overwrites that entry, giving 6.
                        if (ExecutionStatistics.ExecutionTimes.ContainsKey(Guid))
                        {
                            ExecutionStatistics.ExecutionTimes[Guid] = _duringMovementTime.Value;
                        }
                        else if (_duringMovementTime > ExecutionStatistics.ExecutionTimesAvg)
                        {
                            ExecutionStatistics.ExecutionTimes.Add(Guid, _duringMovementTime.Value);
                        }

                    }

                }

            }

        }
        public StatisticsProgressModel(ExecutionStatisticsModel ExecutionStatisticsModel)
        {
            ExecutionStatistics = ExecutionStatisticsModel;
        }
    }


    public class ProgressModel : ProgressBaseModel, IProgressTraceDuringTime
    {
        private double? _duringMovementTime;

        public override double ProgressTime
        {
            get
            {
                return ActualProgressTime != null ? ActualProgressTime.Value : EstimatedProgressTime;

            }
        }

        public double EstimatedProgressTime { get; set; }

       

        public double? DuringMovementTime
        {
            get
            {
                return _duringMovementTime;
            }
            set
            {
                _duringMovementTime = value;
                if (_duringMovementTime != null)
                {
                    // The estimate is only ever raised, never lowered. With an estimate of 10, a
                    // running 12 raises it to 12, and a later 11 leaves it at 12.
                    if (ActualProgressTime == null && _duringMovementTime > this.EstimatedProgressTime)
                    {
                        EstimatedProgressTime = _duringMovementTime.Value;
                    }

                }

            }
        }






    }


    /// <summary>
    /// Compares movements by value. Two keys are equal when they share the same Target reference,
    /// the same Distance, element-wise equal Distances in the same order, and the same five motion
    /// parameters.
    /// </summary>
    public class TargetMovementKey
    {
        public ITargetModel Target { get; set; }
        public double? Distance { get; set; }

        public IList<double> Distances { get; set; }

        public AxisMotionParams AxisMotionParams { get; set; }

        public TargetMovementKey(ITargetModel target, double? distance, IList<double> distances, AxisMotionParams axisMotionParams)
        {
            Target = target;
            Distance = distance;
            Distances = distances;
            AxisMotionParams = axisMotionParams;

        }

        private bool IsDistancesEquals(IList<double> distancesToCompare)
        {
            // Two null lists count as equal, while a null list and a non-null list do not.
            return (Distances == null && distancesToCompare == null)
                || (Distances != null && distancesToCompare != null && Distances.SequenceEqual(distancesToCompare));
        }

        private bool IsAxisMotionParamsEquals(AxisMotionParams axisMotionParamsToCompare)
        {
            return (this.AxisMotionParams == null && axisMotionParamsToCompare == null) || (this.AxisMotionParams != null && axisMotionParamsToCompare != null
                && this.AxisMotionParams.Acceleration == axisMotionParamsToCompare.Acceleration
                && this.AxisMotionParams.Deceleration == axisMotionParamsToCompare.Deceleration
                && this.AxisMotionParams.Jerk == axisMotionParamsToCompare.Jerk
                && this.AxisMotionParams.Velocity == axisMotionParamsToCompare.Velocity
                && this.AxisMotionParams.IsMcs == axisMotionParamsToCompare.IsMcs);
        }

        public override int GetHashCode()
        {
            int hash = Target != null ? Target.GetHashCode() : 0;
            // Only Target and Distance feed the hash, which stays consistent with Equals because
            // equal keys share both. A null Distance hashes to 0.
            return hash ^ Distance.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            bool isEquals = false;
            TargetMovementKey key = obj as TargetMovementKey;
            if (key != null)
            {
                // Target is compared with ==, which is reference equality for an interface-typed
                // value.
                isEquals = (this.Target == key.Target && this.Distance == key.Distance && IsDistancesEquals(key.Distances) && IsAxisMotionParamsEquals(key.AxisMotionParams));
            }
            return isEquals;
        }
    }

    /// <summary>
    /// Holds the execution times measured per progress model Guid, with EstimatedTime as a
    /// fallback.
    /// </summary>
    public class ExecutionStatisticsModel
    {
        public Dictionary<Guid, double> ExecutionTimes { get; set; }
        public double EstimatedTime { get; set; }
        public double ExecutionTimesAvg
        {
            get
            {
                double avg=0;
                if (ExecutionTimes != null && ExecutionTimes.Count > 0)
                {                   
                    // For example, times {2, 4} give 3. An empty or null dictionary falls back to
                    // EstimatedTime.
                    avg = ExecutionTimes.Values.Average();                    
                }
                else
                {
                    avg = EstimatedTime;
                }
                return avg;
            }

        }

        public ExecutionStatisticsModel()
        {
            ExecutionTimes = new Dictionary<Guid, double>();
        }
    }

    public class MovementStatisticsModel : ExecutionStatisticsModel
    {
        public TargetMovementKey TargetMovementKey { get; set; }      

        public MovementStatisticsModel(TargetMovementKey targetMovementKey)
        {         
            TargetMovementKey = targetMovementKey;
        }
    }
}
