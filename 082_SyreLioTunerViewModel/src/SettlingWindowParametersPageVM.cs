/*
 * Backs the settling-window tuner page by linking four model values to drive parameters TR[1] to
 * TR[4]: position window, position window time, velocity window and velocity window time. Drive
 * data flows into the model through GetDriveData and ParamUpdated. User edits flow out through the
 * model's ParameterChanged event to SafelyUpdateParamByFullName. Configuration events control
 * whether the page is enabled and in position mode, and whether the separate AppSettings page is
 * enabled. The page re-registers its event handlers whenever the model or the tool model is
 * replaced.
 */
using SyreLio.Tuner.Model;
using SyreLio.Tuner.CurrentPageModel.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;

namespace SyreLio.Tuner.ViewModel
{
    public class SettlingWindowParametersPageVM : TunerBaseVM
    {
        private SettlingWindowParametersPageModel model;
        public SettlingWindowParametersPageModel Model
        {
            get
            {
                return model;
            }
            set
            {
                // Moves the ParameterChanged subscription from the old model to the new one, so
                // only the current model pushes edits to the drive.
                if (model != value)
                {
                    if (model != null) UnRegisterModelEvents();

                    model = value;

                    if (model != null) RegisterModelEvents();
                }
            }
        }

        bool _isPositionMode;
        public bool IsPositionMode
        {
            get
            {
                return _isPositionMode;
            }
            set
            {
                if (_isPositionMode != value)
                {
                    _isPositionMode = value;
                    RaisePropertyChanged("IsPositionMode");
                }
            }
        }

        public SettlingWindowParametersPageVM()
            : base()
        {
            TunerPageID = TunerPageModelID.SettlingWindow;
            // The four model properties this page edits, in the same order as TR indices 1 to 4.
            PropertyNames = new List<string>() { "TargetPositionWindow", "TargetPositionWindowTime", "TargetVelocityWindow", "TargetVelocityWindowTime" };
        }

        public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.RegisterConfigModelEvents(configModel);
            configModel.AxisControlConfigChangedEvent += new EventHandler(AxisControlConfigChanged);
            configModel.OperationModeConfigChangedEvent += new EventHandler(OperationModeConfigChanged);
            // Also recomputes the mode when initialization ends, so the page state matches the
            // configuration loaded at start-up.
            configModel.InitEndedEvent += new EventHandler(OperationModeConfigChanged);
        }

        public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.UnregisterConfigModelEvents(configModel);
            // Removing a newly created delegate still works, because delegates compare equal by
            // target and method.
            configModel.AxisControlConfigChangedEvent -= new EventHandler(AxisControlConfigChanged);
            configModel.OperationModeConfigChangedEvent -= new EventHandler(OperationModeConfigChanged);
            configModel.InitEndedEvent -= new EventHandler(OperationModeConfigChanged);
        }


        void AxisControlConfigChanged(object sender, EventArgs args)
        {
            UpdateApplicationSettingsIsEnabled();
        }

        void OperationModeConfigChanged(object sender, EventArgs args)
        {
            CheckPositionMode();
        }

        public override void GetDriveData(UpdateSource source)
        {
            // Detaches from the model while it is loaded from the drive; otherwise each assignment
            // would raise ParameterChanged and write the same value back to the drive.
            UnRegisterModelEvents();

            CheckPositionMode();

            // Each value comes from the tool model's best known value for that TR index; the model
            // must already be set before this is called.
            model.TargetPositionWindow = ToolModel.GetBestParamValueAsInteger("TR[1]");
            model.TargetPositionWindowTime = ToolModel.GetBestParamValueAsInteger("TR[2]");
            model.TargetVelocityWindow = ToolModel.GetBestParamValueAsInteger("TR[3]");
            model.TargetVelocityWindowTime = ToolModel.GetBestParamValueAsInteger("TR[4]");

            RegisterModelEvents();
        }

        protected override void OnConnectedChanged()
        {
            base.OnConnectedChanged();
            UpdateApplicationSettingsIsEnabled();
        }

        private void UpdateApplicationSettingsIsEnabled()
        {
            TunerPageModel appSettings = ToolModel.GetPageModel("AppSettings") as TunerPageModel;
            // The AppSettings page is disabled only under position axis control and enabled under
            // any other setting; the page must exist, because the result of the cast is used
            // without a check.
            if (ConfigModel.AxisControlConfig != AxisControlEnum.Position)
            {
                appSettings.Enabled = true;
            }
            else
            {
                appSettings.Enabled = false;
            }
        }

        private void CheckPositionMode()
        {
            // The page is disabled in friction identification; position mode is off only in torque
            // mode, so friction identification still counts as position mode.
            Enabled = (ConfigModel.OperationModeConfig != OperationModeEnum.FrictionIdentification);
            IsPositionMode = (ConfigModel.OperationModeConfig != OperationModeEnum.Torque);
        }

        private void RegisterModelEvents()
        {
            model.ParameterChanged += Model_ParameterChanged;
        }

        private void UnRegisterModelEvents()
        {
            model.ParameterChanged -= Model_ParameterChanged;
        }

        void Model_ParameterChanged(string ChangedParamName, object value)
        {
            // The name passed on is the full parameter name as raised by the model.
            SafelyUpdateParamByFullName(ChangedParamName, value);
        }

        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);
            // Model must be assigned before the tool model changes, because it receives the new
            // tool model here.
            Model.ToolModel = TunerToolModel;
            if (oldValue != null)
            {
                oldValue.VisibleChanged -= OnToolModelVisibleChanged;
            }
            if (ToolModel != null)
            {
                ToolModel.VisibleChanged += OnToolModelVisibleChanged;
            }
        }

        private void OnToolModelVisibleChanged(object sender, EventArgs e)
        {
            // Refreshes AppSettings when the tool is shown and enabled, because configuration
            // changes may have occurred while it was hidden.
            if (ToolModel.Visible && ToolModel.IsEnabled)
            {
                UpdateApplicationSettingsIsEnabled();
            }
        }

        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            // Accepts a drive update only when this page is current and visible, and not when the
            // tool itself caused the change, so the tool's own writes do not echo back into the
            // model.
            if (!IsCurrentPage || !ToolModel.Visible || ToolModel.ParamChangingByTool)
                return;

            if (args.Name == "TR")
            {
                // Any TR index other than 1 to 4 is ignored; NewValue must hold a boxed int, or
                // the cast throws.
                switch (args.Index)
                {
                    case 1: Model.TargetPositionWindow = (int)args.NewValue; break;
                    case 2: Model.TargetPositionWindowTime = (int)args.NewValue; break;
                    case 3: Model.TargetVelocityWindow = (int)args.NewValue; break;
                    case 4: Model.TargetVelocityWindowTime = (int)args.NewValue; break;
                }
            }
        }
    }
}
