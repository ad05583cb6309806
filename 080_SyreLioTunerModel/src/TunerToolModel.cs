/*
 * Tool model for the tuner. It holds a parameter model, a generic model and an
 * application-configuration model, creates all three in the constructor, and reacts to drive
 * parameter changes, target changes and visibility changes. Changes to the application
 * configuration, to the resolution or to the selected drive's DS402 unit settings all lead to
 * MaxMotorCommandVelChange. That method derives VH[2] from ZF[3], the resolution and the
 * mechanical setup, and writes it only when it differs from the last value written. Selecting a
 * target reloads plants, clears that cached value and moves the DS402 subscription to the new
 * drive. Help keys are chosen per tuner page.
 */
using System.Collections.Generic;
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Interfaces;
using SyreLio.Core.Model;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Settings.Model.ToolSettings;
using System.ComponentModel;
using System;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Windows;

namespace SyreLio.Tuner.Model
{
    public class TunerToolModel : ParametersToolModelWithPages, IAlternateContext, IControllerFilters
    {

        #region Privates

        /// <summary>
        /// Key under which the tuning settings live in the application's ToolSettings dictionary;
        /// the SettingsModel getter reads or creates the entry with it.
        /// </summary>
        private const string TUNER_SETTINGS_ID = "ExpertTuningToolModel";
        private static readonly ILog log = LogManager.GetLogger(typeof(TunerToolModel));
        /// <summary>
        /// Upper clamp for the VH[2] value computed in MaxMotorCommandVelChange.
        /// </summary>
        private const int vh2max = 2000000000;
        /// <summary>
        /// Drive whose DS402UnitsModel this model is subscribed to, kept so the handler can be
        /// detached when another target is selected.
        /// </summary>
        private SingleAxisTargetModel _lastTarget;

        #endregion

        /// <summary>
        /// Assigning through the property setters attaches the generic model's plant-change handler
        /// and the configuration-model handlers, so the sub-models are live from construction.
        /// </summary>
        public TunerToolModel()
        {
            ParamsModel = new TunerParamsModel();
            GenericModel = new TunerGenericModel();
            AppConfigModel = new ApplicationConfigModel();
        }

        #region Publics
        private TunerParamsModel _tunerParamsModel;
        public TunerParamsModel ParamsModel
        {
            get
            {
                return _tunerParamsModel;
            }
            set
            {
                _tunerParamsModel = value;
            }
        }

        private ApplicationConfigModel _applicationConfigModel;
        public ApplicationConfigModel AppConfigModel
        {
            get
            {
                return _applicationConfigModel;
            }
            // Moves the event subscriptions from the old configuration model to the new one, so
            // only the current model can trigger a VH[2] recompute; assigning the same instance
            // again does nothing.
            private set
            {
                if (_applicationConfigModel != value)
                {
                    if (_applicationConfigModel != null)
                    {
                        UnregisterAppConfigModelEvents();
                    }

                    _applicationConfigModel = value;

                    if (_applicationConfigModel != null)
                    {
                        RegisterAppConfigModelEvents();
                    }
                }
            }
        }

        private TunerGenericModel _genericModel;
        public TunerGenericModel GenericModel
        {
            get { return _genericModel; }
            // Expects a non-null model, since the plant-change handler is attached to the new
            // value directly.
            private set 
            { 
                _genericModel = value; 
                _genericModel.VelocityControllerAndPlantChangedEvent += GenericModel_VelocityControllerAndPlantChanged;
            }
        }

        private TuningWizardToolSettingsModel _settingsModel;
        public override ToolSettingsModel SettingsModel
        {
            // Resolved lazily from the current application settings. It reuses the entry stored
            // under TUNER_SETTINGS_ID, or creates one with folders reset from the user file
            // settings and stores it there so later reads find the same instance.
            get
            {
                if (_settingsModel == null)
                {
                    var model = EASApplicationContext.Instance.CurrentSettingsModel;

                    if (model.ToolSettings.ContainsKey(TUNER_SETTINGS_ID))
                    {
                        // If the stored entry is not a TuningWizardToolSettingsModel, the cast
                        // yields null and the lookup runs again on the next get.
                        _settingsModel = model.ToolSettings[TUNER_SETTINGS_ID] as TuningWizardToolSettingsModel;
                    }
                    else
                    {
                        _settingsModel = new TuningWizardToolSettingsModel(model.UserFilesSettings);
                        _settingsModel.ResetFolders(model.UserFilesSettings);
                        model.ToolSettings[TUNER_SETTINGS_ID] = _settingsModel;
                    }
                }

                return _settingsModel;
            }
            set
            {
                // A value of another ToolSettingsModel type becomes null here, so the next get
                // looks the settings up again.
                _settingsModel = value as TuningWizardToolSettingsModel;
                OnPropertyChanged("SettingsModel");
            }
        }

