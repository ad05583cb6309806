/*
 * Result of one move-and-settle step. It exposes the step as its specific type and holds the
 * timing figures ProfTime, MinMT, MaxMT, AvgMT and SettlingTime, plus the current repetition. Each
 * property raises a property change for bound listeners. The timing properties notify only when
 * the value actually differs, while CurrentRepetition notifies on every assignment.
 */
using SyreLio.Core.Base;
using SyreLio.ExperimentBaseTool.Model;

namespace SyreLio.MoveAndSettle.Model
{
    public class MoveAndSettleExpStepResultModel : ExpStepResultModel
    {
        public MoveAndSettleExpStepResultModel()
        {
        }

        /// <summary>
        /// The step of this result, as the move-and-settle step it is; stored in the base.
        /// </summary>
        public new MoveAndSettleExpStepModel ExpStepModel
        {
            // The cast throws InvalidCastException if the base holds a step of another type. A
            // null step comes back as null.
            get { return (MoveAndSettleExpStepModel)base.ExpStepModel; }
            set { base.ExpStepModel = value; }
        }

        private double _propTime;
        /// <summary>
        /// Backed by _propTime, and notifies under the name ProfTime.
        /// </summary>
        public double ProfTime
        {
            get
            {
                return _propTime;
            }

            set
            {
                // Because NaN never equals itself, assigning NaN while NaN is stored still counts
                // as a change and notifies again. The same holds for the other timing setters.
                if (_propTime != value)
                {
                    _propTime = value;
                    OnPropertyChanged(nameof(ProfTime));
                }
            }
        }

        private double _minMT;
        public double MinMT
        {
            get
            {
                return _minMT;
            }

            set
            {
                if (_minMT != value)
                {
                    _minMT = value;
                    OnPropertyChanged(nameof(MinMT));
                }
            }
        }

        private double _maxMT;
        public double MaxMT
        {
            get
            {
                return _maxMT;
            }

            set
            {
                if (_maxMT != value)
                {
                    _maxMT = value;
                    OnPropertyChanged(nameof(MaxMT));
                }
            }
        }

        private double _avgMT;
        public double AvgMT
        {
            get
            {
                return _avgMT;
            }

            set
            {
                if (_avgMT != value)
                {
                    _avgMT = value;
                    OnPropertyChanged(nameof(AvgMT));
                }
            }
        }

        private double _settlingTime;
        public double SettlingTime
        {
            get
            {
                return _settlingTime;
            }

            set
            {
                if (_settlingTime != value)
                {
                    _settlingTime = value;
                    OnPropertyChanged(nameof(SettlingTime));
                }
            }
        }

        private int currentRepetition;
        public int CurrentRepetition
        {
            get
            {
                return currentRepetition;
            }
            set
            {
                // There is no equality check here, so setting the same repetition number again
                // still raises a notification.
                currentRepetition = value;
                OnPropertyChanged(nameof(CurrentRepetition));
            }
        }
    }
}
