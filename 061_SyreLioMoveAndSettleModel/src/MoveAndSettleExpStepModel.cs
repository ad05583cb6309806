/*
 * Experiment step that holds a selected target and a single-test model, raises change
 * notifications for both, and clones itself. While IgnoreChanges is true, assignments to either
 * property are dropped, not deferred, so the old value remains.
 */
using SyreLio.Core.Base.Collections;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.Target.Model;

namespace SyreLio.MoveAndSettle.Model
{
    public class MoveAndSettleExpStepModel : ExpStepModel
    {
        public MoveAndSettleExpStepModel()
        {
        }

        #region Setup Changes Handling

        public event TargetSelectionChangeHandler SelectedTargetChanged;

        public bool IgnoreChanges { get; set; }
        private TargetModel _target;
        public TargetModel Target
        {
            get { return _target; }
            set
            {
                // Compares by reference, and raises SelectedTargetChanged before the property
                // change notification.
                if (!IgnoreChanges && _target != value)
                {
                    var oldvalue = _target;
                    _target = value;
                    if (SelectedTargetChanged != null)
                    {
                        SelectedTargetChanged(this, new TargetSelectionEventArgs(oldvalue, _target));
                    }

                    // Skips the property notification only when going from no target to one whose
                    // ID is -1. When oldvalue is null, value cannot also be null, because the
                    // inequality check already ruled that out.
                    if (oldvalue != null || value.ID != -1)
                    {
                        OnPropertyChanged(nameof(Target));
                    }
                }
            }
        }

        private SingleTestModel _singleTestModel;
        public SingleTestModel SingleTestModel
        {
            get { return _singleTestModel; }
            set
            {
                if (!IgnoreChanges && _singleTestModel != value)
                {
                    _singleTestModel = value;
                    OnPropertyChanged(nameof(SingleTestModel));
                }
            }
        }


        #endregion

        public int RecordingTime { get; set; }

        public override object Clone()
        {
            // MemberwiseClone copies fields shallowly, so Target still points to the same object.
            // The event is cleared so that the clone does not share subscribers, Values gets a new
            // dictionary holding the same entries, and the test model is cloned.
            var clone = (MoveAndSettleExpStepModel)this.MemberwiseClone();
            clone.SelectedTargetChanged = null;
            clone.Values = new ObservableDictionary<object, Core.Base.DoubleValue>(Values);
            clone.SingleTestModel = (SingleTestModel) SingleTestModel.Clone();

            return clone;
        }
    }
}
