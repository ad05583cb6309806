/*
 * View model for the motion limits group page. It forwards model parameter changes to
 * SafelyUpdateParamByFullName and reports itself as a Group page. Its GetDriveData override
 * reloads data only when the page is enabled and the update comes from a revert, a target
 * selection change or a target connection. In that case it copies the parameter names to the
 * model, prepares arrays for a MotionLimitsGroupPageModel, reloads the ranges, and then runs the
 * ReadParametersCommand with this view model.
 */
using Common.Logging;
using SyreLio.Controller.Command;
using System.Windows.Input;

namespace SyreLio.GmasConfigurator.ViewModel
{
    public class MotionLimitsGroupPageVM : GmasConfiguratorPageVM
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MotionLimitsGroupPageVM));
        public MotionLimitsGroupPageVM()
        {
            ID = GmasConfiguratorPageModelID.MotionLimitsGroup;
        }

        #region Override methods

        protected override void RegisterModelEvents()
        {
            _model.ParameterChanged += Model_ParameterChanged;
        }

        protected override void UnRegisterModelEvents()
        {
            _model.ParameterChanged -= Model_ParameterChanged;
        }

        public override void GetDriveData(UpdateSource source)
        {
            // A disabled page skips the reload entirely, whatever the source.
            if (!Enabled)
                return;

            switch (source)
            {
                case UpdateSource.RevertCalled:
                case UpdateSource.SelectedTargetChanged:
                case UpdateSource.TargetConnection:
                    break;

                // Every other UpdateSource returns without touching the model or reading
                // parameters.
                default:
                    return;
            }
            // Names are copied to the model on each qualifying call, before the ranges are
            // requested.
            _model.ParamNames = ParamNames;
            _model.ParamPropertyNames = ParamPropertyNames;

            // InitializationArrays runs only when the model is a MotionLimitsGroupPageModel; any
            // other model type skips that step.
            if (_model is Model.MotionLimitsGroupPageModel)
            {
                (_model as Model.MotionLimitsGroupPageModel).InitializationArrays();
            }

            _model.GetRangeParameter();

            // The command is looked up by name on every call. If the repository returns null, the
            // ranges have already been reloaded but no parameter values are read.
            ICommand readParamsCommand = CommandRepository.Instance.GetCommand("ReadParametersCommand");
            if (readParamsCommand != null)
            {
                readParamsCommand.Execute(this);
            }
        }

        #endregion

        #region Event Handlers

        private void Model_ParameterChanged(string changedParamName, object value)
        {
            SafelyUpdateParamByFullName(changedParamName, value);
        }
        #endregion

        #region Methods
        #endregion

        #region Interface Methods
       
        public override TypePageEnum TypePage()
        {
            return TypePageEnum.Group;
        }
        #endregion
    }
}
