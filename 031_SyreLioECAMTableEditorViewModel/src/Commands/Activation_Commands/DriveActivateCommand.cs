/*
 * Activates ECAM on the selected single-axis drive by sending three commands in order: RM=0, then
 * EI, then RM=1, each through SendCommandCheckErr with the 2000 timeout. Every table of the
 * current sheet is flagged active only when all three succeed. If the first command fails, the
 * command stops without showing anything. If EI or RM=1 fails, the drive's error processor turns
 * the reply into a device error message, which the error dispatching service shows.
 */
using System;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.ErrorProcessing;

namespace SyreLio.ECAMTableEditor.ViewModel.Commands.Activation_Commands
{
    public class DriveActivateCommand : System.Windows.Input.ICommand
    {
        #region Ctor
        public DriveActivateCommand(ECAMTableEditorViewModel ecamTableEditorViewModel)
        {
            _ecamTableEditorViewModel = ecamTableEditorViewModel;
        }
        #endregion

        #region Public Fields


        #endregion

        #region Public Methods

        /// <summary>
        /// Always returns true, and CanExecuteChanged is never raised, so the command stays enabled
        /// whatever target is selected.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Any target that is not a SingleAxisTargetModel, or no selection at all, gives null
            // here and the command does nothing.
            SingleAxisTargetModel drive = _ecamTableEditorViewModel.SelectedTarget as SingleAxisTargetModel;
            if (drive == null)
            {
                return;
            }

            string res, error;
            string command = "RM=0";
            bool ok = drive.SendCommandCheckErr(command, out res, out error, TimeOut);
            if (!ok)
            {
                return;
            }
            command = "EI";
            ok = drive.SendCommandCheckErr(command, out res, out error, TimeOut);
            // The device error is built from the current value of command, so it names EI or RM=1,
            // whichever step actually failed.
            DeviceErrorMessage deviceArrorMessage;
            if (ok)
            {
                command = "RM=1";
                ok = drive.SendCommandCheckErr(command, out res, out error, TimeOut);
                if (!ok)
                {
                    drive.ErrorProcessor.CreateErrorFromDriveErrorId(error, command, out deviceArrorMessage, drive);
                    ErrorDispatchingService.Instance.ShowErrorMessage(deviceArrorMessage);
                    return;
                }
                foreach (var table in _ecamTableEditorViewModel.Model.CurrentSheetModel.Tables)
                {
                    table.IsECAMActive = true;
                }
            }
            else
            {
                drive.ErrorProcessor.CreateErrorFromDriveErrorId(error, command, out deviceArrorMessage, drive);
                ErrorDispatchingService.Instance.ShowErrorMessage(deviceArrorMessage);
            }
        }

        #endregion

        #region Private Fields

        private ECAMTableEditorViewModel _ecamTableEditorViewModel;
        const int TimeOut = 2000;
        #endregion
    }
}
