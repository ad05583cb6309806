/*
 * Writes the pending edits of one configurator page to the GMAS controller, one parameter at a
 * time. Execute checks the chain of page view model, page model, tool model, selected target and
 * GMAS target. For each page parameter name it then resolves the MaestroParameter, takes the
 * pending value from the tool model's ChangedParams and calls the container's UpdateParameter. A
 * successful write clears the pending change and any earlier failure and paints the field with
 * ColorBackground. A failed write goes to a SetErrorr overload, which records a message in
 * FailedParamsNames and paints the field with Colorbrush. The first library error of the run can
 * raise one error dialog at the end.
 */
using System;
using System.Windows.Input;
using System.Collections.Generic;

using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Controls.Model;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.GmasConfigurator.Commands.Properties;
using SyreLio.GmasConfigurator.ViewModel;
using SyreLio.GmasConfigurator.ViewModel.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;

namespace SyreLio.GmasConfigurator.Commands
{
    public class WriteParametersCommand : ICommand
    {
        #region Temp
        /// <summary>
        /// Background given to a field after its value was written successfully.
        /// </summary>
        private const string ColorBackground = "White";
        /// <summary>
        /// Background given to a field whose write failed; it is applied by the SetErrorr helpers.
        /// </summary>
        private const string Colorbrush = "#FFFDFAB7";

        #endregion Temp

        #region Fields

        private static readonly ILog Log = LogManager.GetLogger(typeof(WriteParametersCommand));

