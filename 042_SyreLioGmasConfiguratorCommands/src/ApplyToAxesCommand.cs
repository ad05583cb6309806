/*
 * Copies the parameter values shown on the current axis page of the GMAS configurator to other
 * axes that the user picks in a dialog. Execute first gathers the page's values through
 * GetpageAxesValue, which prefers pending edits over values read from the target. It then shows
 * SelectTargetsDialog and calls SetAxesValue for each target marked as in the group. SetAxesValue
 * writes each value through the GMAS target's parameter container, and on success clears
 * pending-change and failed markers and resets field backgrounds. Failures from all axes collect
 * in shared fields that Execute resets at the start and reports in one error message after the
 * loop.
 */
using SyreLio.GmasConfigurator.Commands.Properties;
using SyreLio.GmasConfigurator.Model;
using SyreLio.ErrorProcessing;
using System.Windows.Forms;
using SyreLio.Communication.GMAS;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Controls.Workspace.WPF;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.GmasConfigurator.ViewModel;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Command;
using SyreLio.Workspace.Model.WorkspaceTree;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Common.Logging;
using DraleLix.Common.EASComponents.Personality;
using TragetViewModel = SyreLio.GmasConfigurator.Model.TragetViewModel;


namespace SyreLio.GmasConfigurator.Commands
{       
    /// <summary>
    /// This class implements ICommand interface.
    /// Applies the parameter values of the current axis page to the selected axes.
    /// </summary>
    public class ApplyToAxesCommand : ICommand
    {
        /// <summary>
        /// Background colour passed to SetBackground to reset a page field once its value has been
        /// applied.
        /// </summary>
        private const string ColorBackground = "White";

        private static readonly ILog Log = LogManager.GetLogger(typeof(ApplyToAxesCommand));
        /// <summary>
        /// Set by SetAxesValue when any parameter on any axis fails; reset at the start of each
        /// Execute, so it covers one run only.
        /// </summary>
        private bool _isError;
        /// <summary>
        /// Per-parameter failure lines, appended to the details of the single error message;
        /// recreated on each Execute.
        /// </summary>
        private List<string> _axesErrorList;

