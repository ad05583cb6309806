/*
 * Keeps the brake tuner page in step with drive parameters: BP, VH and OL values are read into a
 * BrakesPageModel, and edits on that model are written back through SafelyUpdateParamByFullName.
 * Whenever the view model itself writes to the model (GetDriveData, ParamUpdated), it detaches the
 * model's events first and reattaches them afterwards, so loaded values are not echoed back to the
 * drive. The selected brake output is derived from which of OL[1] to OL[4] holds the Brake
 * function, and choosing another output rewrites those parameters. Enablement follows the
 * configuration events and can also set the AppSettings page.
 */
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.UserUnits;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SyreLio.Tuner.ViewModel
{
	public class BrakesPageVM : TunerBaseVM
	{
        private BrakesPageModel model;
        public BrakesPageModel Model
        {
            get { return model; }
            // Moves the ParameterChanged and PropertyChanged subscriptions from the old model to
            // the new one, so only the current model feeds edits back; assigning the same instance
            // does nothing.
            set
            {
                if (model != value)
                {
                    if (model != null)
                        UnRegisterModelEvents();

                    model = value;

                    if (model != null)
                        RegisterModelEvents();
                }
            }
        }

	    private bool _dynamicBrakeSpeedThresholdVisible;
        public bool DynamicBrakeSpeedThresholdVisible
        {
            get { return _dynamicBrakeSpeedThresholdVisible; }
            set
            {
                if (_dynamicBrakeSpeedThresholdVisible != value)
                {
                    _dynamicBrakeSpeedThresholdVisible = value;
                    this.RaisePropertyChanged("DynamicBrakeSpeedThresholdVisible");
                }
            }
        }

        /// <summary>
        /// Visibility starts true and is only turned off by GetDriveData for older single-axis
        /// firmware.
        /// </summary>
        public BrakesPageVM()
		  : base()
		{
            _dynamicBrakeSpeedThresholdVisible = true;
            TunerPageID = TunerPageModelID.Brakes;
            PropertyNames = new List<string>() { "BP1", "BP2", "DynamicBrakeSpeedThreshold" };
        }

        public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            // Both configuration events lead to ChangeEnabled; UnregisterConfigModelEvents must
            // detach the same two handlers.
            base.RegisterConfigModelEvents(configModel);

            configModel.AxisControlConfigChangedEvent += OnAxisControlConfigChanged;
            configModel.UsingBrakeChangedEvent += OnUsingBrakeChanged;
        }

        public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.UnregisterConfigModelEvents(configModel);

            configModel.AxisControlConfigChangedEvent -= OnAxisControlConfigChanged;
            configModel.UsingBrakeChangedEvent -= OnUsingBrakeChanged;
        }

        private void OnAxisControlConfigChanged(object sender, EventArgs e)
        {
            ChangeEnabled();
        }

        private void OnUsingBrakeChanged(object sender, EventArgs e)
        {
            ChangeEnabled();
        }

        public override void GetDriveData(UpdateSource source)
        {
            // Detaching first keeps the assignments below from firing Model_ParameterChanged and
            // writing the values straight back; model must already be set, since the handlers are
            // dereferenced.
            UnRegisterModelEvents();

            LoadSelectedOutput();

            model.BP1 = ToolModel.GetBestParamValueAsInteger("BP[1]");
            model.BP2 = ToolModel.GetBestParamValueAsInteger("BP[2]");

            var singleAxisTargetModel = ToolModel.SelectedTarget as SingleAxisTargetModel;
            // The threshold is hidden only for a single-axis target whose firmware version is
            // known and older than the scheduling version; in that case VH[1] is not read and the
            // model keeps its previous threshold.
            if ((singleAxisTargetModel != null) &&
                (singleAxisTargetModel.FirmwareMainVersion != null) &&
                (singleAxisTargetModel.FirmwareMainVersion < SyreLio.Core.Base.Strings.NotationConventions.PDOSchedulingMethodFirmwareVersion))
            {
                DynamicBrakeSpeedThresholdVisible = false;
            }
            else
            {
                model.DynamicBrakeSpeedThreshold = ToolModel.GetBestParamValueAsInteger("VH[1]");
                DynamicBrakeSpeedThresholdVisible = true;
            }

            RegisterModelEvents();
        }

        private void LoadSelectedOutput()
        {
            //By default no output
            Model.SelectedOutput = Output1To4.None;

            //Go over the four ols and check which output is configured to Break
            for (int outputNum = 1; outputNum <= 4; outputNum++)
            {
                var olParamName = string.Format("OL[{0}]", outputNum);
                var olValue = ToolModel.GetBestParamValueAsInteger(olParamName);
                if (olValue == (int)OutputFunctionalBehavior.Brake)
                {
                    // The output number is cast straight to the enum, and model_PropertyChanged
                    // casts it back, so enum values and output numbers are treated as the same.
                    Model.SelectedOutput = (Output1To4)outputNum;
                    break;
                }
            }
        }

        private void ChangeEnabled()
        {
            if (ToolModel != null && ConfigModel != null)
            {
                // Example: UsingBrake true with AxisControlConfig ExtTorque gives false, so the
                // page is disabled.
                var newIsEnabled = ConfigModel.UsingBrake && (ConfigModel.AxisControlConfig != AxisControlEnum.ExtTorque);
                if (newIsEnabled != Enabled)
                {
                    Enabled = newIsEnabled;

                    var appSettingsToolModel = ToolModel.GetPageModel("AppSettings") as TunerPageModel;
                    // The AppSettings page follows this page's state only when it has exactly one
                    // sub-page; other pages and the AppSettings lookup are touched only when the
                    // state actually changes.
                    if (appSettingsToolModel.Pages.Count == 1)
                    {
                        appSettingsToolModel.Enabled = newIsEnabled;
                    }
                }
            }
		}

        private void RegisterModelEvents()
        {
            this.model.ParameterChanged += Model_ParameterChanged;
            this.model.PropertyChanged += new PropertyChangedEventHandler(model_PropertyChanged);
        }

        private void UnRegisterModelEvents()
        {
            model.ParameterChanged -= Model_ParameterChanged;
            model.PropertyChanged -= model_PropertyChanged;
        }

        void model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Skipped while ParamChangingByTool is set, so selections loaded from the drive do not
            // rewrite OL parameters.
            if (e.PropertyName == "SelectedOutput" && !ToolModel.ParamChangingByTool)
            {
                //Find the output that was the brake prev and set to 0 if should.
                var selectedOutput = (int)Model.SelectedOutput;
                // Example: OL[1] is Brake and output 3 is selected, so OL[1] becomes
                // GeneralPurpose and OL[3] becomes Brake, while OL[2] and OL[4] are left as they
                // are. A selection that matches none of 1 to 4 only clears existing Brake outputs.
                for (int outputNum = 1; outputNum <= 4; outputNum++)
                {
                    var ol   = string.Format("OL[{0}]", outputNum);
                    var oldValue = ToolModel.GetBestParamValueAsInteger(ol);

                    //Remove the old output
                    if (oldValue == (int)OutputFunctionalBehavior.Brake && outputNum != selectedOutput)
                    {
                        SafelyUpdateParamByFullName(ol, (int)OutputFunctionalBehavior.GeneralPurpose);
                    }
                    //Set the new Output
                    else if (oldValue != (int)OutputFunctionalBehavior.Brake && outputNum == selectedOutput)
                    {
                        SafelyUpdateParamByFullName(ol, (int)OutputFunctionalBehavior.Brake);
                    }
                }
            }
        }

        void Model_ParameterChanged(string ChangedParamName, object value)
        {
            // The model supplies the full parameter name, such as "BP[1]", so it is passed through
            // unchanged.
            SafelyUpdateParamByFullName(ChangedParamName, value);
        }

        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
		{
			base.OnToolModelChange(oldValue);
            // The page model gets the new tool model before enablement is recomputed, and the
            // recomputation needs a configuration model to be present.
            Model.ToolModel = TunerToolModel;
            
            if (this.ConfigModel != null)
            {
                ChangeEnabled();
            }
		}

        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            // Updates are ignored when this page is not current, when the tool is hidden, or when
            // the tool itself is changing parameters.
            if (!IsCurrentPage || !ToolModel.Visible || ToolModel.ParamChangingByTool)
            {
                return;
            }

            // Events are detached so that copying drive values into the model does not send them
            // back as edits.
            UnRegisterModelEvents();

            switch (args.Name)
            {
                case "BP":
                    switch (args.Index)
                    {
                        case 1:
                            Model.BP1 = (int)args.NewValue;
                            break;
                        case 2:
                            Model.BP2 = (int)args.NewValue;
                            break;
                    }
                    break;
                case "VH":
                    if (args.Index == 1)
                    {
                        Model.DynamicBrakeSpeedThreshold = (int)args.NewValue;
                    }
                    break;
                case "OL":
                    //In case one of the o/p config changed we want to load the selected o/p for the UI.
                    if (args.Index > 0 && args.Index <= 4)
                    {
                        LoadSelectedOutput();
                    }
                    break;
            }

            RegisterModelEvents();
        }

        public override bool ApplyChangedParams()
        {
            // A pending TT[1] change is sent on its own through SendParamCheckErr before the base
            // class applies the remaining changed parameters.
            if (ToolModel.ChangedParams.Contains("TT", 1))
            {
                object brakeEngage;
                if (GetBestParamValue("TT[1]", out brakeEngage))
                {
                    ToolModel.SendParamCheckErr("TT[1]", brakeEngage, false);
                }
            }
            
            return base.ApplyChangedParams();
        }

	}
}
