/*
 * Loads the controller's stored parameters back into the configurator after the user confirms,
 * then resets and refreshes the tool model's pages. CanExecute enables the command only for a
 * GmasConfiguratorToolModel whose selected target is connected. Execute asks a yes/no question and
 * passes the tool model and its GmasTarget to GmasLoadParameters. That method performs the load
 * over the target's TCP communication and reports an error returned by the controller through the
 * error dialog service.
 */
using SyreLio.Communication.Base;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ErrorProcessing;
using SyreLio.GmasConfigurator.Commands.Properties;
using SyreLio.GmasConfigurator.ViewModel;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.Windows.Forms;
using System.Windows.Input;

namespace SyreLio.GmasConfigurator.Commands
{
    public class GmasConfiguratorLoadGmasCommand : ICommand
    {
        private GmasConfiguratorToolModel _toolModel;

        public bool CanExecute(object parameter)
        {

            // Besides answering, CanExecute stores its argument in _toolModel. Execute reassigns
            // the field from its own argument before using it.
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

            if (_toolModel == null)
            {
                return;
            }

            if (MessagePanel.ShowQuestionMessagePanel(Resource.Load_from_flash, Resource.Are_you_sure_you_want_to_load_from_flash_, MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }

            GmasLoadParameters(_toolModel, _toolModel.GmasTarget);
        }

        public void GmasLoadParameters(GmasConfiguratorToolModel param, TargetModel target)
        {
            Communication.GMAS.GMASCommunicationTCP maestroCom = target.Communication as Communication.GMAS.GMASCommunicationTCP;
            // With any other communication type the method does nothing: no load, no reset and no
            // refresh.
            if (maestroCom != null)
            {
                    Communication.GMAS.GMAS_ERROR mErr = new Communication.GMAS.GMAS_ERROR();
                    COMMAND_RESULT res = maestroCom.LoadParametersBase(ref mErr);
                    // Only an error the controller returned leads to a dialog. If the error ID
                    // cannot be mapped, the failure is not reported.
                    if (res == COMMAND_RESULT.OBJECT_RETURNED_ERROR)
                    {
                        DeviceErrorMessage message;
                        bool isSucceeded = DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(mErr.errorID, param.GmasTarget.Version, out message);

                        if (isSucceeded)
                        {
                            ErrorDispatchingService.Instance.ShowErrorMessage(message);
                        }
                    }

                    // The reset and refresh run whatever the load result was. The reset runs first
                    // so that the pages are refreshed against the reset values.
                    param.ResetParams();
                    param.RefreshPageModelsStates(UpdateSource.FromAllPages);

            }
        }
    }
}
