/*
 * Keeps a current-monitor page model in step with drive parameters EA[14] and EA[15], and enables
 * the page only while the configured axis control is VPFAmplifier. Values come in from the tool
 * model through GetDriveData, ParamUpdated and ChangedParamUpdated. Each of these paths detaches
 * the model's UpdateMonitorEvent handler while writing, so that handler is not run by the load
 * itself. User edits raise UpdateMonitorEvent, whose handler writes both limits and applies them.
 * Entering VPFAmplifier queues the emulation parameters, leaving it drops them from the pending
 * changes, and applying writes EA[1] as 0 before the base apply and as 6 after it.
 */
using System.Collections.Generic;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.CurrentPageModel;
using GalaSoft.MvvmLight.Command;
using System;

namespace SyreLio.Tuner.ViewModel
{
    public class CurrentMonitorPageVM : TunerBaseVM
    {
        /// <summary>
        /// Axis-control value seen last. Each config change is compared against it, so emulation is
        /// set up or removed only on a real transition into or out of VPFAmplifier.
        /// </summary>
        AxisControlEnum lastAxisControl;


        /// <summary>
        /// Replacing the model moves the UpdateMonitorEvent subscription from the old instance to
        /// the new one, so only the current model triggers parameter writes. Assigning the same
        /// instance does nothing.
        /// </summary>
        public CurrentMonitorPageModel Model
        {
            get
            {
                return _model;
            }

            set
            {
                if (_model != value)
                {
                    if (_model != null)
                    {
                        UnRegisterModelEvents();
                    }

                    _model = value;

                    if (_model != null)
                    {
                        RegisterModelEvents();
                    }
                }
            }
        }

        public RelayCommand ResetToDefaultCommand { get; private set; }

        private CurrentMonitorPageModel _model;

        /// <summary>
        /// The field is assigned directly rather than through Model, so no UpdateMonitorEvent
        /// handler is attached until a later RegisterModelEvents call, for example at the end of
        /// GetDriveData.
        /// </summary>
        public CurrentMonitorPageVM()
        {
            TunerPageID = TunerPageModelID.CurrentMonitor;

            _model = new CurrentMonitorPageModel();
            PropertyNames = new List<string> { "CurrentMin", "CurrentMax", "Offset" };

            ResetToDefaultCommand = new RelayCommand(ResetToDefault);

            // ConfigModel can still be null at this point, and UpdatePageEnabled then leaves the
            // page disabled.
            UpdatePageEnabled();
        }

        public override void GetDriveData(UpdateSource source)
        {
            UnRegisterModelEvents();

            Model.CurrentMin = ToolModel.GetBestParamValueAsInteger("EA[14]");
            Model.CurrentMax = ToolModel.GetBestParamValueAsInteger("EA[15]");
            Model.MC = ToolModel.GetBestParamValueAsFloat("MC");
            // Only a TT[6] value of exactly 1 turns CFM on; any other value turns it off.
            Model.CFM = ToolModel.GetBestParamValueAsInteger("TT[6]") == 1;
            // The CFM setter keeps the offset, so it is recomputed here from the limits read.
            Model.CalculateOffsetValue();

            RegisterModelEvents();
        }

        protected override void OnConnectedChanged()
        {
            base.OnConnectedChanged();
            
            UpdatePageEnabled();

            // Records the axis control at connection time, so the next change notification
            // compares against this value and not an older one.
            lastAxisControl = ConfigModel.AxisControlConfig;
        }

        /// <summary>
        /// Moves the VisibleChanged subscription from the replaced tool model to the new one, so a
        /// discarded tool model no longer touches this page.
        /// </summary>
        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);

            if (oldValue != null)
            {
                oldValue.VisibleChanged -= ToolModel_VisibleChanged_PageEnabled;
            }

