using System;
using System.Windows.Input;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model;

namespace SyreLio.Tuner.Command
{
    /// <summary>
    /// Writes every parameter of the tool's current page to its drive, changed or not, each with
    /// the value the tool holds for it; the page's own changes count as applied afterwards.
    /// </summary>
    public class DownloadPageCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            ParametersToolModelWithPages toolModel = parameter as ParametersToolModelWithPages;
            SingleAxisTargetModel target = toolModel != null ? toolModel.SelectedDrive : null;
            return target != null && target.Connected && toolModel.CurrentParametersPage != null
                && toolModel.CurrentParametersPage.ParamsNames != null;
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            ParametersToolModelWithPages toolModel = (ParametersToolModelWithPages)parameter;
            foreach (string name in toolModel.CurrentParametersPage.ParamsNames)
            {
                object value;
                if (toolModel.GetBestParamValue(name, out value) && value != null)
                {
                    toolModel.SendParamCheckErr(name, value, true);
                }
            }
            toolModel.Apply();
        }
    }
}