        private RecordingSetup _recordingSetup;
        public RecordingSetup PrevRecordingSetup
        {
            get { return _recordingSetup; }
            set { _recordingSetup = value; }
        }

        /// <summary>
        /// Only changes not made by the tool itself (ParamChangingByTool false) are handled. A TS
        /// change sends WS[28] to the selected single-axis drive, and also WS[31] when the drive is
        /// disconnected or its firmware main version is at least PhaseAdvancedFirmwareVersion.
        /// </summary>
        protected override void DriveParamUpdated(object sender, Target.Model.ParameterChangedEventArgs args)
        {
            base.DriveParamUpdated(sender, args);

            if (!this.ParamChangingByTool)
            {
                // The name is upper-cased first, so the TS case matches regardless of the case it
                // arrives in.
                switch (args.FullName.ToUpper())
                {
                    case "TS":
                        var drv = this.SelectedTarget as SingleAxisTargetModel;
                        if (null != drv)
                        {
                            string errMsg, result;
                            // The result and error text are not examined; both commands pass 500
                            // as their last argument.
                            drv.SendCommandCheckErr("WS[28]", out result, out errMsg, 500);
                            //Run selectively
                            if (!drv.Connected || drv.FirmwareMainVersion >= Core.Base.Strings.NotationConventions.PhaseAdvancedFirmwareVersion)
                                drv.SendCommandCheckErr("WS[31]", out result, out errMsg, 500);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private IList<string> _cardinalPageNames;
        /// <summary>
        /// Names of the pages refreshed by UpdateCardinalPageModels; that method iterates this list
        /// directly, so it must be set before the tool runs it while enabled.
        /// </summary>
        public IList<string> CardinalPageNames
        {
            get { return _cardinalPageNames; }
            set { _cardinalPageNames = value; }
        }

        /// <summary>
        /// Null when there is no current page or the current page is not a TunerPageModel.
        /// </summary>
        public TunerPageModel CurrentTunerPage
        {
            get
            {
                var page = CurrentPage as TunerPageModel;
                return page;
            }
        }

        public override string IdlePagesParamName
        {
            get { return "ZI[19]"; }
        }

        private Dictionary<string, bool> _categoriesExpandState;
        public Dictionary<string, bool> CategoriesExpandState
        {
            // Built on first read with every listed filter category marked expanded; all callers
            // share and may change this one dictionary.
            get
            {
                if (_categoriesExpandState == null)
                {
                    _categoriesExpandState = new Dictionary<string, bool>();
                    _categoriesExpandState["FirstVelFilter"] = true;
                    _categoriesExpandState["SecondVelFilter"] = true;
                    _categoriesExpandState["ThirdVelFilter"] = true;
                    _categoriesExpandState["FourthVelFilter"] = true;
                    _categoriesExpandState["FirstFeedbackFilter"] = true;
                    _categoriesExpandState["SecondFeedbackFilter"] = true;
                    _categoriesExpandState["FirstPosFilter"] = true;
                    _categoriesExpandState["SecondPosFilter"] = true;
                    _categoriesExpandState["FirstScheduledFilter"] = true;
                    _categoriesExpandState["SecondScheduledFilter"] = true;
                    _categoriesExpandState["PosGainScheduledFilter"] = true;
                    _categoriesExpandState["FirstGantryFilter"] = true;
                    _categoriesExpandState["SecondGantryFilter"] = true;
                    _categoriesExpandState["FirstStepperFilter"] = true;
                    _categoriesExpandState["SecondStepperFilter"] = true;
                }

                return _categoriesExpandState;
            }
        }

        #region Overrides

        /// <summary>
        /// Revert and connection refresh the non-current cardinal pages. Selecting a target clears
        /// the cached VH[2], reloads plants for the new drive, notifies the generic model and moves
        /// the DS402 units subscription. The base update runs after this model's own state has been
        /// brought in line with the source.
        /// </summary>
        protected override void UpdateData(UpdateSource source)
        {
            switch (source)
            {
                case UpdateSource.RevertCalled:
                case UpdateSource.TargetConnection:
                    UpdateCardinalPageModels();
                    break;
                case UpdateSource.SelectedTargetChanged:
                    // Forces the next MaxMotorCommandVelChange to write VH[2] even if the value
                    // equals the one written for the previous drive.
                    _lastVh2calc = -1;
                    ParamsModel.LoadPlantsForTarget(this.SelectedDrive);
                    this.GenericModel.OnPlantsChanged();

                    // Detach from the previous drive first, so its unit changes no longer
                    // recompute VH[2] for the new selection.
                    if (_lastTarget != null)
                        _lastTarget.DS402UnitsModel.PropertyChanged -= DS402UnitsModel_PropertyChanged;
                    _lastTarget = this.SelectedDrive;
                    // SelectedDrive is dereferenced here, so this case expects a drive to be
                    // selected.
                    this.SelectedDrive.DS402UnitsModel.PropertyChanged += DS402UnitsModel_PropertyChanged;
                    break;

                default:
                    break;
            }

            base.UpdateData(source);
        }

        /// <summary>
        /// The cached VH[2] is always cleared. On reset or load the generic model is reset, and
        /// only a reset also clears the velocity and current plant identifications.
        /// </summary>
        public override void ResetParams(bool byReset, bool byLoad)
        {
            base.ResetParams(byReset, byLoad);
            _lastVh2calc = -1;
            if(byReset || byLoad)
            {

                if (byReset)
                {
                    ParamsModel.VelocityPlantIdents.Clear();
                    ParamsModel.CurrentPlantIdents.Clear();
                }

                // Raised around the reset so DriveParamUpdated ignores the parameter changes it
                // causes; it is lowered again only when Reset returns normally.
                ParamChangingByTool = true;
                GenericModel.Reset();
                ParamChangingByTool = false;
            }
        }

        /// <summary>
        /// Does nothing while the tool is disabled. Each named page other than the current one gets
        /// UpdatePage(VisibilityChanged), and names missing from PageDictionary are logged as
        /// errors and skipped.
        /// </summary>
        public void UpdateCardinalPageModels()
        {
            if (!IsEnabled)
                return;

            foreach (string name in CardinalPageNames)
            {
                // Activate RefreshParams on non-current page (current page would be refreshed in base.UpdateData)
                if (CurrentPage == null || name != CurrentPage.Name)
                {
                    if (PageDictionary.ContainsKey(name))
                    {
                        // Pages named in CardinalPageNames are expected to be TunerPageModel
                        // instances.
                        var page = PageDictionary[name] as TunerPageModel;
                        page.UpdatePage(UpdateSource.VisibilityChanged);
                    }
                    else
                    {
                        log.Error(string.Format("Page {0} not found in dictionary", name));
                    }
                }
            }
        }
        #endregion Overrides

        /// <summary>
        /// Appends the current page's file name without its folder and puts the full path in the
        /// tooltip. For example a\b\c.xml gives " | c.xml", and a path with no backslash is
        /// appended whole because LastIndexOf returns -1 and the substring starts at 0.
        /// </summary>
        public override string GetExtraInfo()
        {
            string info = base.GetExtraInfo();

            if (CurrentTunerPage != null)
            {
                string path = CurrentTunerPage.GetFileName();
                if (!string.IsNullOrEmpty(path))
                {
                    info += " | " + path.Substring(path.LastIndexOf('\\') + 1);
                    this.ExtraInfoTooltip = path;
                }
            }

            return info;
        }

        /// <summary>
        /// Each page is unregistered from its config model before anything else, so every pass
        /// starts from no subscription, and pages register again only while the tool is visible.
        /// Becoming visible while enabled also refreshes the non-current cardinal pages before the
        /// base handler runs.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            foreach (TunerPageModel page in PageDictionary.Values)
            {
                page.UnregisterConfigModelEvents(page.ConfigModel);
                if (this.Visible)
                {
                    page.RegisterConfigModelEvents(page.ConfigModel);
                }
            }

            if (this.Visible && this.IsEnabled)
                UpdateCardinalPageModels();
            
            base.OnVisibleChanged(e);
        }
        #endregion Publics

        #region Overrides
        /// <summary>
        /// Delegates to the static TunerParamsModel.GetSampleTime, passing the selected target as a
        /// single-axis drive; that argument is null for other target types.
        /// </summary>
        public int GetSampleTime(Loop loop)
        {
            return TunerParamsModel.GetSampleTime(loop,this.SelectedTarget as SingleAxisTargetModel);
        }

        #endregion Overrides

        #region handlers
        /// <summary>
        /// Only the DS402 on/off flag and the velocity factor trigger a recompute, since both enter
        /// the VH[2] calculation.
        /// </summary>
        private void DS402UnitsModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "UseDS402Units":
                case "VelocityUnitsFactor":
                    MaxMotorCommandVelChange();
                    break;
            }
        }
        #endregion handlers

        #region Resolution
        /// <summary>
        /// All four configuration events share one handler, so any of them recomputes VH[2]; the
        /// unregister list must stay in step with this one.
        /// </summary>
        private void RegisterAppConfigModelEvents()
        {
            AppConfigModel.ElectroMechanicalConfigChangedEvent += AppConfigModel_ConfigChangedEvent;
            AppConfigModel.FeedbackConfigChangedEvent += AppConfigModel_ConfigChangedEvent;
            AppConfigModel.SingleFeedbackConfigChangedEvent += AppConfigModel_ConfigChangedEvent;
            AppConfigModel.TransmissinParamChangedEvent += AppConfigModel_ConfigChangedEvent;
        }

        private void UnregisterAppConfigModelEvents()
        {
            AppConfigModel.ElectroMechanicalConfigChangedEvent -= AppConfigModel_ConfigChangedEvent;
            AppConfigModel.FeedbackConfigChangedEvent -= AppConfigModel_ConfigChangedEvent;
            AppConfigModel.SingleFeedbackConfigChangedEvent -= AppConfigModel_ConfigChangedEvent;
            AppConfigModel.TransmissinParamChangedEvent -= AppConfigModel_ConfigChangedEvent;
        }

        private void AppConfigModel_ConfigChangedEvent(object sender, System.EventArgs e)
        {
            MaxMotorCommandVelChange( );
        }

        /// <summary>
        /// Stored on ParamsModel as VH2Resolution; MaxMotorCommandVelChange multiplies by it and
        /// does nothing while it is not positive.
        /// </summary>
        private float Resolution
        {
            get
            {
                return ParamsModel.VH2Resolution;
            }
            set
            {
                ParamsModel.VH2Resolution = value;
            }
        }

        /// <summary>
        /// The resolution is accepted only when it matches the operation mode: position or stepper
        /// mode needs isPosition, and velocity mode needs isVelocity. For example, velocity mode
        /// with isVelocity false and isPosition true leaves the resolution and VH[2] unchanged.
        /// </summary>
        public void MaxMotorCommandResChange(float res, bool isVelocity, bool isPosition)
        {
            if ((AppConfigModel.OperationModeConfig == OperationModeEnum.Position
                || AppConfigModel.OperationModeConfig == OperationModeEnum.Stepper) && isPosition
                || AppConfigModel.OperationModeConfig == OperationModeEnum.Velocity && isVelocity)
            {
                Resolution = res;
                MaxMotorCommandVelChange();
            }
        }

        /// <summary>
        /// Last VH[2] value written. It is -1 until the first write and after a reset or target
        /// change, so the next computed value is sent.
        /// </summary>
        private float _lastVh2calc=-1;
        /// <summary>
        /// Returns without writing when ZF[3] cannot be read, or when ZF[3] or the resolution is
        /// not positive. Otherwise it scales resolution × ZF[3] per second to the load side,
        /// divides by the DS402 velocity factor when enabled, clamps to vh2max and writes VH[2]
        /// only when the value changed.
        /// </summary>
        public void MaxMotorCommandVelChange()
        {
            object prm;
            if (!GetBestParamValue("ZF[3]",out prm)) return; //Zf[3]=mm.sec @CPR
            var f = (float)prm;
            // Single-feedback setups with linear feedback on the load or on the motor skip the
            // load-side conversion below.
            var gearBox=true;

            if (AppConfigModel.FeedbackConfig == FeedbackEnum.Single
                && (AppConfigModel.SingleFeedbackConfig == SingleFeedbackEnum.LinearFeedbackOnLoad
                    || AppConfigModel.SingleFeedbackConfig == SingleFeedbackEnum.LinearFeedbackOnMotor))
                gearBox = false;

            double vh2calc = vh2max;
            if (f > 0 && this.Resolution >0)
            {
                // Example: resolution 1000 and ZF[3] 3000 give 1000 × 3000 / 60 = 50000. This
                // value is kept as is for a rotary load without gear.
                vh2calc = Math.Round(this.Resolution * f / 60);  //*Resolution / @CPR.SEC
                
                //Convert to load side
                if (gearBox)
                {
                    // A zero gear term is treated as 1, so the ratio never divides by zero;
                    // numerator 3 with denominator 0 gives a ratio of 3.
                    float numerator = AppConfigModel.GearRatioNumerator != 0 ? AppConfigModel.GearRatioNumerator : 1;
                    float denominator = AppConfigModel.GearRatioDenominator != 0 ? AppConfigModel.GearRatioDenominator : 1;

                    switch (AppConfigModel.ElectroMechanicalConfig)
                    {
                        case ElectroMechanicalEnum.RotaryMotorRotaryLoad:
                            break;
                        case ElectroMechanicalEnum.RotaryMotorRotaryLoadWithGear:
                            // With the example above and a gear of 3/1, this gives 150000.
                            vh2calc = Math.Round(this.Resolution * f / 60 * (numerator / denominator));  //*Resolution / @CPR.SEC * Gear
                            break;
                        case ElectroMechanicalEnum.RotaryMotorLinearLoadScrew:
                            // Also scaled by ScrewPitch, so a pitch of 0 yields 0, which is still
                            // written if it differs from the cached value.
                            vh2calc = Math.Round(AppConfigModel.ScrewPitch * (this.Resolution * f / 60) * (numerator / denominator));
                            break;
                        case ElectroMechanicalEnum.RotaryMotorLinearLoadBeltOrRackPinion:
                            // Scaled by the belt circumference 2π × BeltRadius as well as the gear
                            // ratio.
                            vh2calc = Math.Round(2 * Math.PI * AppConfigModel.BeltRadius * (this.Resolution * f / 60) * (numerator / denominator)); //* 2 * PI * AppConfigModel.BeltRadius
                            break;
                        case ElectroMechanicalEnum.LinearMotorLinearLoad:
                            // Linear motors use ZF[3] × resolution with no division by 60, unlike
                            // the rotary cases.
                            vh2calc = Math.Round(f * this.Resolution); //@CPR.SEC * Resolution
                            break;
                        case ElectroMechanicalEnum.LinearMotorLinearLoadWithGear:
                            // Same as the plain linear case, additionally multiplied by
                            // WedgeRatio.
                            vh2calc = Math.Round(AppConfigModel.WedgeRatio * f * this.Resolution); //@CPR.SEC * Resolution
                            break;
                    }
                }

                if (SelectedDrive.DS402UnitsModel.UseDS402Units)
                {
                    // Converts to DS402 velocity units; for example 50000 with a factor of 10
                    // gives 5000.
                    vh2calc = vh2calc / SelectedDrive.DS402UnitsModel.VelocityUnitsFactor;
                }

                // Clamped before the int cast, so anything above 2,000,000,000 is written as that
                // limit.
                int ivh2 = (int)Math.Min(vh2calc, vh2max);
                if (_lastVh2calc != ivh2)
                {
                    _lastVh2calc = ivh2;
                    SafelyUpdateParam("VH", 2, ivh2);
                }
            }
        }
        #endregion Resolution
        /// <summary>
        /// Each time the generic model reports a controller and plant change, its velocity data is
        /// given ParamsModel's VelocityPlantIdents.
        /// </summary>
        private void GenericModel_VelocityControllerAndPlantChanged(object sender, System.EventArgs e)
        {
            GenericModel.VelocityGeneralData.VelocityPlantIdents = ParamsModel.VelocityPlantIdents;
        }

        #region IAlternateContext Members

        /// <summary>
        /// Each read fetches the object registered as ExpertTunningToolViewModel from ClassFactory.
        /// If it implements ITunerToolModelAggregator, its ToolModel is set to this instance;
        /// otherwise an error is logged and null is returned.
        /// </summary>
        public object Context
        {
            get
            {
                var t = ClassFactory.Instance.GetObject("ExpertTunningToolViewModel") as ITunerToolModelAggregator;
                if (t != null)
                {
                    var vm = t as TreeWithPagesVMBase;
                    vm.ToolModel = this;
                }
                else
                {
                    log.Error("Can not create [ExpertTunningToolViewModel]");
                }
                return t;
            }
        }
        #endregion IAlternateContext Members

        public override string HelpKey
        {
            get { return GetHelpKey(CurrentTunerPage); }
        }

        /// <summary>
        /// A null page or an unmapped page ID yields the tool ID. The application settings page
        /// picks a gantry master or gantry slave key when axis control is Gantry, and the Summary
        /// page maps to the procedure key.
        /// </summary>
        public string GetHelpKey(TunerPageModel pageModel)
        {
            if (pageModel == null)
                return ID;

            switch (pageModel.TunerPageID)
            {
                case TunerPageModelID.ApplicationSettings:
                    var appCon = AppConfigModel;

                    if (appCon != null && appCon.AxisControlConfig == AxisControlEnum.Gantry)
                    {
                        if (appCon.AxisIdentity == AxisIdentityEnum.Master)
                            return "ExpertTuningToolModel_ApplicationSettings_GantryMaster";
                        return "ExpertTuningToolModel_ApplicationSettings_GantrySlave";
                    }
                    return "ExpertTuningToolModel_ApplicationSettings";
                case TunerPageModelID.MotorSettings:
                    return "ExpertTuningToolModel_MotorSettings";
                case TunerPageModelID.FeedbackSettings:
                    return "ExpertTuningToolModel_FeedbackSettings";
                case TunerPageModelID.CurrentLimits:
                    return "ExpertTuningToolModel_CurrentLimits";
                case TunerPageModelID.VelocityAndPositionLimits:
                    return "ExpertTuningToolModel_VelocityAndPositionLimits";
                case TunerPageModelID.Protections:
                    return "ExpertTuningToolModel_Protections";
                case TunerPageModelID.Brakes:
                    return "ExpertTuningToolModel_Brakes";
                case TunerPageModelID.SettlingWindow:
                    return "ExpertTuningToolModel_SettlingWindow";
                case TunerPageModelID.InputsAndOutputs:
                    return "ExpertTuningToolModel_InputsAndOutputs";
                case TunerPageModelID.CurrentIdentification:
                    return "ExpertTuningToolModel_CurrentIdentification";
                case TunerPageModelID.CurrentDesign:
                    return "ExpertTuningToolModel_CurrentDesign";
                case TunerPageModelID.CurrentVerification:
                    return "ExpertTuningToolModel_CurrentVerification";
                case TunerPageModelID.GantryIdentification:
                    return "ExpertTuningToolModel_GantryIdentification";
                case TunerPageModelID.GantryDesign:
                    return "ExpertTuningToolModel_GantryDesign";
                case TunerPageModelID.VelocityPositionIdentification:
                    return "ExpertTuningToolModel_VelocityPositionIdentification";
                case TunerPageModelID.VelocityPositionDesign:
                    return "ExpertTuningToolModel_VelocityPositionDesign";
                case TunerPageModelID.Scheduling:
                    return "ExpertTuningToolModel_Scheduling";
                case TunerPageModelID.VelocityPositionVerification:
                    return "ExpertTuningToolModel_VelocityPositionVerification";
                case TunerPageModelID.Commutation:
                    return "ExpertTuningToolModel_Commutation";
                case TunerPageModelID.SensorCalibration:
                    return "ExpertTuningToolModel_SensorCalibration";
                case TunerPageModelID.AutoTuning:
                    return "ExpertTuningToolModel_AutoTuning";
                case TunerPageModelID.ExternalReference:
                    return "ExpertTuningToolModel_ExternalReference";
                case TunerPageModelID.Emulation:
                    return "ExpertTuningToolModel_Emulation";
                case TunerPageModelID.CurrentBodeVerification:
                    return "ExpertTuningToolModel_CurrentBodeVerification";
                case TunerPageModelID.VelocityPositionBodeVerification:
                    return "ExpertTuningToolModel_VelocityPositionBodeVerification";
                case TunerPageModelID.DispalyUserUnits:
                    return "ExpertTuningToolModel_DisplayUserUnits";
                case TunerPageModelID.DriveUserUnits:
                    return "ExpertTuningToolModel_DriveUserUnits";
                case TunerPageModelID.CurrentMonitor:
                    return "ExpertTuningToolModel_CurrentMonitor";
                case TunerPageModelID.StepperClosedLoop:
                    return "ExpertTuningToolModel_StepperClosedLoop";
                case TunerPageModelID.Summary:
                    return "ExpertTuningToolModel_ExpertTuningProcedure";
                default:
                    return ID;
            }
        }
    }
}
