/*
 * Mirrors the drive's external-reference settings into a GenralSettingPageModel and turns edits
 * made on the model back into pending parameter changes. GetDriveData loads the KV, EM, MM, RM and
 * YM values with the model's events detached, then reattaches them. ParamUpdated does the same for
 * single parameter reports from the drive. Model property changes either queue parameter writes or
 * enable and disable the MasterSensorSetting and EcamTableConfiguration pages. ApplyChangedParams
 * writes this page's changes with RM held at 0, refreshes the KV entries they affect, sends EI,
 * then restores RM and applies again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using SyreLio.ApplicationTools.Model;
using SyreLio.ApplicationTools.Model.ExternalReference;
using SyreLio.Core.UI.WPF;
using SyreLio.Core.Base.Strings;
using System.Linq.Expressions;
using SyreLio.Core.WPF;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Feedback;
using System.Windows;
using SyreLio.ErrorProcessing;

namespace SyreLio.ApplicationTools.ViewModel.ExternalReference
{
    public class GenralSettingPageVM : ApplicationToolsBaseVM
    {
        /// <summary>
        /// Only the Model setter moves the event subscriptions; the constructor assigns this field
        /// without registering, so handlers are first attached by GetDriveData or by setting Model.
        /// </summary>
        private GenralSettingPageModel _model;
        private bool _ECAMNotSupported;

        public GenralSettingPageVM()
            : base()
        {
            _model = new GenralSettingPageModel();
            ApplicationToolsPageID = ApplicationToolsPageID.ExternalRefGeneralSettings;
            // Names of model properties handed to the base view model.
            PropertyNames = new List<string>() {
                "Numerator", "Denominator", "VelocityFreq", "VelocityDamp", "AccelerationFreq", "AccelerationDamp"
            };
        }

        #region Methods

        public GenralSettingPageModel Model
        {
            get { return _model; }
            // The old model is detached first, so its later changes no longer reach this view
            // model's handlers.
            set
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

        } // Model

        public bool ECAMNotSupported
        {
            get { return _ECAMNotSupported; }
            set
            {
                // Notifies only on a real change, so repeated GetDriveData calls with the same
                // result raise nothing.
                if (_ECAMNotSupported != value)
                {
                    _ECAMNotSupported = value;
                    RaisePropertyChanged(() => ECAMNotSupported);
                }
            }
        }

        public override void GetDriveData(UpdateSource source)
        {
            // True only for a selected, connected drive whose main firmware version is below the
            // ECAM follower version; with no drive or a disconnected one, loading continues.
            ECAMNotSupported = ToolModel.SelectedDrive != null && ToolModel.SelectedDrive.Connected &&
                ToolModel.SelectedDrive.FirmwareMainVersion < NotationConventions.ECAM_FollowerFirmwareVersion;
            if (ECAMNotSupported)
            {
                return;
            }

            // Handlers are detached so that any events the model raises while values are loaded
            // are not handled as edits and queued back to the drive.
            UnRegisterModelEvents();

            _model.AccelerationDamp = ToolModel.GetBestParamValueAsFloat("KV[67]");
            _model.AccelerationFir = (FirEnum)ToolModel.GetBestParamValueAsInteger("EM[13]");
            _model.AccelerationFreq = ToolModel.GetBestParamValueAsFloat("KV[66]");
            _model.AccelerationLowPass = (EnableDisableEnum)ToolModel.GetBestParamValueAsInteger("KV[70]");
            _model.AutoEnableAtPowerOn = (EnableDisableEnum)ToolModel.GetBestParamValueAsInteger("RM");
            _model.Denominator = ToolModel.GetBestParamValueAsInteger("EM[10]");
            _model.MasterReferenceSource = (MasterReferenceSourceEnum)ToolModel.GetBestParamValueAsInteger("MM[3]");
            _model.Numerator = ToolModel.GetBestParamValueAsInteger("EM[9]");
            _model.VelocityFir = (FirEnum)ToolModel.GetBestParamValueAsInteger("EM[12]");
            _model.WorkingMode = (WorkingModeEnum)ToolModel.GetBestParamValueAsInteger("EM[1]");
            _model.VelocityFreq = ToolModel.GetBestParamValueAsFloat("KV[61]");
            _model.VelocityDamp = ToolModel.GetBestParamValueAsFloat("KV[62]");
            _model.VelocityLowPass = (EnableDisableEnum)ToolModel.GetBestParamValueAsInteger("KV[65]");
            _model.LowModulo = ToolModel.GetBestParamValueAsInteger("YM[1]");
            _model.HighModulo = ToolModel.GetBestParamValueAsInteger("YM[2]");

            // The page states are set here directly because _model_PropertyChanged is detached
            // while the values above were assigned.
            var page = ToolModel.PageDictionary["MasterSensorSetting"] as ParametersPageModel;
            if (page != null)
                page.Enabled = Model.MasterReferenceSource !=
                    MasterReferenceSourceEnum.MainProfiler;

            page = ToolModel.PageDictionary["EcamTableConfiguration"] as ParametersPageModel;
            if (page != null)
                page.Enabled = Model.WorkingMode !=
                    WorkingModeEnum.Follower;

            RegisterModelEvents();
            // Runs after re-registering, because it sets Model.SelectedSensor from CA[79] and
            // CA[41]..CA[44].
            SetSelectedSensor();
        } // GetDriveData

        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);

            // Keeps the model's tool model in step with this view model's.
            Model.ToolModel = ToolModel;
        } // OnToolModelChange

        private void RegisterModelEvents()
        {
            Model.PropertyChanged += _model_PropertyChanged;
            Model.ParameterChanged += Model_ParameterChanged;
        } // RegisterModelEvents

        private void UnRegisterModelEvents()
        {
            Model.PropertyChanged -= _model_PropertyChanged;
            Model.ParameterChanged -= Model_ParameterChanged;
        } // UnRegisterModelEvents

        /// <summary>
        /// The model reports a parameter by full name, such as "KV[61]", and it is queued
        /// unchanged.
        /// </summary>
        private void Model_ParameterChanged(string ChangedParamName, object value)
        {
            SafelyUpdateParamByFullName(ChangedParamName, value);
        } // Model_ParameterChanged

        /// <summary>
        /// Reacts to edits on the model; this handler is attached only outside loading.
        /// </summary>
        private void _model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "MasterReferenceSource":
                    var page = ToolModel.PageDictionary["MasterSensorSetting"] as ParametersPageModel;
                    if (page != null)
                    {
                        page.Enabled = Model.MasterReferenceSource !=
                        MasterReferenceSourceEnum.MainProfiler;
                        // Switching to MainProfiler disables the master sensor page and releases
                        // its socket through ResetCA79; nothing happens if the page is not a
                        // ParametersPageModel.
                        if (Model.MasterReferenceSource == MasterReferenceSourceEnum.MainProfiler)
                            ResetCA79();
                    }
                    break;
                case "WorkingMode":
                    var pg = ToolModel.PageDictionary["EcamTableConfiguration"] as ParametersPageModel;
                    if (pg != null)
                        pg.Enabled = Model.WorkingMode !=
                            WorkingModeEnum.Follower;
                    break;
                case "AutoEnableAtPowerOn":
                    // Enabling queues FF[1] = 0; disabling writes nothing and only drops a pending
                    // FF[1] change.
                    if (_model.AutoEnableAtPowerOn == EnableDisableEnum.Enable)
                        SafelyUpdateParamByFullName("FF[1]", 0);
                    else
                        ToolModel.ChangedParams.RemoveByFullName("FF[1]");
                    break;
                case "AccelerationLowPass":
                    // Fills zero filter values with defaults when the low pass is enabled:
                    // frequency 0 and damping 0.5 become 500 and 0.5. These assignments happen
                    // with handlers attached.
                    if (_model.AccelerationLowPass == EnableDisableEnum.Enable)
                    {
                        if (_model.AccelerationFreq == 0f)
                            _model.AccelerationFreq = 500f;
                        if (_model.AccelerationDamp == 0f)
                            _model.AccelerationDamp = 0.7f;
                    }
                    break;
                default:
                    break;
            }
        } // _model_PropertyChanged

        protected override void ParamUpdated(Target.Model.ParameterChangedEventArgs args)
        {
            // Skips reports while the page is hidden, and skips the drive's echo of writes made by
            // ApplyChangedParams, which sets ParamChangingByTool.
            if (!IsCurrentPage || !ToolModel.Visible || ToolModel.ParamChangingByTool)
                return;

            // Detached so the values copied in below are not queued back as changes.
            UnRegisterModelEvents();

            switch (args.Name)
            {
                case "KV":
                    switch (args.Index)
                    {
                        case 61:
                            // An unboxing cast: it works only if NewValue holds a float. The enum
                            // cases below instead go through Convert.ToInt32.
                            _model.VelocityFreq = (float)args.NewValue;
                            break;
                        case 62:
                            _model.VelocityDamp = (float)args.NewValue;
                            break;
                        case 65:
                            _model.VelocityLowPass = (EnableDisableEnum)Convert.ToInt32(args.NewValue);
                            break;
                        case 66:
                            _model.AccelerationFreq = (float)args.NewValue;
                            break;
                        case 67:
                            _model.AccelerationDamp = (float)args.NewValue;
                            break;
                        case 70:
                            _model.AccelerationLowPass = (EnableDisableEnum)Convert.ToInt32(args.NewValue);
                            break;
                    }
                    break;
                case "EM":
                    switch (args.Index)
                    {
                        case 1:
                            _model.WorkingMode = (WorkingModeEnum)Convert.ToInt32(args.NewValue);
                            break;
                        case 9:
                            _model.Numerator = (int)args.NewValue;
                            break;
                        case 10:
                            _model.Denominator = (int)args.NewValue;
                            break;
                        // An EM[11] report does not use its own value; the master source is read
                        // again from MM[3].
                        case 11:
                            _model.MasterReferenceSource =
                                (MasterReferenceSourceEnum)ToolModel.GetBestParamValueAsInteger("MM[3]");
                            break;
                        case 12:
                            _model.VelocityFir = (FirEnum)Convert.ToInt32(args.NewValue);
                            break;
                        case 13:
                            _model.AccelerationFir = (FirEnum)Convert.ToInt32(args.NewValue);
                            break;
                    }
                    break;
                case "RM":
                    _model.AutoEnableAtPowerOn = (EnableDisableEnum)Convert.ToInt32(args.NewValue);
                    break;
                case "CA":
                    // CA[41]..CA[44] hold the sensor for sockets 1 to 4, and CA[79] holds the
                    // selected socket, so any of them changes the selected sensor.
                    if (args.Index == 41 || args.Index == 42 ||
                        args.Index == 43 || args.Index == 44 || args.Index == 79)
                        SetSelectedSensor();
                    break;
                case "YM":
                    switch (args.Index)
                    {
                        case 1:
                            _model.LowModulo = (int)args.NewValue;
                            break;
                        case 2:
                            _model.HighModulo = (int)args.NewValue;
                            break;
                    }
                    break;
            }

            RegisterModelEvents();
        } // ParamUpdated

        /// <summary>
        /// When the page is not current, the base handles the change, and a change to MM[3] is
        /// copied into the model.
        /// </summary>
        public override void ChangedParamUpdated(object sender, Target.Model.ParameterChangedEventArgs args)
        {
            if (IsCurrentPage)
                return;

            base.ChangedParamUpdated(sender, args);

            if (args.FullName == "MM[3]")
                Model.MasterReferenceSource =
                    (MasterReferenceSourceEnum)ToolModel.GetBestParamValueAsInteger("MM[3]");
        }

        public override bool ApplyChangedParams()
        {
            var result = true;

            // The bracketed sequence runs only if at least one pending change belongs to this
            // page. Otherwise the plain base apply is used.
            if (ToolModel.ChangedParams.ContainsAtLeastOne(ParamsNames))
            {
                // Reset in finally, so an exception cannot leave ParamUpdated ignoring drive
                // reports.
                ToolModel.ParamChangingByTool = true;
                try
                {
                    // Gathers KV indices that FiltersHelper derives from this page's changes. It
                    // skips values of 0 or less, duplicates, and indices whose own KV change is
                    // already pending.
                    var listIndexToUpdateKV = new List<int>();

                    foreach (var item in ToolModel.ChangedParams.Params.Keys)
                    {
                        if (ParamsNames.Contains(Target.Model.ParametersContainer.GetterCommand(item.Key, item.Value)))
                        {
                            var indexToUpdateKV = FiltersHelper.GetKvIndexToUpdateByChangedParam(item.Key, item.Value, ToolModel);
                            if (indexToUpdateKV > 0 && !listIndexToUpdateKV.Contains(indexToUpdateKV) &&
                                !ToolModel.ChangedParams.Params.Keys.Contains(new KeyValuePair<string, int>("KV", indexToUpdateKV)))
                            {
                                listIndexToUpdateKV.Add(indexToUpdateKV);
                            }
                        }
                    }

                    // RM is read and then sent as 0 before the writes. Its earlier value is kept
                    // so it can be restored afterwards.
                    int currentAutoEnable = ToolModel.GetBestParamValueAsInteger("RM");
                    ToolModel.SendParamCheckErr("RM", 0, false);

                    ParamsNames.Sort();
                    result = base.ApplyChangedParams();

                    //there are changes in the KV which ECAM automatically apply,
                    // so those changes need to be updated.
                    listIndexToUpdateKV.Sort();
                    // Rereads each derived KV in ascending order after the writes so the tool
                    // shows the values the drive now holds.
                    foreach (var item in listIndexToUpdateKV)
                    {
                        ForceUpdateParam("KV[" + item + "]");
                    }

                    string response;
                    DeviceErrorMessage errorEventArgs;
                    // EI is sent only after a successful apply, with 500 as the last argument. A
                    // failure shows the drive's error and makes the result false.
                    if (result && !ToolModel.SelectedDrive.SendCommandCheckErr("EI", out response, out errorEventArgs, 500))
                    {
                        result = false;
                        ErrorDispatchingService.Instance.ShowErrorMessage(errorEventArgs);
                    }

                    // RM is restored only if it was positive, by queuing it. The second base apply
                    // writes it, but it is skipped when result is already false.
                    if (currentAutoEnable > 0)
                    {
                        SafelyUpdateParamByFullName("RM", currentAutoEnable);
                    }
                    result = result && base.ApplyChangedParams();
                }
                finally
                {
                    ToolModel.ParamChangingByTool = false;
                }
            }
            else
            {
                result = base.ApplyChangedParams();
            }

            return result;
        }

        /// <summary>
        /// Starts from Undefined and returns early on any failure. The CA[79] socket must be 1 to
        /// 4, and CA[4n] for that socket must parse as a SensorID; for example, CA[79] = 3 reads
        /// CA[43].
        /// </summary>
        private void SetSelectedSensor()
        {
            Model.SelectedSensor = SensorID.Undefined;
            object value;
            if (!GetBestParamValue("CA[79]", out value)) return;
            int socket;
            if (!int.TryParse(value.ToString(), out socket) ||
                socket < 1 || socket > 4) return;
            if (!GetBestParamValue("CA[4" + socket + "]", out value)) return;
            SensorID sensorID;
            if (!Enum.TryParse(value.ToString(), out sensorID)) return;
            Model.SelectedSensor = sensorID;
        } //SetSelectedSensor

        /// <summary>
        /// Clears CA[79] when its socket is 1 to 4. The socket's sensor entry CA[4n] is cleared
        /// only if none of CA[45]..CA[47] uses the same socket. With UM 2 or 5, CA[69] or CA[68]
        /// must not use it either. For example, CA[79] = 2 and CA[46] = 2 keep CA[42] and set
        /// CA[79] to 0.
        /// </summary>
        private void ResetCA79()
        {
            object value;
            if (!GetBestParamValue("CA[79]", out value)) return;
            int socket;
            if (!int.TryParse(value.ToString(), out socket) ||
                socket < 1 || socket > 4) return;
            bool setCa79 = true;
            for (int i = 5; i < 8; i++)
            {
                var otherSocket = ToolModel.GetBestParamValueAsInteger("CA[4" + i + "]");
                if (otherSocket == socket)
                {
                    setCa79 = false;
                    break;
                }
            }

            var resetCa79 = true;
            var umset = ToolModel.GetBestParamValueAsInteger("UM");
            switch (umset)
            {
                case 2:
                    var cfg69 = ToolModel.GetBestParamValueAsInteger("CA[69]");
                    if (cfg69 == socket)
                    {
                        resetCa79 = false;
                    }
                    break;
                case 5:
                    var cfg68 = ToolModel.GetBestParamValueAsInteger("CA[68]");
                    if (cfg68 == socket)
                    {
                        resetCa79 = false;
                    }
                    break;
            }

            if (setCa79)
            {
                if (resetCa79)
                    SafelyUpdateParamByFullName("CA[4" + socket + "]", 0);
            }
            SafelyUpdateParamByFullName("CA[79]", 0);
            SetSelectedSensor();
        }

        #endregion
    } // GenralSetting
} // namespace
