using System.Windows.Forms;
using SyreLio.Core.UI.WPF;
using SyreLio.ECAMTableEditor.Model.Serialization;
using SyreLio.ECAMTableEditor.ViewModel.Properties;

namespace SyreLio.ECAMTableEditor.ViewModel.Commands
{
    /// <summary>
    /// Save ECAM command.
    /// </summary>
    public class SaveECAM_File : CommandImpl
    {
        #region ICommand methods

        /// <summary>
        /// Determines whether this instance can execute save ecam command which is always true.
        /// </summary>
        /// <param name="parameter">Not relevant in this implementation.</param>
        /// <returns>true if command can execute, else false.</returns>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Executes save ECAM File command.
        /// </summary>
        /// <param name="parameter">The ECAM sheet view model as parameter.</param>
        public override void Execute(object parameter)
        {
            // Does nothing unless the parameter is the editor view model with a current sheet and
            // a selected target.
            var viewModel = parameter as ECAMTableEditorViewModel;
            string fileName = string.Empty;
            if (viewModel?.Model?.CurrentSheetModel != null && viewModel.SelectedTarget != null)
            {
                #region Get File name

                //check if file exist
                if (string.IsNullOrEmpty(viewModel.Model.CurrentSheetModel.FilePath))
                {
                    // The dialog appears only for a sheet with no file path; a sheet with a path
                    // is saved in place.
                    var saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Filter = SerializationUtils.GetFileExtensionFilter(viewModel.SelectedTarget);
                    saveFileDialog.FilterIndex = 1;
                    saveFileDialog.InitialDirectory = viewModel.SettingsModel.LoadSavePath;
                    saveFileDialog.FileName = viewModel.Model.CurrentSheetModel.Name;

                    DialogResult result = saveFileDialog.ShowDialog();
                    // On cancel fileName stays empty and is still passed to the serializer lookup.
                    if (result == DialogResult.OK)
                    {
                        fileName = saveFileDialog.FileName;
                        // update save load path
                        viewModel.SettingsModel.LoadSavePath = System.IO.Path.GetDirectoryName(saveFileDialog.FileName);
                    }
                }
                else
                {
                    // use existed path
                    fileName = viewModel.Model.CurrentSheetModel.FilePath;
                }

                #endregion

                string extension;
                var io = SerializationUtils.GetSerializer(fileName, viewModel.SelectedTarget, out extension);
                // Unlike Save As, this never clears the dirty flag or updates the sheet's path or
                // name.
                io?.Save(fileName, viewModel.Model);
            }
        }

        #endregion
    }
}