        /// <summary>
        /// Each Execute call overwrites both model fields and reads them only within that call. The
        /// static helpers receive the models as arguments instead.
        /// </summary>
        private GmasConfiguratorPageModel _pageModel;
        private GmasConfiguratorToolModel _toolModel;
        public void Execute(object parameter)
        {
            Log.Debug("WriteParametersCommand Execute");
            // Each guard below logs and returns before anything is written, so a missing link
            // leaves every pending change in place.
            GmasConfiguratorPageVM pageVM = parameter as GmasConfiguratorPageVM;
            if (pageVM == null)
            {
                Log.Error("Action Argument (GmasConfiguratorPageModel) is null");
                return;
            }

            _pageModel = pageVM.Model;

            if (_pageModel == null)
            {
                Log.Error("pageVM.Model is null");
                return;
            }

            _toolModel = _pageModel.ToolModel;
            if (_toolModel == null)
            {
                Log.Error("Action Argument (GmasConfiguratorToolModel) is null");
                return;
            }

            if (_toolModel.SelectedTarget == null)
            {
                Log.Error("Action Argument (SelectedTarget) is null");
                return;
            }

            MaestroTargetModel maestro = _toolModel.GmasTarget; 
            if (maestro == null)
            {
                Log.Error("maestro target returned is not MaestroTargetModel");
                return;
            }

            // The group name is the key under which ChangedParams holds this target's pending
            // values. It is used for every lookup, update and removal in the loop.
            string groupNameParameters = _toolModel.GetGroupParametersName(_toolModel.SelectedTarget);

            // The type test also rejects a null Communication. Any other communication type stops
            // the write, with only a debug log entry.
            if (maestro.Communication == null || !(maestro.Communication is Communication.GMAS.GMASCommunication))
            {
                Log.Debug("maestro.Communication is null");
                return;
            }

            // The container and its parameter dictionary are created on demand, so UpdateParameter
            // below always has a container to write into.
            if (maestro.ParameterContainer == null)
            {
                maestro.ParameterContainer = new SyreLio.Target.Model.GMASParametersContainer();
            }

            if (maestro.ParameterContainer.Parameters == null)
            {
                maestro.ParameterContainer.Parameters = new Dictionary<string, Target.Model.GroupTypeAndParametersContainer>();
            }

            var paramNames = _pageModel.ParamNames;

            if (_pageModel.ParamNames == null)
            {
                return;
            }
            // Holds the error ID of the first parameter in this run that failed with a library
            // error; zero means none did.
            int _errFirst = 0;
            for (int i = 0; i < paramNames.Count; i++)
            {
                // On a FastReferenceSettingPageModel with IsUpdate set, only FAST_REFERENCE is
                // written and every other name is skipped. On any other page, or when IsUpdate is
                // false, all names pass.
                if (!(pageVM.Model is FastReferenceSettingPageModel) || !(pageVM.Model as FastReferenceSettingPageModel).IsUpdate || (paramNames[i].Equals("FAST_REFERENCE")))
                {
                    if (_pageModel.ParamNames.Contains(paramNames[i]))
                    {
                        MaestroParameter param;
                        // Lookup order is the personality dictionary first, then the target
                        // container's ExtraParameters. A name found in neither is skipped without
                        // a log entry. A name whose entry is null, or whose personality entry is
                        // not a MaestroParameter, is logged and skipped.
                        if (!_toolModel.MaestroPersonality.ParametersDictionary.ContainsKey(paramNames[i]))
                        {
                            if (!_toolModel.GmasTarget.ParameterContainer.ExtraParameters.ContainsKey(paramNames[i]))
                            {
                                continue;
                            }
                            param = _toolModel.GmasTarget.ParameterContainer.ExtraParameters[paramNames[i]];
                            if (param == null)
                            {
                                Log.Error("No in ExtraParameters parameters-" + paramNames[i]);
                                continue;
                            }

                        }
                        else
                        {
                            param = _toolModel.MaestroPersonality.ParametersDictionary[paramNames[i]] as MaestroParameter;
                            if (param == null)
                            {
                                Log.Error("No in GmasPersonality parameters-" + paramNames[i]);
                                continue;
                            }
                        }

                        object value = null;
                        // Names with no pending value are skipped. The exception is
                        // FAST_REFERENCE_MODE on a fast-reference page, which falls back to the
                        // page's FastReferenceModeOptionsIndex, so that mode is written even when
                        // unchanged. Because of the filter above, this fallback is reached only
                        // when IsUpdate is false.
                        if (!_toolModel.ChangedParams.GetValueByFullName(groupNameParameters, paramNames[i], ref value))
                        {
                            if (!(pageVM.Model is FastReferenceSettingPageModel) || !paramNames[i].Equals("FAST_REFERENCE_MODE"))
                            {
                                continue;
                            }
                            value = (pageVM.Model as FastReferenceSettingPageModel).FastReferenceModeOptionsIndex;
                        }

                        Log.Debug("Write parameter-" + paramNames[i] + " Value-" + value);

                        Communication.GMAS.GMAS_ERROR ErrEr = new Communication.GMAS.GMAS_ERROR();

                        // updateRes starts as true. An MMCException leaves it true and stores the
                        // library error in ErrEr.errorID, and the checks below act on that ID.
                        bool updateRes = true;
                        try
                        {
                            updateRes = maestro.ParameterContainer.UpdateParameter(param, groupNameParameters, value, maestro);
                        }
                        catch (MMCException mx)
                        {
                            ErrEr.errorID = (int)mx.MMCError;
                        }

                        // Success needs both a NoError ID and a true update result. The pending
                        // value is removed, any earlier failure entry for this name is dropped,
                        // and listeners are notified even if no entry existed.
                        if (ErrEr.errorID == (int)LibraryErrors.NoError && updateRes == true)
                        {
                            _toolModel.ChangedParams.RemoveByFullName(groupNameParameters, paramNames[i], false);

                            if (_toolModel.ParamsModel.FailedParamsNames.ContainsKey(paramNames[i]))
                            {
                                _toolModel.ParamsModel.FailedParamsNames.Remove(paramNames[i]);
                            }
                            _toolModel.ParamsModel.OnFailedParamsChanged();

                            // An array parameter is shown as one field per element, keyed
                            // "index:name". With ArraySize 3 and name X, the keys "0:X", "1:X" and
                            // "2:X" are repainted, while a single value uses the bare name. The
                            // error helpers paint only the bare name.
                            if (param.ArraySize > 1)
                            {
                                for (int k = 0; k < param.ArraySize; k++)
                                {
                                    _pageModel.SetBackground(k.ToString(System.Globalization.CultureInfo.InvariantCulture) + ":" + paramNames[i], ColorBackground);

                                }
                            }
                            else
                            {
                                _pageModel.SetBackground(paramNames[i], ColorBackground);
                            }
                        }
                        else
                        {
                            // The two checks are independent: an error ID goes to the device-error
                            // overload, and a false update result goes to the generic overload. In
                            // both cases the pending value is not removed from ChangedParams here.
                            if (ErrEr.errorID != (int)LibraryErrors.NoError)
                            {
                                if (_errFirst == 0)
                                {
                                    _errFirst = ErrEr.errorID;
                                }
                                SetErrorr(ErrEr, maestro, paramNames[i], param, pageVM, _toolModel, _pageModel);
                            }
                            if (!updateRes)
                            {
                                SetErrorr(maestro, paramNames[i], param, pageVM, _toolModel, _pageModel);
                            }

                        }
                    }
                }
            }
            // The dialog shows only the first failure of this run, and only while the tool model's
            // GmasErrFirst is zero. Once it is set here, later runs skip the dialog as long as it
            // stays nonzero. If the ID cannot be mapped to a message, no dialog is shown, but
            // GmasErrFirst is still set.
            if (_toolModel.GmasErrFirst == 0 && _errFirst != 0)
            {
                _toolModel.GmasErrFirst = _errFirst;
                DeviceErrorMessage errorsTemp;
                bool isSucceeded = DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(_toolModel.GmasErrFirst, maestro.Version, out errorsTemp);

                if (isSucceeded)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(errorsTemp);
                }
            }
        }


