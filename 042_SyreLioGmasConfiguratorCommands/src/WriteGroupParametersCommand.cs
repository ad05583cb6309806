/*
 * Writes the pending per-axis edits on a group-units page to the GMAS device over TCP. For each
 * axis label and each page parameter known to the personality, a pending edit in ChangedParams is
 * written according to the parameter's value type. This can be a single value or an array sent
 * element by element. A successful write clears the edit from ChangedParams and from the target's
 * ParameterContainer, drops the name from the failed list, and resets the cell background. A
 * failed write highlights the cells and reports through WriteParametersCommand.SetErrorr. The
 * first error ID of the run is shown as a device error dialog only if the tool model has not
 * already stored one.
 */
using Common.Logging;
using SyreLio.Communication.GMAS;
using SyreLio.ErrorProcessing;
using SyreLio.GmasConfigurator.Model;
using SyreLio.GmasConfigurator.ViewModel;
using SyreLio.GmasConfigurator.ViewModel.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace SyreLio.GmasConfigurator.Commands
{
    public class WriteGroupParametersCommand : ICommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WriteGroupParametersCommand));
        /// <summary>
        /// Kept in fields, set on each Execute.
        /// </summary>
        GmasConfiguratorPageModel _pageModel;
        GmasConfiguratorToolModel _toolModel;

        #region ICommand Members

        private string colorBackground = "White";
        /// <summary>
        /// Highlight colour for cells whose write failed. It is static, so every instance uses the
        /// same value.
        /// </summary>
        private static string colorbrush = "#FFFDFAB7";


        public void Execute(object parameter)
        {
            Log.Debug("WriteGroupParametersCommand Execute");
            GmasConfiguratorPageVM pageVM = parameter as GmasConfiguratorPageVM;
            if (pageVM == null)
            {
                Log.Error("Action Argument (GmasConfiguratorPageModel) is null"); return;
            }
            _pageModel = pageVM.Model;
            if (_pageModel == null)
            {
                Log.Error("pageVM.Model is null"); return;
            }
            _toolModel = _pageModel.ToolModel;
            if (_toolModel == null)
            {
                Log.Error("Action Argument (GmasConfiguratorToolModel) is null"); return;
            }
            if (_toolModel.SelectedTarget == null)
            {
                Log.Error("Action Argument (SelectedTarget) is null"); return;
            }

            MaestroTargetModel maestro = _toolModel.GmasTarget;
            if (maestro == null)
            {
                Log.Error("maestro target returned is not MaestroTargetModel"); return;
            }
            GMASCommunicationTCP comm = (maestro.Communication as GMASCommunicationTCP);
            if (comm == null)
            {
                Log.Debug("maestro.Communication is null"); return;
            }
            // The container and its dictionary are created when absent, because successful writes
            // call RemoveByFullName on them below.
            if (maestro.ParameterContainer == null)
            {
                maestro.ParameterContainer = new GMASParametersContainer();
            }
            if (maestro.ParameterContainer.Parameters == null)
            {
                maestro.ParameterContainer.Parameters = new Dictionary<string, GroupTypeAndParametersContainer>();
            }

            List<string> parametersNames = _pageModel.ParamNames;
            List<string> currParametersNames = new List<string>();
            // Holds per-element results for array parameters. It is replaced for each array write,
            // and the failure branch inspects it.
            SyreLio.Communication.GMAS.GMAS_ERROR[] err_res = new GMAS_ERROR[17];
            // Error ID of the first failed write in this run, or 0 while none has failed.
            int firstEror = 0;
            if (!(_pageModel is GroupUnitsPageModel))
            {
                Log.Error("_pageModel didn't GroupUnitsPageModel"); return;
            }
            GroupUnitsPageModel pg = _pageModel as GroupUnitsPageModel;

            foreach (ItemModelUnits iModel in pg.ItemsUnits)
            {
                string axis = iModel.Label;
                for (int j = 0; j < parametersNames.Count; j++)
                {
                    // Only names defined in the personality are considered. Among those, only
                    // names with a pending edit for this axis are written.
                    if (_pageModel.ParamNames.Contains(parametersNames[j]) && _toolModel.MaestroPersonality.ParametersDictionary.ContainsKey(parametersNames[j]))
                    {
                        object val = null;

                        if (_toolModel.ChangedParams.GetValueByFullName(axis, parametersNames[j], ref val))
                        {
                            currParametersNames.Add(parametersNames[j]);
                            MaestroParameter mParam = _toolModel.MaestroPersonality.ParametersDictionary[parametersNames[j]] as MaestroParameter;
                            if (mParam == null)
                            {
                                Log.Error("No in GmasPersonality parameters-" + parametersNames[j]);
                                continue;
                            }

                            GMAS_ERROR err = new GMAS_ERROR();
                            // ValueType is a string code. "0" means a boolean sent as an int, and
                            // "1" means a double that is either scalar or array. Any other code is
                            // logged, and nothing is written.
                            switch (mParam.ValueType)
                            {
                                case "0":

                                    int bval = Convert.ToInt32(val);
                                    comm.WriteBoolParameterToAxis(axis, (uint)mParam.eNumNumber, 0, bval, ref err, false);
                                    break;
                                case "1":
                                    // An ArraySize of 0 or 1 is treated as a scalar and written at
                                    // index 0.
                                    if (mParam.ArraySize <= 1)
                                    {
                                        double dval = Convert.ToDouble(val);
                                        comm.WriteParameterToAxis(axis, (uint)mParam.eNumNumber, 0, dval, ref err, false);
                                        break;
                                    }
                                    // An array edit must be a Dictionary<int, object>. Otherwise
                                    // nothing is written and err keeps the value it was created
                                    // with.
                                    if (!(val is Dictionary<int, object>))
                                    {
                                        break;
                                    }
                                    Dictionary<int, object> values = (Dictionary<int, object>)val;
                                    // The dictionary keys are used directly as indices, and device
                                    // index k gets entry k+1. For example, keys 1, 2 and 3 give an
                                    // array of length 4, and writes go to indices 0 to 2 using
                                    // entries 1 to 3. Entry 0 is never sent.
                                    double[] arrDval = new double[values.Count + 1];
                                    err_res = new GMAS_ERROR[values.Count];
                                    foreach (KeyValuePair<int, object> pair in values)
                                    {
                                        arrDval[pair.Key] = Convert.ToDouble(pair.Value);
                                    }
                                    for (int k = 0; k < arrDval.Length - 1; k++)
                                    {
                                        err_res[k] = new GMAS_ERROR();
                                        comm.WriteParameterToAxis(axis, (uint)mParam.eNumNumber, k, arrDval[k + 1], ref err_res[k], false);
                                        // When any element fails, its ID is copied into err, so
                                        // the last failing element's ID is the one err ends with.
                                        if (err_res[k].errorID != 0)
                                        {
                                            err.errorID = err_res[k].errorID;
                                        }
                                    }
                                    break;
                                default:
                                    Log.Error("Error");
                                    break;

                            }
                            if (err.errorID == 0)
                            {
                                // The name is removed from the pending edits, the container, and
                                // the failed-parameter list. The failed list is then notified so
                                // its views can update.
                                _toolModel.ChangedParams.RemoveByFullName(axis, parametersNames[j], false);
                                maestro.ParameterContainer.RemoveByFullName(axis, mParam.ParameterName, false);
                                if (_toolModel.ParamsModel.FailedParamsNames.ContainsKey(parametersNames[j]))
                                {
                                    _toolModel.ParamsModel.FailedParamsNames.Remove(parametersNames[j]);
                                }
                                _toolModel.ParamsModel.OnFailedParamsChanged();
                                if (mParam.ArraySize > 1)
                                {
                                    // Successful array cells are keyed "index:name", and a scalar
                                    // cell is keyed by the bare name.
                                    for (int k = 0; k < mParam.ArraySize; k++)
                                    {
                                        _pageModel.SetBackground(k.ToString() + ":" + parametersNames[j], colorBackground);
                                    }
                                }
                                else
                                {
                                    _pageModel.SetBackground(parametersNames[j], colorBackground);
                                }

                            }
                            else
                            {
                                if (mParam.ArraySize > 1)
                                {
                                    // Each element's own result decides its colour, so only the
                                    // failed elements are highlighted. Slots that are null are
                                    // skipped.
                                    for (int k = 0; k < err_res.Length; k++)
                                    {
                                        if (err_res[k] != null)
                                        {
                                            if (err_res[k].errorID == 0)
                                            {
                                                _pageModel.SetBackground(k.ToString() + ":" + parametersNames[j], colorBackground);
                                            }
                                            else
                                            {
                                                // firstEror is taken from err.errorID and is set
                                                // only once per run, across all axes and parameters.
                                                if (firstEror == 0)
                                                {
                                                    firstEror = err.errorID;
                                                }
                                                WriteParametersCommand.SetErrorr(err, maestro, parametersNames[j], mParam, pageVM, _toolModel, _pageModel);
                                                pageVM.Model.SetBackground(k.ToString() + ":" + parametersNames[j], colorbrush);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (firstEror == 0)
                                    {
                                        firstEror = err.errorID;
                                    }
                                    WriteParametersCommand.SetErrorr(err, maestro, parametersNames[j], mParam, pageVM, _toolModel, _pageModel);
                                    // A failed scalar cell is keyed "axis:name", unlike the bare
                                    // name used on success.
                                    pageVM.Model.SetBackground(axis + ":" + parametersNames[j], colorbrush);
                                }
                            }
                        }
                    }
                }
            }

            // The dialog appears only when the tool model has no stored first error. Once
            // GmasErrFirst is nonzero, later runs store nothing and show no dialog from here.
            if (_toolModel.GmasErrFirst == 0 && firstEror != 0)
            {
                _toolModel.GmasErrFirst = firstEror;
                DeviceErrorMessage err;
                // The error text is looked up from the stored ID and the target's version. If no
                // message can be made, nothing is shown.
                if (DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(_toolModel.GmasErrFirst, maestro.Version, out err))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(err);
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
        /// Always enabled. Execute checks its own inputs and logs each missing link.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
