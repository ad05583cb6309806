using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model;

namespace SyreLio.Tuner.Command
{
    /// <summary>
    /// Writes the parameters of every page of a paged tool to its drive, changed or not, each with
    /// the value the tool holds for it. A refused parameter is listed in ParamsErrors and in the
    /// tool's failed parameters, and the list is shown once at the end; a written parameter no
    /// longer counts as changed.
    /// </summary>
    public class ForceDownloadCommand : ICommand
    {
        /// <summary>
        /// The emulation wave type; 0 switches the emulation off.
        /// </summary>
        protected const string EmulationParamName = "EA[1]";

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The tool whose parameters are written, set by Execute.
        /// </summary>
        protected ParametersToolModelWithPages ToolModel { get; private set; }

        /// <summary>
        /// Full names of the parameters ForceDownload writes, in order; filled by HandleChangedParams.
        /// </summary>
        protected List<string> ParamsToDownload { get; private set; }

        /// <summary>
        /// One line for each refused parameter: "name: drive's error".
        /// </summary>
        protected StringBuilder ParamsErrors { get; private set; }

        public bool CanExecute(object parameter)
        {
            ParametersToolModelWithPages toolModel = parameter as ParametersToolModelWithPages;
            SingleAxisTargetModel target = toolModel != null ? toolModel.SelectedDrive : null;
            return target != null && target.Connected;
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            ToolModel = (ParametersToolModelWithPages)parameter;
            if (!CanDownload())
                return;

            ParamsToDownload = new List<string>();
            ParamsErrors = new StringBuilder();
            ToolModel.TargetParamsModel.FailedParamsNames.Clear();

            ToolModel.ParamChangingByTool = true;
            try
            {
                HandleChangedParams();
                ForceDownload();
            }
            finally
            {
                ToolModel.ParamChangingByTool = false;
            }

            if (ParamsErrors.Length > 0)
            {
                ErrorDispatchingService.Instance.ShowDriveCommandErrorMessage(string.Join(", ", ToolModel.TargetParamsModel.FailedParamsNames.Keys), ParamsErrors.ToString());
            }
            ToolModel.UpdateApplyRevert();
        }

        /// <summary>
        /// False when the drive is busy with a tuning experiment.
        /// </summary>
        protected virtual bool CanDownload()
        {
            return !ToolModel.SelectedDrive.TuningInProgress;
        }

        /// <summary>
        /// Lists the parameters of every page, each once.
        /// </summary>
        protected virtual void HandleChangedParams()
        {
            foreach (ParametersPageModel page in ToolModel.PageDictionary.Values.OfType<ParametersPageModel>())
            {
                if (page.ParamsNames != null)
                {
                    ParamsToDownload.AddRange(page.ParamsNames.Where(name => !ParamsToDownload.Contains(name)));
                }
            }
        }

        /// <summary>
        /// Writes each listed parameter with the tool's value for it.
        /// </summary>
        protected virtual void ForceDownload()
        {
            foreach (string name in ParamsToDownload.ToList())
            {
                object value;
                if (!ToolModel.GetBestParamValue(name, out value) || value == null)
                    continue;

                string error;
                if (ToolModel.SelectedDrive.SendParamCheckErr(name, value, out error, true, 1000))
                {
                    if (ToolModel.ChangedParams.Contains(name))
                        ToolModel.ChangedParams.RemoveByFullName(name);
                }
                else
                {
                    ParamsErrors.AppendLine(name + ": " + error);
                    ToolModel.TargetParamsModel.FailedParamsNames[name] = error;
                }
            }
        }

        /// <summary>
        /// Switches the emulation off in the drive for the download, so the parameters it depends
        /// on are written while it is off; emulationValue is the tool's wave type, to be written
        /// last by DownloadEmulation when it is not 0.
        /// </summary>
        protected void ResetEmulation(out int emulationValue)
        {
            emulationValue = ToolModel.GetBestParamValueAsInteger(EmulationParamName);
            if (emulationValue != 0)
            {
                ParamsToDownload.Remove(EmulationParamName);
                ToolModel.SendParamCheckErr(EmulationParamName, 0, true);
            }
        }

        protected void DownloadEmulation(int emulationValue)
        {
            string error;
            if (ToolModel.SelectedDrive.SendParamCheckErr(EmulationParamName, emulationValue, out error, true, 1000))
            {
                if (ToolModel.ChangedParams.Contains(EmulationParamName))
                    ToolModel.ChangedParams.RemoveByFullName(EmulationParamName);
            }
            else
            {
                ParamsErrors.AppendLine(EmulationParamName + ": " + error);
                ToolModel.TargetParamsModel.FailedParamsNames[EmulationParamName] = error;
            }
        }
    }
}