        /// <summary>
        /// Records a parameter failure from a controller error ID, which is mapped through
        /// DeviceErrorProcessor for the target's version. When no mapping exists, nothing is
        /// recorded, logged or painted. The message is the page's display name, or the raw
        /// ParameterName when that is null or empty, followed by a line break and the details and
        /// resolution texts. FailedParamsNames keeps the first message for each name; a later
        /// failure of the same name only raises the change notification again.
        /// </summary>
        public static void SetErrorr(Communication.GMAS.GMAS_ERROR mErr, MaestroTargetModel maestro, string nameEnum, MaestroParameter param, GmasConfiguratorPageVM pageVM, GmasConfiguratorToolModel toolModel, GmasConfiguratorPageModel pageModel)
        {
            DeviceErrorMessage errorsTemp;
            bool isSucceeded = DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(mErr.errorID, maestro.Version, out errorsTemp);

            if (isSucceeded)
            {
                string paramVMName = pageModel.GeNameParameter(param.ParameterName);

                if (string.IsNullOrEmpty(paramVMName))
                {
                    paramVMName = param.ParameterName;
                }

                string message = paramVMName + ":\n" + Resource.Details__ + errorsTemp.Details 
                    + Resource.Resolution__ + errorsTemp.Resolution; 

                if (!toolModel.ParamsModel.FailedParamsNames.ContainsKey(nameEnum))
                {
                    toolModel.ParamsModel.FailedParamsNames.Add(nameEnum, message); 
                }
                toolModel.ParamsModel.OnFailedParamsChanged();

                Log.Error("Error - " + nameEnum + " " + message);
                pageVM.Model.SetBackground(nameEnum, Colorbrush);
            }
        }

        /// <summary>
        /// Records the failure of a write that returned false, using the fixed write-error text
        /// instead of device details. Unlike the other overload, it always records, logs and
        /// paints.
        /// </summary>
        public static void SetErrorr(MaestroTargetModel maestro, string nameEnum, MaestroParameter param, GmasConfiguratorPageVM pageVM, GmasConfiguratorToolModel toolModel, GmasConfiguratorPageModel pageModel)
        {
            string paramVMName = pageModel.GeNameParameter(param.ParameterName);

            if (string.IsNullOrEmpty(paramVMName))
            {
                paramVMName = param.ParameterName;
            }
            string message = paramVMName + ":\n" + Resource.Error_write_parameter;

            if (!toolModel.ParamsModel.FailedParamsNames.ContainsKey(nameEnum))
            {
                toolModel.ParamsModel.FailedParamsNames.Add(nameEnum, message);
            }
            toolModel.ParamsModel.OnFailedParamsChanged();

            Log.Error("Error - " + nameEnum + " " + message);
            pageVM.Model.SetBackground(nameEnum, Colorbrush);
        }