        /// <summary>
        /// Assigned from the current page on every SetAxesValue call and used there to reset field
        /// backgrounds.
        /// </summary>
        private GmasConfiguratorPageModel _pageModel;
        private GmasConfiguratorToolModel _toolModel;
        /// <summary>
        /// Set in Execute before GetpageAxesValue runs, because that method reads it rather than
        /// taking the page as an argument.
        /// </summary>
        private GmasConfiguratorPageVM _page;
        /// <summary>
        /// Enabled only for a network drive node whose parent GMAS node exists and is not connected.
        /// </summary>
        public bool CanExecute(object parameter)
        {            
            // Anything other than a workspace tree node disables the command.
            var node = parameter as WorkspaceTreeNodeModel;
            if (node == null)
            {
                return false;
            }
            if (node.NodeType != Core.UI.Tree.TreeNodeType.EtherCATNetworkDrive)
            {
                return false;
            }
            var gmasNode = WorkspaceCommandUtils.GetParentGmasNode(node);
            if (gmasNode == null)
            {
                return false;
            }
            // The command is enabled only while the parent GMAS node is disconnected.
            return !gmasNode.Connected;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            Log.Debug("ApplyToAxesCommand Execute");
            _isError = false;
            _axesErrorList = new List<string>();
            // Unlike CanExecute, Execute expects the tool model as its parameter; any other object
            // ends the command silently.
            _toolModel = parameter as GmasConfiguratorToolModel;
            if (_toolModel == null)
            {
                return;
            }
            var nodeModel = new WorkspaceTreeNodeModel();
            nodeModel.Target = _toolModel.GmasTarget;

            // Direct cast: a null page passes through and is rejected by GetpageAxesValue, but a
            // page of another type throws InvalidCastException.
            _page = (GmasConfiguratorPageVM)_toolModel.CurrentPage;

            var setValue = new Dictionary<string, object>();
            // No dialog is shown when the page is unusable; skipped individual parameters do not
            // stop the command.
            if (!GetpageAxesValue(_toolModel, setValue))
            {
                return;
            }

            var selectTargetsDialog = new SelectTargetsDialog();

            // The dialog view model is built from the GMAS target name and the currently selected
            // target name.
            GroupAxesViewModel groupAxes = new GroupAxesViewModel(_toolModel.GmasTarget.Name, _toolModel.SelectedTarget.Name) { Title = Resource.Apply_to_Axes };
            selectTargetsDialog.DataContext = groupAxes;

            // Only an explicit true result applies values; false or null ends the command without
            // changes.
            bool? result = selectTargetsDialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                System.Windows.Input.Cursor oldCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                foreach (TragetViewModel traget in groupAxes.Targets)
                {
                    if (traget.IsInGroup)
                    {
                        // Direct cast throws if a grouped target is of another type; the null
                        // check only filters null targets.
                        GMASNetworkTargetModel gmasNetTarget = (GMASNetworkTargetModel)traget.Target;
                        if (gmasNetTarget != null)
                        {
                            SetAxesValue(gmasNetTarget, _toolModel, setValue);
                        }                        
                    }
                }
                Mouse.OverrideCursor = oldCursor;
                if (_isError)
                {
                    var errorMsg = new DeviceErrorMessage
                    {
                        IsError = true,
                        ErrorMessage = Resource.Apply_Operation_Failed,
                        Details = Resource.ApplyToAxes_operation_failed,
                        Resolution = Resource.Please_fix_the_parameter_values_and_try_again,
                        DeviceFamilyType = DeviceFamilyType.GMAS
                    };
                    // Each entry already starts with its axis prefix and is appended with no
                    // separator.
                    foreach(string error in _axesErrorList)
                    {
                        errorMsg.Details += error;
                    }
                    ErrorDispatchingService.Instance.ShowErrorMessage(errorMsg);
                }
                else
                {
                    MessagePanel.ShowMessagePanel(Resource.Gmas_Configurator, Resource.Apply_compled_successfully, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Writes every collected value to one axis and records successes on the page and failures
        /// in the shared error fields.
        /// </summary>
        private void SetAxesValue(GMASNetworkTargetModel target, GmasConfiguratorToolModel toolModel, Dictionary<string, object> setValue)
        {     
            String axisName = target.Name;

            Log.Debug("Set param to Axes- " + axisName);
            var errors = new GMAS_ERROR[17];
            var page = (GmasConfiguratorPageVM)toolModel.CurrentPage;
            _pageModel = page.Model;

            // If the communication is not TCP, the axis is skipped with only a log entry and
            // _isError stays false, so no error is reported for it.
            var gmasCommunication = toolModel.GmasTarget.Communication as GMASCommunicationTCP; ;
            if (gmasCommunication == null)
            {
                Log.Error("gmasCommunication == null");
                return;
            }

            foreach (KeyValuePair<string, object> pair in setValue)
            {
                ParametersGroupType parameterType;
                MaestroParameter param;
                // Lookup order is the personality dictionary first, then the target's extra
                // parameters; keys missing from both, or null entries, are logged and skipped
                // without marking an error.
                if (!toolModel.MaestroPersonality.ParametersDictionary.ContainsKey(pair.Key))
                {
                    if (!toolModel.GmasTarget.ParameterContainer.ExtraParameters.ContainsKey(pair.Key))
                    {
                        Log.Error("No in GmasPersonality parameters and ExtraParameters -" + pair.Key);
                        continue;
                    }
                    param = toolModel.GmasTarget.ParameterContainer.ExtraParameters[pair.Key];
                    if (param == null)
                    {     
                        Log.Error("No in GmasPersonality parameters and ExtraParameters -" + pair.Key);
                        continue;
                    }
                    parameterType = ParametersGroupType.ExtraParameters;
                }
                else
                {
                    param = toolModel.MaestroPersonality.ParametersDictionary[pair.Key] as MaestroParameter;
                    if (param == null)
                    {
                        Log.Error("No in GmasPersonality parameters-" + pair.Key);
                        continue;
                    }
                    parameterType = ParametersGroupType.GmasPersonality;
                }

                // errorID stays 0 unless an MMCException is caught; any other exception propagates
                // out of Execute.
                var error = new GMAS_ERROR();
                // Receives UpdateParameter's result, where true is treated as success; after an
                // exception it stays true, but the errorID branch is checked first.
                bool invalidValue = true;

                try
                {
                    if (parameterType ==  ParametersGroupType.ExtraParameters)
                    {
                        invalidValue = toolModel.GmasTarget.ParameterContainer.UpdateParameter( param, axisName, pair.Value, toolModel.GmasTarget);
                    }
                    else
                    {
                        invalidValue = toolModel.GmasTarget.ParameterContainer.UpdateParameter( param, axisName, pair.Value, toolModel.GmasTarget);
                    }
                }
                catch (DraleLix.GMAS.MMCLibDotNET.MMCException e)
                {
                    error.errorID = (int)e.MMCError;
                }

                if (error.errorID != 0) //If get error, do not update.
                {
                    // The Axis_ resource is formatted with the axis name and parameter description
                    // to prefix each error line.
                    string axisPrefix = string.Format(Resource.Axis_, axisName,param.Description);

                    _isError = true;
                    if (param.ArraySize > 1)
                    {
                        for (int i = 0; i < errors.Length; ++i)
                        {
                            if (errors[i] != null)
                            {                                
                                if(errors[i].errorID == 0)
                                {
                                    _pageModel.SetBackground(i + ":" + pair.Key, ColorBackground);
                                }
                                else
                                {
                                    if (DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(error.errorID, toolModel.GmasTarget.Version, out DeviceErrorMessage deviceErrorMessage))
                                    {
                                        _axesErrorList.Add(axisPrefix + deviceErrorMessage.Details.Substring(1));
                                    }                                    
                                }
                            }
                        }
                    }
                    else
                    {
                        // The error id is translated using the GMAS target version; if translation
                        // fails, nothing is added, but _isError is already set, so only the
                        // generic details appear.
                        if (DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(error.errorID, toolModel.GmasTarget.Version, out DeviceErrorMessage deviceErrorMessage))
                        {
                            // The first character of the translated details is dropped before the
                            // text is appended after the prefix.
                            _axesErrorList.Add(axisPrefix + deviceErrorMessage.Details.Substring(1));
                        }                           
                    }
                }
                else if (!invalidValue)
                {
                    // A false result from UpdateParameter without an exception still counts as a
                    // failure, reported with the generic text "Error".
                    _isError = true;
                    string axisPrefix = string.Format(Resource.Axis_, axisName, param.Description);
                    _axesErrorList.Add(axisPrefix + "Error");
                }
                else
                {
                    // On success, the pending change for this axis and parameter is removed from
                    // both the tool's changed list and the target container.
                    toolModel.ChangedParams.RemoveByFullName(axisName, param.ParameterName, false);

                    toolModel.GmasTarget.ParameterContainer.RemoveByFullName(axisName, param.ParameterName, false);

                    if (toolModel.ParamsModel.FailedParamsNames.ContainsKey(param.ParameterName))
                    {
                        toolModel.ParamsModel.FailedParamsNames.Remove(param.ParameterName);
                    }
                    // The change notification is raised whether or not a failed entry existed.
                    toolModel.ParamsModel.OnFailedParamsChanged();

                    // Array elements use keys of the form "index:name"; for example, ArraySize 3
                    // resets "0:KEY", "1:KEY" and "2:KEY".
                    if (param.ArraySize > 1)
                    {
                        for (int i = 0; i < param.ArraySize; ++i)
                        {
                            _pageModel.SetBackground(i + ":" + pair.Key, ColorBackground);
                        }
                    }
                    else
                    {
                        _pageModel.SetBackground(pair.Key, ColorBackground);
                    }
                }
            }
        }
        /// <summary>
        /// Returns false when there is no page, the page is not an axis page, it is the velocity
        /// page, or it has no parameter names; otherwise it returns true, even if every parameter
        /// was skipped.
        /// </summary>
        private bool GetpageAxesValue(GmasConfiguratorToolModel toolModel, Dictionary<string, object> setValue)
        {
            if (_page == null)
            {
                return false;
            }
            if (_page.TypePage() != TypePageEnum.PageAxes)
            {
                return false;
            }
            if(_page.ID == GmasConfiguratorPageModelID.Velocity)
            {
                return false;
            }

            if (_page.ParamNames == null)
                return false;

            List<string> paramNames = _page.ParamNames;
            for (int i = 0; i < paramNames.Count; ++i)
            {
                // PROFILE_TIME and OVERALL_MOTION_TIME are never copied to other axes.
                if (paramNames[i].Equals("PROFILE_TIME"))
                    continue;
                if (paramNames[i].Equals("OVERALL_MOTION_TIME"))
                    continue;

                object outValue = null;
                // A pending edit for the selected target takes precedence over the stored value;
                // Dictionary.Add throws ArgumentException if a name appears twice in ParamNames.
                if (toolModel.ChangedParams.GetValueByFullName(toolModel.SelectedTarget.Name, paramNames[i], ref outValue))
                {
                    setValue.Add(paramNames[i], outValue);
                    continue;
                }

                MaestroParameter param;
                if (!toolModel.MaestroPersonality.ParametersDictionary.ContainsKey(paramNames[i]))
                {
                    if (!toolModel.GmasTarget.ParameterContainer.ExtraParameters.ContainsKey(paramNames[i]))
                    {
                        Log.Error("No in GmasPersonality parameters and - ExtraParameters" + paramNames[i]);
                        continue;
                    }
                    param = toolModel.GmasTarget.ParameterContainer.ExtraParameters[paramNames[i]];
                    if (param == null)
                    {     
                        Log.Error("No in GmasPersonality parameters and - ExtraParameters" + paramNames[i]);
                        continue;
                    }
                }
                else
                {
                    param = toolModel.MaestroPersonality.ParametersDictionary[paramNames[i]] as MaestroParameter;
                    if (param == null)
                    {
                        Log.Error("No in GmasPersonality parameters-" + paramNames[i]);
                        continue;
                    }
                }

                // Read as a group only when the selected target is a group.
                bool isSetRingToMotor = toolModel.SelectedTarget.TargetType == Target.Model.TargetType.Group;

                // The result may be null, a string, a GMAS_ERROR or a typed value, and each case
                // is handled separately below.
                object value = toolModel.GmasTarget.GetBestParameterValue(toolModel.SelectedTarget.Name, param, isSetRingToMotor);

                if (value == null)
                {
                    Log.Error("Fatal Error-" + paramNames[i]);
                }
                else if (value is string)
                {
                    setValue.Add(paramNames[i], Convert.ToDouble(value));
                }
                else if(value is GMAS_ERROR)
                {
                    var error = (value as GMAS_ERROR);
                    // The sign of status chooses the helper: non-negative goes to SetErrorr,
                    // negative to SetLibraryErrorr; in both cases the parameter is left out of
                    // setValue and is not applied.
                    if(error.status >= 0)
                    {                        
                        WriteParametersCommand.SetErrorr(error, _toolModel.GmasTarget, paramNames[i], param, _page, _toolModel, _pageModel);
                    }
                    else
                    {
                        WriteParametersCommand.SetLibraryErrorr(error, _toolModel.GmasTarget, paramNames[i], param, _page, _toolModel, _pageModel);
                    }
                }
                else
                {
                    // Any other value is stored as returned, without conversion.
                    setValue.Add(paramNames[i], value);
                    Log.Debug("Set param - " + paramNames[i] + " value - " + value);
                }
                
            }
            return true;
        }
    }
}
