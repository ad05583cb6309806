/*
 * Lets the user pick a table file and loads it through LoadECAM_File, run inside a LoadingControl
 * that shows a loading text. The dialog filter comes from the selected target, and the dialog
 * starts in the saved LoadSavePath. After each load that path is updated to the chosen file's
 * directory.
 */
using System.IO;
using System.Windows.Input;
using SyreLio.Core.UI.WPF;
using SyreLio.Core.UI.WPF.LoadingControls;
using SyreLio.ECAMTableEditor.Model;
using SyreLio.ECAMTableEditor.Model.Serialization;
using System.Windows.Forms;

namespace SyreLio.ECAMTableEditor.ViewModel.Commands
{
    public class OpenECAM_File : CommandImpl
    {
        #region ICommand Implementation

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            var toolModel = parameter as ECAMTableEditorViewModel;

            // Without a view model parameter or a selected target, no dialog opens.
            if (toolModel != null && toolModel.SelectedTarget != null)
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Filter = SerializationUtils.GetFileExtensionFilter(toolModel.SelectedTarget);
                // Filter indexes start at 1, so the first filter from GetFileExtensionFilter is
                // preselected.
                fileDialog.FilterIndex = 1;
                fileDialog.InitialDirectory = toolModel.SettingsModel.LoadSavePath;
                DialogResult result = fileDialog.ShowDialog();

                if (result == DialogResult.OK)
                {
                    var loadingControl = new LoadingControl();

                    loadingControl.LoadingText = ViewModel.Properties.Resources.LoadingText;
                    LoadECAM_File command = new LoadECAM_File();
                    command.FilePath = fileDialog.FileName;
                    command.UserAction = true;
                    loadingControl.Command = command;
                    // The view model this command received is passed on, since LoadECAM_File needs
                    // it as its parameter.
                    loadingControl.CommandParameter = parameter;
                    loadingControl.StartLoading();
                    toolModel.SettingsModel.LoadSavePath = Path.GetDirectoryName(fileDialog.FileName);

                    // If LastOpen is already set when StartLoading returns, that sheet is made
                    // current again.
                    if (command.LastOpen != null)
                    {
                        toolModel.Model.CurrentSheetModel = command.LastOpen;
                    }
                }
            }
        }

        #endregion 
    }
}
