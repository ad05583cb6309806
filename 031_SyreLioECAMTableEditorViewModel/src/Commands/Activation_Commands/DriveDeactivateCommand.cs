/*
 * Deactivates ECAM on the selected single-axis drive by sending RM=0 and, only when that command
 * succeeds, clearing IsECAMActive on every table of the current sheet. A target of another type,
 * no selection, or a failed command ends the run without any error message. In those cases the
 * table flags keep their previous values.
 */
using System;
using SyreLio.Target.Model.TargetDevices;


namespace SyreLio.ECAMTableEditor.ViewModel.Commands.Activation_Commands
{
    public class DriveDeactivateCommand : System.Windows.Input.ICommand
    {
        #region Ctor
        public DriveDeactivateCommand(ECAMTableEditorViewModel ecamTableEditorViewModel)
        {
            _ecamTableEditorViewModel = ecamTableEditorViewModel;
        }
        #endregion

        #region Public Fields


        #endregion

        #region Public Methods


        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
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

            // The flags are cleared only after the drive has accepted RM=0.
            foreach (var table in _ecamTableEditorViewModel.Model.CurrentSheetModel.Tables)
            {
                table.IsECAMActive = false;
            }
        }

        #endregion

        #region Private Fields

        private ECAMTableEditorViewModel _ecamTableEditorViewModel;
        const int TimeOut = 2000;

        #endregion
    }

}
