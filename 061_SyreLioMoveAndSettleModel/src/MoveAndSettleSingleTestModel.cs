/*
 * Single test with a target time. When the value changes, it notifies with the property name and
 * the previous value, so listeners can see what was replaced.
 */
using SyreLio.ExperimentBaseTool.Model;

namespace SyreLio.MoveAndSettle.Model
{
    public class MoveAndSettleSingleTestModel : SingleTestModel
    {
        private double _targetTime;


        public double TargetTime
        {
            get { return _targetTime; }
            set
            {
                // An equal value raises nothing; otherwise the old value is kept so it can be
                // passed along with the notification.
                if (_targetTime != value)
                {
                    var oldvlues = _targetTime;
                    _targetTime = value;
                    OnPropertyChanged(nameof(TargetTime), oldvlues);
                }
            }
        }

        public MoveAndSettleSingleTestModel()
            : base()
        {
        }
    }
}
