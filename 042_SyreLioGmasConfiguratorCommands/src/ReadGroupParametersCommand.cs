/*
 * Fills a group-units page with values for each of its axes and then with group-level values.
 * Execute walks from the page view model to its page model, tool model and GMAS target, logging
 * and stopping at the first missing link. For each axis and parameter name, a pending edit in
 * ChangedParams wins over the device. Otherwise the value is read from the device using the
 * personality definition. Device errors are passed to the WriteParametersCommand helpers. Group
 * values come either from pending edits under the selected target's name or from fixed defaults.
 */
using Common.Logging;
using SyreLio.GmasConfigurator.Model;
using SyreLio.GmasConfigurator.ViewModel;
using SyreLio.GmasConfigurator.ViewModel.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace SyreLio.GmasConfigurator.Commands
{
    public class ReadGroupParametersCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ReadGroupParametersCommand));
        GmasConfiguratorToolModel _toolModel;
        GmasConfiguratorPageModel _pageModel;
        /// <summary>
        /// Background for cells read without error.
        /// </summary>
        private string colorBackground = "White";
        /// <summary>
        /// Kept in a field so it can be passed to the error helpers.
        /// </summary>
        GmasConfiguratorPageVM _pageVM;
        #region ICommand Members

        /// <summary>
        /// Cell keys have the form "axis:name"; for example, axis "A1" and parameter "X" give
        /// "A1:X".
        /// </summary>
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
                Log.Error("SelectedTarget is null"); return;
            }

            MaestroTargetModel maestro = _toolModel.GmasTarget;
            if (maestro == null)
            {
                Log.Error("maestro target returned is not MaestroTargetModel"); return;
            }

            // The names are read before the page type is checked. They drive both the per-axis
            // loop and the group loop.
            List<string> parametersNames = _pageModel.ParamNames;

            if (!(_pageModel is GroupUnitsPageModel))
            {
                Log.Error("_pageModel did not GroupUnitsPageModel"); return;
            }
            // Only a GroupUnitsPageModel is filled; any other page model stops the command above
            // with a log entry.
            GroupUnitsPageModel pg = _pageModel as GroupUnitsPageModel;

            foreach (ItemModelUnits iModel in pg.ItemsUnits)
            {
                // The page's handler is unsubscribed while this axis's values are filled in. It is
                // subscribed again after the inner loop.
                iModel.ParameterAxesChanged -= pg.iModel_ParameterAxesChanged;
                string axis = iModel.Label;
                for (int j = 0; j < parametersNames.Count; j++)
                {
                    object val = null;
                    // A pending edit is shown as it is and the device is not queried. Its
                    // background is also left unchanged.
                    if (_toolModel.ChangedParams.GetValueByFullName(axis, parametersNames[j], ref val))
                    {
                        _pageModel.SetValue(axis + ":" + parametersNames[j], val);
                        continue;
                    }

                    MaestroParameter mParam;

                    // A name that is missing from the personality, or that is not a
                    // MaestroParameter, is logged and skipped. Its cell keeps its old value.
                    if (_toolModel.MaestroPersonality.ParametersDictionary.ContainsKey(parametersNames[j]))
                    {
                        IParameter param = _toolModel.MaestroPersonality.ParametersDictionary[parametersNames[j]];
                        mParam = param as MaestroParameter;
                        if (mParam == null)
                        {
                            Log.Error("No in GmasPersonality parameters-" + parametersNames[j]);
                            continue;
                        }
                    }
                    else
                    {
                        Log.Error("No in GmasPersonality parameters-" + parametersNames[j]);
                        continue;
                    }

                    // The result can be a string, a GMAS_ERROR, or another value object. A null
                    // result is logged and skipped.
                    var ret = maestro.GetBestParameterValue(axis, mParam, false);
                    if (ret == null)
                    {
                        Log.Error("Fatal Error-" + parametersNames[j]);
                        continue;
                    }
                    if (ret is string)
                    {
                        // String results are stored as doubles, so a string that is not numeric
                        // throws here.
                        _pageModel.SetValue(axis + ":" + parametersNames[j], Convert.ToDouble(ret));
                        _pageModel.SetBackground(axis + ":" + parametersNames[j], colorBackground);
                    }
                    else if (ret is SyreLio.Communication.GMAS.GMAS_ERROR)
                    {
                        SyreLio.Communication.GMAS.GMAS_ERROR err = ret as SyreLio.Communication.GMAS.GMAS_ERROR;
                        // A non-negative status goes to SetErrorr, and a negative status goes to
                        // SetLibraryErrorr. In both cases the cell value is not set here.
                        if (err.status >= 0)
                        {
                            WriteParametersCommand.SetErrorr(err, maestro, parametersNames[j], mParam, _pageVM, _toolModel, _pageModel);
                        }

                        else
                        {
                            WriteParametersCommand.SetLibraryErrorr(err, maestro, parametersNames[j], mParam, _pageVM, _toolModel, _pageModel);
                        }

                    }
                    else
                    {
                        _pageModel.SetValue(axis + ":" + parametersNames[j], ret);
                        _pageModel.SetBackground(axis + ":" + parametersNames[j], colorBackground);
                    }

                }
                iModel.ParameterAxesChanged += pg.iModel_ParameterAxesChanged;

            }

            // Group-level values use the selected target's name, not an axis label, to look up
            // pending edits.
            for (int j = 0; j < parametersNames.Count; j++)
            {
                object val = null;
                if (_toolModel.ChangedParams.GetValueByFullName(_toolModel.SelectedTarget.Name, parametersNames[j], ref val))
                {
                    if (_pageModel as GroupUnitsPageModel != null)
                    {
                        (_pageModel as GroupUnitsPageModel).SetValueGroup(parametersNames[j], val);
                    }
                    continue;
                }

                // With no pending edit, the unit scale names get 1.0 (as a double) and the enum
                // names get 0 (as an int). Any other name sends null to SetValueGroup.
                switch (parametersNames[j])
                {
                    case "USER_UNITS_POSITION":
                        val = (double)1;
                        break;
                    case "USER_UNITS_KINEMATICS":
                    case "USER_UNITS_VELOCITY":
                        val = (double)1;
                        break;
                    case "UU_ENUM_POS":
                        val = 0;
                        break;
                    case "UU_ENUM_VEL":
                        val = 0;
                        break;
                    default:
                        break;
                }

                if (_pageModel as GroupUnitsPageModel != null)
                {
                    (_pageModel as GroupUnitsPageModel).SetValueGroup(parametersNames[j], val);
                }

            }

        }

        /// <summary>
        /// Not part of ICommand; it does nothing.
        /// </summary>
        public void Execute()
        {
        }

        /// <summary>
        /// Always enabled. Execute does its own checks and logs when something is missing.
        /// </summary>
        public bool CanExecute(object parameter)
        {

            return true;
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
