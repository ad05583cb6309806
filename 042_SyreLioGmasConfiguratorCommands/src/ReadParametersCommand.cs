/*
 * Loads current parameter values into a configurator page. Execute walks from the page view model
 * to its page model and tool model, logging and stopping at the first missing link or target. For
 * each name on the page, an edit pending in the tool model wins over the device. Otherwise the
 * parameter's definition is looked up and read from the target, and error results go to
 * WriteParametersCommand's helpers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Communication.GMAS;
using SyreLio.Core.Base.Strings;
using SyreLio.GmasConfigurator.ViewModel;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;

namespace SyreLio.GmasConfigurator.Commands
{
    public class ReadParametersCommand : ICommand
    {
        /// <summary>
        /// Overwritten by each Execute call and passed to the error helpers.
        /// </summary>
        GmasConfiguratorToolModel _toolModel;
        GmasConfiguratorPageModel _pageModel;
        GmasConfiguratorPageVM _pageVM;

        private static readonly ILog Log = LogManager.GetLogger(typeof(ReadParametersCommand));

        public void Execute(object parameter)
        {
            _pageVM = parameter as GmasConfiguratorPageVM;
            if (_pageVM == null)
            {
                Log.Error("Action Argument (GmasConfiguratorPageModel) is null");
                return;
            }

            _pageModel = _pageVM.Model;
            if (_pageModel == null)
            {
                Log.Error("pageVM.Model is null");
                return;
            }

            _toolModel = _pageModel.ToolModel;
            if (_toolModel == null)
            {
                Log.Error("pageModel.ToolModel is null");
                return;
            }

            if (_toolModel.SelectedTarget == null)
            {
                Log.Error("SelectedTarget is null");
                return;
            }
            

            MaestroTargetModel maestroTarget = _toolModel.GmasTarget;
            if (maestroTarget == null)
            {
                Log.Error("maestro target returned is not MaestroTargetModel");
                return;
            }
            // One group name keys both the pending-edit lookup and the device read, so it is
            // computed once for the selected target.
            string groupName = _toolModel.GetGroupParametersName(_toolModel.SelectedTarget);
            List<string> paramNames = _pageModel.ParamNames;            
            for (int i = 0; i < paramNames.Count; i++)
            {
                string currParam = paramNames[i];
                // On targets with the PI_MANAGER2 feature, the kinematics units entry is read and
                // stored under the velocity units name instead.
                if (currParam.Equals("USER_UNITS_KINEMATICS") && _toolModel.GmasTarget.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER2)) currParam = "USER_UNITS_VELOCITY";
                object prevValue = null;
                // A pending edit is shown as is, and the device is not queried, so reloading the
                // page keeps unapplied changes.
                if (_toolModel.ChangedParams.GetValueByFullName(groupName, currParam, ref prevValue))
                {
                    _pageModel.SetValue(currParam, prevValue);
                }
                else
                {
                    MaestroParameter currMaestroParameter = null;
                    // Definitions come first from the personality dictionary, then from the
                    // target's extra parameters. A name found in neither, or an entry that is null
                    // or not a MaestroParameter, is logged and skipped so the rest of the page
                    // still loads.
                    if (_toolModel.MaestroPersonality.ParametersDictionary.ContainsKey(currParam))
                    {
                        currMaestroParameter = _toolModel.MaestroPersonality.ParametersDictionary[currParam] as MaestroParameter;
                        if (currMaestroParameter == null)
                        {
                            Log.Error("No in GmasPersonality parameters-" + currParam);
                            continue;
                        }
                    }
                    else if (_toolModel.GmasTarget.ParameterContainer.ExtraParameters.ContainsKey(currParam))
                    {
                        currMaestroParameter = _toolModel.GmasTarget.ParameterContainer.ExtraParameters[currParam];
                        if (currMaestroParameter == null)
                        {
                            Log.Error("No in GmasPersonality parameters-" + currParam);
                            continue;
                        }
                    }
                    else
                    {
                        Log.Error("No in GmasPersonality parameters-" + currParam);
                        continue;
                    }
                    // A group target is read as a group.
                    bool isLittleEndian = (_toolModel.SelectedTarget.TargetType == SyreLio.Target.Model.TargetType.Group) ;
                    // The branches below handle the result as null, a string, a GMAS_ERROR, or any
                    // other value.
                    object value = maestroTarget.GetBestParameterValue(groupName, currMaestroParameter, isLittleEndian);
                    if (value == null)
                    {
                        // A null result is only logged; no value or background is set for this
                        // parameter.
                        Log.Error("Fatal Error-" + currParam);
                    }
                    else if (value is String)
                    {
                        _pageModel.SetValue(currParam, Convert.ToDouble(value));
                        _pageModel.SetBackground(currParam, "White");
                    }
                    else if (value is GMAS_ERROR)
                    {
                        GMAS_ERROR gmasError = value as GMAS_ERROR;
                        // A non-negative status goes to SetErrorr and a negative one to
                        // SetLibraryErrorr.
                        if (gmasError.status >= 0)
                        {                            
                            WriteParametersCommand.SetErrorr(gmasError, maestroTarget, currParam, currMaestroParameter, _pageVM, _toolModel, _pageModel);
                        }
                        else
                        {

                            WriteParametersCommand.SetLibraryErrorr(gmasError, maestroTarget, currParam, currMaestroParameter, _pageVM, _toolModel, _pageModel);
                        }
                    }
                    else
                    {// NO ERROR
                        // Any other type counts as a successful read and is stored unchanged with
                        // a White background.
                        _pageModel.SetValue(currParam, value);
                        _pageModel.SetBackground(currParam, "White");
                    }
                }
            }
        }

        public void Execute()
        {
            
        }

        /// <summary>
        /// Always enabled, because Execute performs its own null checks on the parameter.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
