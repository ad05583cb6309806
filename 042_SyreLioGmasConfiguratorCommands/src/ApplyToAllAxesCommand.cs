/*
 * Copies the parameter values of the currently selected target onto every axis the user picks in a
 * group dialog. Execute first shows the target selection dialog. GetAxesValueForAllPages then
 * builds one name-to-value map from the eligible parameter pages, preferring pending edits in
 * ChangedParams over values from GetBestParameterValue. SetAxesValue writes every entry of that
 * map to each chosen axis through the GMAS parameter container, recording failures in the shared
 * _isError and _axesErrorList fields. Execute resets those fields at the start of each run, so the
 * closing error dialog or success panel reflects only that run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Communication.GMAS;
using SyreLio.Core.UI.Tree;
using SyreLio.ErrorProcessing;
using SyreLio.GmasConfigurator.Model;
using SyreLio.GmasConfigurator.ViewModel;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Command;
using SyreLio.Workspace.Model.WorkspaceTree;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;

namespace SyreLio.GmasConfigurator.Commands
{
    /// <summary>
    /// Applies the values to all axes.
    /// </summary>
    public class ApplyToAllAxesCommand : ICommand
    {
        #region Constants and Fields

        /// <summary>
        /// Background colour passed to SetBackground for array elements whose error entry has
        /// errorID 0.
        /// </summary>
        private const string ColorBackground = "White";

        private static readonly ILog Log = LogManager.GetLogger(typeof(ApplyToAllAxesCommand));

        /// <summary>
        /// Set by SetAxesValue on any failed write; Execute reads it after all axes are processed
        /// to choose between the error dialog and the success panel.
        /// </summary>
        private bool _isError;
        /// <summary>
        /// Holds the first nonzero error ID met during a run; it is reset to 0 in Execute and only
        /// assigned while it is still 0.
        /// </summary>
        private int _gErrFirst;
        /// <summary>
        /// One text line per failed axis/parameter write, appended to the error dialog details in
        /// the order the writes happened.
        /// </summary>
        private List<string> _axesErrorList;
        /// <summary>
        /// Execute assigns this from the Motion_Time page; SetAxesValue colours array elements on
        /// it, and GetAxesValueForAllPages passes it to the error helpers.
        /// </summary>
        private GmasConfiguratorPageModel _pageModel;
        /// <summary>
        /// The tool model passed as the Execute parameter; SetAxesValue reads the personality and
        /// extra-parameter lookups from this field rather than from its toolModel argument.
        /// </summary>
        private GmasConfiguratorToolModel _toolModel;

        #endregion

        #region ICommand Members

        /// <summary>
        /// Determines whether this instance [can execute] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            // Enabled only for a network drive node whose parent GMAS node exists and is not
            // connected.
            var node = parameter as WorkspaceTreeNodeModel;
            if (node == null)
            {
                return false;
            }
            if (node.NodeType != TreeNodeType.EtherCATNetworkDrive)
            {
                return false;
            }

            // A drive node without a parent GMAS node disables the command.
            var nodeParent = WorkspaceCommandUtils.GetParentGmasNode(node);

            if (nodeParent == null)
            {
                return false;
            }

            return !nodeParent.Connected;
        }

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Executes the command against the target device,
        /// using the action type specified in the command parameter.
        /// </summary>
        /// <param name="parameter">The command paramaters.</param>
        public void Execute(object parameter)
        {
            Log.Debug("ApplyToAllAxesCommand Execute");
            // Reset the run state so flags and error lines from an earlier execution do not carry
            // into this run's result.
            _isError = false;
            _gErrFirst = 0;
            _axesErrorList = new List<string>();

            // The command parameter must be the tool model; any other object ends the command
            // without a message.
            _toolModel = parameter as GmasConfiguratorToolModel;
            if (_toolModel == null)
            {
                return;
            }

            var node = new WorkspaceTreeNodeModel()
            {
                Target = _toolModel.GmasTarget,
            };

            var dlg = new Core.Controls.Workspace.WPF.SelectTargetsDialog();
            // The dialog view model is built from the GMAS target name and the selected target,
            // which is the source of the values; its Targets and their IsInGroup flags hold the
            // user's choice after the dialog closes.
            var vm = new GroupAxesViewModel(_toolModel.GmasTarget.Name, _toolModel.SelectedTarget.Name)
            {
                Title = Properties.Resource.Apply_to_Axes
            };
            dlg.DataContext = vm;

            var result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true continues, while false or
            // null ends the command with nothing written.
            if (result != true || !result.HasValue)
            {
                return;
            }

            // The wait cursor covers the whole read and write phase, and the saved cursor is
            // restored before any message is shown.
            System.Windows.Input.Cursor oldCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            var maestroValue = new Dictionary<string, object>();
            // Values are collected once from the source target, so every selected axis receives
            // the same snapshot.
            GetAxesValueForAllPages(_toolModel, maestroValue);
            // Find the Motion_Time page model; if several pages had that ID, the last one found is
            // kept.
            foreach (var page in _toolModel.Pages)
            {
                // A direct cast, so a page that is not a GmasConfiguratorPageVM throws
                // InvalidCastException here.
                var pageVm = (GmasConfiguratorPageVM)page;
                var pageParam = pageVm.Model;
                if (pageParam.ID == GmasConfiguratorPageModelID.Motion_Time)
                {
                    _pageModel = pageParam;
                }
            }

            // Only targets left marked IsInGroup in the dialog receive the values.
            foreach (var targetVm in vm.Targets)
            {
                if (!targetVm.IsInGroup)
                {
                    continue;
                }

                // A direct cast: a group member that is not a GMASNetworkTargetModel throws
                // instead of being skipped, and the null check only covers a null Target.
                var axis = (GMASNetworkTargetModel)targetVm.Target;
                if (axis != null)
                {
                    SetAxesValue(axis, _toolModel, maestroValue);
                }
            }

            Mouse.OverrideCursor = oldCursor;

            // _isError is true if any write on any axis failed, even when others succeeded, and
            // one combined error dialog is shown instead of one per failure.
            if (_isError)
            {
                var deviceErrorMessage =
                    new DeviceErrorMessage
                    {
                        IsError = true,
                        ErrorMessage = Properties.Resource.Apply_All_Operation_Failed,
                        Details = Properties.Resource.ApplyToAll_operation_failed,
                        Resolution = Properties.Resource.Please_fix_the_parameter_values_and_try_again,
                        DeviceFamilyType = DeviceFamilyType.Gmas
                    };
                // Each collected line is appended to the resource text in Details in the order the
                // failures occurred, with no separator added here.
                foreach (var err in _axesErrorList)
                {
                    deviceErrorMessage.Details += err;
                }

                ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
            }
            else
            {
                Core.UI.DynamicDialog.MessagePanel.ShowMessagePanel(
                    Properties.Resource.Gmas_Configurator,
                    Properties.Resource.Apply_All_compled_successfully,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Writes every entry of setValue to one axis. Each key is looked up first in the
        /// personality parameter dictionary and, failing that, in the GMAS target's extra
        /// parameters. A key found in neither table, or mapped to null, is logged and skipped.
        /// After each write, a failure sets _isError and adds a line to _axesErrorList. A success
        /// clears the pending change and the failed mark for that parameter.
        /// </summary>
        private void SetAxesValue(
            GMASNetworkTargetModel target,
            GmasConfiguratorToolModel toolModel,
            Dictionary<string, object> setValue)
        {
            string nameAxes = target.Name;
            Log.Debug("Set param to Axes- " + nameAxes);
            var gErrs = new GMAS_ERROR[17];
            // Only a TCP communication object is accepted; otherwise this axis gets no writes and
            // nothing is added to the error list for it.
            var gmasCommunication = toolModel.GmasTarget.Communication as GMASCommunicationTCP;
            if (gmasCommunication == null)
            {
                Log.Error("gmasCommunication == null");
                return;
            }

            foreach (KeyValuePair<string, object> directory in setValue)
            {
                MaestroParameter parameter;
                ParametersGroupType pType;
                // Personality parameters take precedence: the extra-parameter table is consulted
                // only when the key is absent from the personality dictionary.
                if (!_toolModel.MaestroPersonality.ParametersDictionary.ContainsKey(directory.Key))
                {
                    if (
                        !_toolModel.GmasTarget.ParameterContainer.ExtraParameters.ContainsKey(
                            directory.Key))
                    {
                        Log.Error("No in GmasPersonality parameters and " +
                                  "ExtraParameters -" + directory.Key);
                        continue;
                    }
                    parameter =
                        _toolModel.GmasTarget.ParameterContainer.ExtraParameters[
                            directory.Key];
                    if (parameter == null)
                    {
                        Log.Error("No in GmasPersonality parameters and " +
                                  "ExtraParameters -" + directory.Key);
                        continue;
                    }
                    // pType records which table supplied the parameter and selects the write
                    // branch below.
                    pType = ParametersGroupType.ExtraParameters;
                }
                else
                {
                    parameter =
                        _toolModel.MaestroPersonality.ParametersDictionary[directory.Key] as
                        MaestroParameter;
                    if (parameter == null)
                    {
                        Log.Error("No in GmasPersonality parameters-" + directory.Key);
                        continue;
                    }
                    pType = ParametersGroupType.GmasPersonality;
                }


                // errorID stays 0 unless the write throws MMCException; the success branch below
                // needs errorID 0 and a write that returned true.
                var error = new GMAS_ERROR();
                bool resultWrite = true;
                try
                {
                    if (pType == ParametersGroupType.ExtraParameters)
                    {
                        resultWrite = _toolModel.GmasTarget.ParameterContainer.UpdateParameter(parameter,
                                                                                               nameAxes,
                                                                                               directory.Value,
                                                                                               _toolModel.GmasTarget);
                    }
                    else
                    {
                        resultWrite = _toolModel.GmasTarget.ParameterContainer.UpdateParameter(parameter,
                                                                                               nameAxes,
                                                                                               directory.Value,
                                                                                               _toolModel.GmasTarget);
                    }
                }
                catch (DraleLix.GMAS.MMCLibDotNET.MMCException ex)
                {
                    // An MMCException becomes a nonzero errorID instead of propagating, so one
                    // failed parameter does not stop the remaining writes or axes.
                    error.errorID = (int)ex.MMCError;
                }

                // A write counts as failed when it threw (nonzero errorID) or returned false; the
                // two cases produce different messages.
                if (error.errorID != 0 || !resultWrite)
                {
                    // The Axis_ resource is a format string filled with the axis name and the
                    // parameter description, giving the prefix of each error line.
                    string nameAxAndParam = string.Format(Properties.Resource.Axis_, nameAxes, parameter.Description);
                    _isError = true;
                    // For array parameters whose write threw, each non-null slot is handled per
                    // element. Slot 3 with errorID 0, for example, resets the background of key
                    // "3:" plus the parameter name on the Motion_Time page. A slot with a nonzero
                    // ID adds an error line instead.
                    if (parameter.ArraySize > 1 && resultWrite)
                    {
                        for (int i = 0; i < gErrs.Length; i++)
                        {
                            if (gErrs[i] == null)
                            {
                                continue;
                            }

                            if (gErrs[i].errorID == 0)
                            {
                                _pageModel.SetBackground(i.ToString(CultureInfo.InvariantCulture) + ":" + directory.Key, ColorBackground);
                                continue;
                            }

                            if (_gErrFirst == 0)
                            {
                                _gErrFirst = error.errorID;
                            }

                            DeviceErrorMessage err;
                            if (DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(error.errorID,
                                                                                                _toolModel.GmasTarget.Version,
                                                                                                out err))
                            {
                                // Substring(1) drops the first character of the translated details
                                // before appending them to the axis prefix; an error ID the
                                // processor cannot translate adds no line, though _isError is
                                // already set.
                                _axesErrorList.Add(nameAxAndParam + err.Details.Substring(1));
                            }
                        }
                    }
                    else
                    {
                        // A write that returned false has no error ID to translate, so a generic
                        // "Error" suffix is used.
                        if (!resultWrite)
                        {
                            _axesErrorList.Add(nameAxAndParam + "Error");
                        }
                        else
                        {
                            // A thrown error on a scalar parameter is kept as the first error if
                            // none is stored yet, then translated for the message.
                            if (_gErrFirst == 0)
                            {
                                _gErrFirst = error.errorID;
                            }

                            DeviceErrorMessage err;
                            if (DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(error.errorID,
                                                                                                _toolModel.GmasTarget.Version,
                                                                                                out err))
                            {
                                _axesErrorList.Add(nameAxAndParam + err.Details.Substring(1));
                            }
                        }
                    }
                }
                else
                {
                    // On success the pending edit for this axis and parameter is removed from both
                    // ChangedParams and the container, and any failed mark is cleared;
                    // OnFailedParamsChanged is raised even when nothing was removed.
                    toolModel.ChangedParams.RemoveByFullName(nameAxes,
                                                             parameter.ParameterName,
                                                             false);
                    toolModel.GmasTarget.ParameterContainer.RemoveByFullName(nameAxes,
                                                                             parameter.ParameterName,
                                                                             false);
                    if (toolModel.ParamsModel.FailedParamsNames.ContainsKey(parameter.ParameterName))
                    {
                        toolModel.ParamsModel.FailedParamsNames.Remove(parameter.ParameterName);
                    }
                    toolModel.ParamsModel.OnFailedParamsChanged();
                }
            }
        }

        /// <summary>
        /// Fills setValue with the value to copy for every parameter listed on the eligible pages
        /// of the selected target. A pending edit in ChangedParams wins; otherwise
        /// GetBestParameterValue supplies the value. Strings are converted to double, and
        /// GMAS_ERROR results are routed to the error helpers instead of the map. Because
        /// Dictionary.Add is used, a name that reaches Add twice, such as one listed on two pages,
        /// throws ArgumentException.
        /// </summary>
        private void GetAxesValueForAllPages(GmasConfiguratorToolModel toolModel,
                                             Dictionary<string, object> setValue)
        {
            foreach (var item in toolModel.PageDictionary.Values)
            {
                var pageVm = (GmasConfiguratorPageVM)item;

                // Skipped are non-parameter pages, the Faults page, pages without a parameter
                // list, and the Motion_Time page when IsCanMaestro is true; && binds tighter than
                // ||, so that last pair forms one condition.
                if (pageVm == null
                    || pageVm.TypePage() != TypePageEnum.Parameters
                    || pageVm.ID == GmasConfiguratorPageModelID.Faults
                    || pageVm.ParamNames == null
                    || toolModel.GmasTarget.IsCanMaestro() && pageVm.ID == GmasConfiguratorPageModelID.Motion_Time)
                {
                    continue;
                }

                List<string> parametrs = pageVm.ParamNames;
                for (int i = 0; i < parametrs.Count; i++)
                {
                    // These two names are never copied to other axes.
                    if (parametrs[i].Equals("PROFILE_TIME")
                        || parametrs[i].Equals("OVERALL_MOTION_TIME"))
                        continue;

                    object valueChanged = null;
                    // A pending edit on the selected target takes precedence over the value held
                    // for the target.
                    if (toolModel.ChangedParams.GetValueByFullName(
                        toolModel.SelectedTarget.Name,
                        parametrs[i],
                        ref valueChanged))
                    {
                        setValue.Add(parametrs[i], valueChanged);
                        continue;
                    }

                    MaestroParameter parameter;
                    if (toolModel.MaestroPersonality.ParametersDictionary.ContainsKey(parametrs[i]))
                    {
                        parameter =
                            toolModel.MaestroPersonality.ParametersDictionary[parametrs[i]] as
                            MaestroParameter;
                        if (parameter == null)
                        {
                            Log.Error("No in GmasPersonality parameters-" + parametrs[i]);
                            continue;
                        }
                    }
                    else if (toolModel.GmasTarget.ParameterContainer.ExtraParameters.ContainsKey(parametrs[i]))
                    {
                        parameter = toolModel.GmasTarget.ParameterContainer.ExtraParameters[parametrs[i]];
                        if (parameter == null)
                        {
                            Log.Error("No in GmasPersonality parameters and - " +
                                      "ExtraParameters" + parametrs[i]);
                            continue;
                        }
                    }
                    else
                    {
                        Log.Error("No in GmasPersonality parameters and - " +
                                  "ExtraParameters" + parametrs[i]);
                        continue;
                    }

                    // True only when the selected target is a group.
                    bool isNewTarget = toolModel.SelectedTarget.TargetType == TargetType.Group;

                    // The result is null, a string, a GMAS_ERROR or another value, and each case
                    // is handled below.
                    var val = toolModel.GmasTarget.GetBestParameterValue(
                        toolModel.SelectedTarget.Name,
                        parameter,
                        isNewTarget);

                    if (val == null)
                    {
                        Log.Error("Fatal Error-" + parametrs[i]);
                        continue;
                    }

                    if (val is string)
                    {
                        setValue.Add(parametrs[i], Convert.ToDouble(val));
                        continue;
                    }

                    // A read error is not copied: a non-negative status goes to SetErrorr and a
                    // negative one to SetLibraryErrorr, and the parameter stays out of the map.
                    if (val is GMAS_ERROR)
                    {
                        var error = val as GMAS_ERROR;
                        if (error.status >= 0)
                        {
                            WriteParametersCommand.SetErrorr(error,
                                                             _toolModel.GmasTarget,
                                                             parametrs[i],
                                                             parameter,
                                                             pageVm,
                                                             _toolModel,
                                                             _pageModel);
                        }
                        else
                        {
                            WriteParametersCommand.SetLibraryErrorr(error,
                                                                    _toolModel.GmasTarget,
                                                                    parametrs[i],
                                                                    parameter,
                                                                    pageVm,
                                                                    _toolModel,
                                                                    _pageModel);
                        }

                        continue;
                    }

                    // Any other value type is copied as it is.
                    setValue.Add(parametrs[i], val);
                    Log.Debug("Set param - " + parametrs[i] + " value - " + val);
                }
            }
        }

        #endregion
    }
}