        /// <summary>
        /// Records a failure the same way as the device-error overload, but the details come from
        /// the local LibraryErrors mapping below. A code with no case there records nothing.
        /// </summary>
        public static void SetLibraryErrorr(SyreLio.Communication.GMAS.GMAS_ERROR mErr, MaestroTargetModel maestro, string nameEnum, MaestroParameter param, GmasConfiguratorPageVM pageVM, GmasConfiguratorToolModel toolModel, GmasConfiguratorPageModel pageModel)
        {
            string displayErr;
            bool isSucceeded = CreateErrorFromMaestroPersonality(mErr, out displayErr);

            if (isSucceeded)
            {
                string paramVMName = pageModel.GeNameParameter(param.ParameterName);

                if (string.IsNullOrEmpty(paramVMName))
                {
                    paramVMName = param.ParameterName;
                }
                string message = paramVMName + ":\n" + Resource.Details__+ "\n" + displayErr + "\n" + Resource.Resolution__ + "\nRRRRR\n";

                if (!toolModel.ParamsModel.FailedParamsNames.ContainsKey(nameEnum))
                {
                    toolModel.ParamsModel.FailedParamsNames.Add(nameEnum, message);
                }
                toolModel.ParamsModel.OnFailedParamsChanged();
                Log.Error("Error - " + nameEnum +" "+ message);
                pageVM.Model.SetBackground(nameEnum, Colorbrush);
            }

        }

        /// <summary>
        /// Maps a library error code to a resource text and returns true. Codes without a case
        /// return false and leave the message empty. NoError has its own case, so a NoError record
        /// still returns true together with the no-error text.
        /// </summary>
        public static bool CreateErrorFromMaestroPersonality(Communication.GMAS.GMAS_ERROR mErr, out string message)
        {
            message = string.Empty;
            // The cast does not validate the code; a value outside the enum falls through to the
            // default branch.
            LibraryErrors error = (LibraryErrors)mErr.errorID;

            switch (error)
            {
                case LibraryErrors.TFTPSocketFailure:
                    message = Resource.TFTP_socket_failure;
                    break;
                case LibraryErrors.InvalidPathToTable:
                    message = Resource.Invalid_path_to_table_file;
                    break;
                case LibraryErrors.InvalidRuntimeSwitches:
                    message = Resource.Invalid_runtime_switches;
                    break;
                case LibraryErrors.InvalidVersion:
                    message = Resource.Invalid_version;
                    break;
                case LibraryErrors.InvalidPath:
                    message = Resource.Invalid_path_to_file;
                    break;
                case LibraryErrors.InvalidIpAddress:
                    message = Resource.Invalid_server_address;
                    break;
                case LibraryErrors.InvalidFilename:
                    message = Resource.Invalid_filename;
                    break;
                case LibraryErrors.InvalidConnection:
                    message = Resource.Invalid_connection;
                    break;
                case LibraryErrors.InvalidData:
                    message = Resource.Invalid_data_format;
                    break;
                case LibraryErrors.InvalidArguments:
                    message = Resource.Invalid_arguments;
                    break;
                case LibraryErrors.InputDataError:
                    message = Resource.Input_data_error;
                    break;
                case LibraryErrors.AxisReferenceIsInvalid:
                    message = Resource.Axis_reference_is_invalid;
                    break;
                case LibraryErrors.CANResponseDataTimeout:
                    message = Resource.CAN_response_data_timeout;
                    break;
                case LibraryErrors.WrongResponseDataSize:
                    message = Resource.Wrong_response_data_size;
                    break;
                case LibraryErrors.ResponseReceivingFailed:
                    message = Resource.Response_receiving_failed;
                    break;
                case LibraryErrors.WaitForResponseFailed:
                    message = Resource.Wait_for_response_failed;
                    break;
                case LibraryErrors.ReceiveResponseDataTimeout:
                    message = Resource.Receive_response_data_timeout;
                    break;
                case LibraryErrors.SendDataFailed:
                    message = Resource.Send_data_failed;
                    break;
                case LibraryErrors.NoError:
                    message = Resource.No_Error;
                    break;
                default:
                    return false;
            }
            return true;
        }
        #endregion Private Methods

        public void Execue()
        {
        }

        /// <summary>
        /// The command is always enabled; Execute validates its argument itself and logs when the
        /// argument cannot be used.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
