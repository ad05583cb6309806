/*
 * Saves the current sheet to a file the user picks, showing a save dialog every time, even when
 * the sheet already has a path. The dialog's filter comes from the selected target and its
 * starting folder from the settings; on confirmation the settings take the chosen folder. A
 * serializer picked from the file name and target writes the whole model. For a .cam file, the
 * model is then either reloaded from that file or, if it already holds a table for that path, the
 * sheet is updated and marked clean.
 */
using System;
using System.Windows.Forms;
using SyreLio.Core.UI.WPF;
using SyreLio.ECAMTableEditor.Model.Serialization;
using SyreLio.ECAMTableEditor.ViewModel.Properties;

namespace SyreLio.ECAMTableEditor.ViewModel.Commands
{
    /// <summary>
    /// Save ECAM command.
    /// </summary>
    public class SaveAsECAM_File : CommandImpl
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
        /// Executes save as ECAM File command.
        /// </summary>
        /// <param name="parameter">The ECAM sheet view model as parameter.</param>
        public override void Execute(object parameter)
        {
			// Any parameter that is not this view model becomes null, and the check below then
			// makes the command do nothing.
			var viewModel = parameter as ECAMTableEditorViewModel;
            string fileName = string.Empty;
            if (viewModel?.Model?.CurrentSheetModel != null && viewModel.SelectedTarget != null)
            {
                var saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = SerializationUtils.GetFileExtensionFilter(viewModel.SelectedTarget);
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.InitialDirectory = viewModel.SettingsModel.LoadSavePath;
                saveFileDialog.FileName = viewModel.Model.CurrentSheetModel.Name;
                DialogResult result = saveFileDialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    // fileName stays empty unless the dialog is confirmed.
                    fileName = saveFileDialog.FileName;
                    // update save load path
                    viewModel.SettingsModel.LoadSavePath = System.IO.Path.GetDirectoryName(saveFileDialog.FileName);
                }

                string extension;
                var io = SerializationUtils.GetSerializer(fileName, viewModel.SelectedTarget, out extension);

                if (io != null)
                {                    
                    io.Save(fileName, viewModel.Model);

                    if (fileName.EndsWith(".cam", StringComparison.InvariantCultureIgnoreCase))
                    {
                        var fileTableModel = SerializationUtils.GetEcamModelByPath(viewModel.Model, fileName, viewModel.SelectedTarget);
                        // No table in the model matches the saved path, so the file is loaded back
                        // in through the same serializer.
                        if (fileTableModel == null)
                        {
							io.Load(fileName, viewModel.Model, viewModel.SelectedTarget);
                        }
                        else
                        {
                            // A sheet that already has a path keeps it; only a sheet never saved
                            // before takes the new path and its file name, e.g. a path ending in
                            // \a.cam gives the name a.cam.
                            if (string.IsNullOrEmpty(viewModel.Model.CurrentSheetModel.FilePath))
                            {
                                viewModel.Model.CurrentSheetModel.FilePath = fileName;
                                viewModel.Model.CurrentSheetModel.Name = System.IO.Path.GetFileName(fileName);
                            }

                            // The dirty flag is cleared only on this branch, not after a reload or
                            // after saving a file that does not end in .cam.
                            viewModel.Model.CurrentSheetModel.IsDirty = false;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
