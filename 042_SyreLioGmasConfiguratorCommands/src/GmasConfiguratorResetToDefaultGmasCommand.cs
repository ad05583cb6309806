/*
 * Clears every parameter of the GMAS target after a Yes/No prompt, then reloads the tool model.
 * CanExecute and Execute both store the argument in _toolModel, and ResetToDefaultparameter uses
 * that stored model. An MMCException becomes a device error message built from the selected
 * target's version. Any other exception shows "ResetFailed".
 */
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.GmasConfigurator.ViewModel;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.Windows.Input;

namespace SyreLio.GmasConfigurator.Commands
{
    public class GmasConfiguratorResetToDefaultGmasCommand : ICommand
    {
        /// <summary>
        /// Shared between CanExecute, Execute and ResetToDefaultparameter. It must be set before
        /// the reset method runs.
        /// </summary>
        GmasConfiguratorToolModel _toolModel;
        #region ICommand Members

        /// <summary>
        /// Enabled only for a tool model with a selected, connected target.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            _toolModel = parameter as GmasConfiguratorToolModel;
            if (_toolModel != null && _toolModel.SelectedTarget != null && _toolModel.SelectedTarget.Connected)
            {
                return true;
            }
            return false;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            _toolModel = parameter as GmasConfiguratorToolModel;
            if (_toolModel != null)
            {
                ResetToDefaultparameter();
            }
        }
        public void ResetToDefaultparameter()
        {
            // The prompt comes before the try block, so answering No does nothing at all, not even
            // a reload.
            if (SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowQuestionMessagePanel(Properties.Resource.Reset, Properties.Resource.GmasConfiguratorResetToDefaultGmasCommand, System.Windows.Forms.MessageBoxButtons.YesNo)
                == System.Windows.Forms.DialogResult.Yes)
            {
                try
                {
                    MaestroTargetModel maestro = _toolModel.GmasTarget;
                    if (maestro != null)
                    {
                        // Skipped when there is no GmasTarget, but Reload below still runs.
                        maestro.ClearAllParamers();
                    }
                    _toolModel.Reload();
                }
                catch (MMCException mex)
                {
                    DeviceErrorMessage err;
                    bool isDeviceError = DeviceErrorProcessor.Instance.CreateMaestroError(mex, _toolModel.SelectedTarget.Version, out err);
                    if (isDeviceError)
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(err);
                    }
                }
                catch (Exception)
                {
                    // Any non-MMC exception is reported under the user-abort category with the
                    // target's name.
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.AbortFromUserCategory, true, "ResetFailed", _toolModel.SelectedTarget.Name);
                    return;
                }
            }
        }

        #endregion
    }
}