            if (ToolModel != null)
            {
                ToolModel.VisibleChanged += ToolModel_VisibleChanged_PageEnabled;
            }
        }

        /// <summary>
        /// Enabled is recomputed only when the tool becomes visible and enabled; hiding the tool
        /// leaves Enabled as it was.
        /// </summary>
        void ToolModel_VisibleChanged_PageEnabled(object sender, EventArgs e)
        {
            if (ToolModel.Visible && ToolModel.IsEnabled)
            {
                UpdatePageEnabled();
            }
        }

        public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.RegisterConfigModelEvents(configModel);

            configModel.CFMChangedEvent += ConfigModel_CFMChanged;
            configModel.AxisControlConfigChangedEvent += ConfigModel_AxisControlConfigChangedEvent;
            configModel.InitEndedEvent += configModel_InitEndedEvent;
        }

        public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.UnregisterConfigModelEvents(configModel);

            configModel.CFMChangedEvent -= ConfigModel_CFMChanged;
            configModel.AxisControlConfigChangedEvent -= ConfigModel_AxisControlConfigChangedEvent;
            configModel.InitEndedEvent -= configModel_InitEndedEvent;
        }

        private void RegisterModelEvents()
        {
            _model.UpdateMonitorEvent += Model_UpdateMonitor;
        }

        private void UnRegisterModelEvents()
        {
            _model.UpdateMonitorEvent -= Model_UpdateMonitor;
        }

        /// <summary>
        /// During configuration init only the flag is copied and the limits stay untouched; outside
        /// init the limits are also recomputed from the model's offset.
        /// </summary>
        void ConfigModel_CFMChanged(object sender, EventArgs e)
        {
            Model.CFM = ConfigModel.CFM;

            if (!ConfigModel.InitInProgress)
            {
                Model.CalculateCurrentByOffset();
            }
        }

        void configModel_InitEndedEvent(object sender, EventArgs e)
        {
            UpdatePageEnabled();
        }

        /// <summary>
        /// Changes between two non-VPF modes only update the stored value and Enabled. A move into
        /// VPFAmplifier queues the emulation parameters, and a move out of it removes them.
        /// </summary>
        void ConfigModel_AxisControlConfigChangedEvent(object sender, EventArgs e)
        {
            if (lastAxisControl == ConfigModel.AxisControlConfig)
            {
                return;
            }

            if (ConfigModel.AxisControlConfig == AxisControlEnum.VPFAmplifier)
            {
                UpdateVPFEmulationParameters();
            }
            else if (lastAxisControl == AxisControlEnum.VPFAmplifier)
            {
                RemoveVPFEmulation();
            }

            lastAxisControl = ConfigModel.AxisControlConfig;
            UpdatePageEnabled();
        }

        private void UpdatePageEnabled()
        {
            Enabled = ConfigModel == null ? false : ConfigModel.AxisControlConfig == AxisControlEnum.VPFAmplifier;
        }

        private void UpdateVPFEmulationParameters()
        {
            //Should be after first update of Current Min and Current Max
            SafelyUpdateParamByFullName("EA[9]", 5);//EmulationMode 
            SafelyUpdateParamByFullName("EA[10]", 0x18);//IncrementalEmulationNumberOfBits

            // The limits are seeded from MC only when both are still zero, so a nonzero range read
            // from the drive is kept.
            if (Model.CurrentMin == 0 && Model.CurrentMax == 0)
            {
                UpdateEmulationMonitorRange();
            }

            SafelyUpdateParamByFullName("EA[16]", 0);//InitialEmulationPosition
            SafelyUpdateParamByFullName("EA[17]", 100000);//PrintingFrequency
        }

        /// <summary>
        /// Builds a symmetric range from MC, using a coefficient of 500 when CFM is on and 1000
        /// otherwise. Example: MC 2.5 with CFM off gives 2500, so EA[14] = -2500 and EA[15] = 2500;
        /// with CFM on it gives 1250. Math.Round rounds halves to even. The handler is detached so
        /// the model writes are not sent and applied a second time.
        /// </summary>
        private void UpdateEmulationMonitorRange()
        {
            var newCurrent = ToolModel.GetBestParamValueAsFloat("MC");
            var coefficient = ConfigModel.CFM ? 500 : 1000;
            var val = (int)Math.Round(newCurrent * coefficient);

            UnRegisterModelEvents();
            SafelyUpdateParamByFullName("EA[14]", val * (-1));//MonitorRangeMin 
            Model.CurrentMin = val * (-1);
            SafelyUpdateParamByFullName("EA[15]", val);//MonitorRangeMax 
            Model.CurrentMax = val;
            RegisterModelEvents();
        }

        /// <summary>
        /// Each emulation parameter is dropped from the pending changes only if it is there. EA[1]
        /// is the exception: if it is pending it is removed, otherwise a write of 0 is queued.
        /// </summary>
        private void RemoveVPFEmulation()
        {
            
            if (ToolModel.ChangedParams.Contains("EA[9]"))//EmulationMode 
            {
                ToolModel.ChangedParams.RemoveByFullName("EA[9]");
            }

            if (ToolModel.ChangedParams.Contains("EA[10]"))//IncrementalEmulationNumberOfBits
            {
                ToolModel.ChangedParams.RemoveByFullName("EA[10]");
            }

            if (ToolModel.ChangedParams.Contains("EA[14]"))//MonitorRangeMin 
            {
                ToolModel.ChangedParams.RemoveByFullName("EA[14]");
            }

            if (ToolModel.ChangedParams.Contains("EA[15]"))//MonitorRangeMax 
            {
                ToolModel.ChangedParams.RemoveByFullName("EA[15]");
            }

            if (ToolModel.ChangedParams.Contains("EA[16]"))//InitialEmulationPosition
            {
                ToolModel.ChangedParams.RemoveByFullName("EA[16]");
            }

            if (ToolModel.ChangedParams.Contains("EA[17]"))//PrintingFrequency
            {
                ToolModel.ChangedParams.RemoveByFullName("EA[17]");
            }

            if (ToolModel.ChangedParams.Contains("EA[1]"))//EmulationEncoderStatus
            {
                ToolModel.ChangedParams.RemoveByFullName("EA[1]");
            }
            else
            {
                SafelyUpdateParamByFullName("EA[1]", 0);//EmulationEncoderStatus 
            }
        }

        /// <summary>
        /// Unlike UpdateVPFEmulationParameters, this ignores the zero-limit check: it always
        /// recomputes the range from MC and applies immediately.
        /// </summary>
        private void ResetToDefault()
        {
            UpdateEmulationMonitorRange();
            ToolModel.Apply();
        }

        /// <summary>
        /// Both limits are written whichever one changed, then applied, so every model edit reaches
        /// the drive at once.
        /// </summary>
        private void Model_UpdateMonitor(object sender, EventArgs e)
        {
            SafelyUpdateParamByFullName("EA[14]", Model.CurrentMin);
            SafelyUpdateParamByFullName("EA[15]", Model.CurrentMax);

            ToolModel.Apply();
        }

        /// <summary>
        /// Handles changes that arrive while another page is shown, because the offset can be
        /// changed there. Null new values are skipped. While this page is shown, ParamUpdated
        /// handles updates instead.
        /// </summary>
        public override void ChangedParamUpdated(object sender, ParameterChangedEventArgs args)
        {
            base.ChangedParamUpdated(sender, args);

            if (!IsCurrentPage && args.NewValue != null)//offset may change from the other page
            {
                UpdateCurrentLimits(args);
            }
        }

        /// <summary>
        /// ParamChangingByTool is set during ApplyChangedParams, so writes made by the apply itself
        /// do not feed back into the model.
        /// </summary>
        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            if (!IsCurrentPage
                || !ToolModel.Visible
                || ToolModel.ParamChangingByTool)
            {
                return;
            }

            UpdateCurrentLimits(args);
        }

        private void UpdateCurrentLimits(ParameterChangedEventArgs args)
        {
            UnRegisterModelEvents();

            // Only EA[14] and EA[15] are handled. Any other name leaves the model unchanged,
            // though the handler is still detached and reattached.
            switch (args.FullName)
            {
                case "EA[14]":
                    Model.CurrentMin = ToolModel.GetBestParamValueAsInteger("EA[14]");
                    break;

                case "EA[15]":
                    Model.CurrentMax = ToolModel.GetBestParamValueAsInteger("EA[15]");
                    break;
            }

            RegisterModelEvents();
        }

        /// <summary>
        /// Earlier failures are cleared first. ParamChangingByTool covers the whole sequence and is
        /// reset in finally, even if the base apply throws. If either EA[1] write fails,
        /// HasFailedParam is set and the result becomes false, but the remaining steps still run.
        /// </summary>
        public override bool ApplyChangedParams()
        {
            bool retVal = true;

            ClearFailedParams();

            ToolModel.ParamChangingByTool = true;
            bool applied = false;

            try
            {
                // When disconnected, both EA[1] writes are skipped and only the base apply decides
                // the result.
                if (IsConnected && !ToolModel.SendParamCheckErr("EA[1]", 0, true))//'EmulationEncoderStatus' should be = 0 for further parameters apply.
                {
                    HasFailedParam = true;
                    retVal = false;
                }
                applied = base.ApplyChangedParams();

                if (IsConnected && !ToolModel.SendParamCheckErr("EA[1]", 6, true))//'EmulationEncoderStatus' should be = 6 (Operational) after apply.
                {
                    HasFailedParam = true;
                    retVal = false;
                }
            }
            finally
            {
                ToolModel.ParamChangingByTool = false;
            }

            // The result is true only when the base apply succeeded and neither EA[1] write
            // failed.
            return applied ? retVal : false;
        }
    }
}
