/*
 * Records one position-value edit on a step for undo and redo. The old value is passed in, and the
 * new value is read from the step when the action is created, so the action must be built after
 * the edit is applied.
 */
using SyreLio.Core.Base.Undo;
using SyreLio.ExperimentBaseTool.Model;
using System.Linq;

namespace SyreLio.ExperimentBaseTool.ViewModel.UndoableActions
{
    public class SetPositionValueUndoableAction : IUndoableAction
    {
        #region fields
        private ExperimentBaseTarget _baseTarget;
        private ExpStepModel _step;
        private double? _oldValue;
        private double? _newValue;
       
        #endregion

        #region constructor
        public SetPositionValueUndoableAction(ExpStepModel step, ExperimentBaseTarget baseTarget, double? oldValue)
        {
            _baseTarget = baseTarget;
            _step = step;
            _oldValue = oldValue;
            // The step's current value at construction becomes the Redo value.
            _newValue = step.Values[_baseTarget].Value;
        }
        #endregion

        #region methods

        public void Undo(object parameter)
        {
            var baseTarget = FindActualBaseTarget();
            if (baseTarget != null)
                _step.Values[baseTarget].Value = _oldValue;
        }

        public void Redo(object parameter)
        {
            var baseTarget = FindActualBaseTarget();
            if (baseTarget != null)
                _step.Values[baseTarget].Value = _newValue;
        }


        /// <summary>
        /// The key is looked up by Target equality and the same ParentGroup rather than by the
        /// captured instance. If no key matches, Undo and Redo change nothing.
        /// </summary>
        private ExperimentBaseTarget FindActualBaseTarget()
        {
            return _step.Values.Keys.OfType<ExperimentBaseTarget>().FirstOrDefault(x => x.Target.Equals(_baseTarget.Target) && x.ParentGroup == _baseTarget.ParentGroup);
        }
        #endregion
    }
}
