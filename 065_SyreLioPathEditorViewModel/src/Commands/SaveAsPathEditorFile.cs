/*
 * Saves the selected path-editor tab under a name the user picks in a save dialog. The ".xlsx"
 * extension writes a spreadsheet through SaveXlsx and any other name writes the native format
 * through SavePathSimulationFile. Only a successful save renames the tab, points it at the new
 * file, clears its dirty flag and stores the dialog's filter index. A failed save shows the
 * SaveFile error message instead. The chosen folder is stored either way.
 */
using System.Windows.Forms;
using SyreLio.ErrorProcessing;
using SyreLio.Core.UI.WPF;
using SyreLio.PathEditor.ViewModel.Properties;
using System.IO;
using SyreLio.Core.Base.Utils;

namespace SyreLio.PathEditor.ViewModel.Commands
{
    /// <summary>
    /// Save current opened file of Maestro Path Editor tool to an xlsx or psx file
    /// </summary>
    public class SaveAsPathEditorFile : CommandImpl
    {
        /// <summary>
        /// Determine if a command can execute
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            // The command is enabled only when a view model with a model and a selected table is
            // passed.
            PathEditorToolViewModel viewModel = parameter as PathEditorToolViewModel;
            if (viewModel != null && viewModel.Model != null && viewModel.Model.SelectedTable != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Executes the Save As MAESTRO Path Editor File command.
        /// </summary>
        /// <param name="parameter">Parameter for Save As MAESTRO Path Editor File command.</param>
        public override void Execute(object parameter)
        {
            // Execute repeats the CanExecute test, because a direct call does not go through
            // command binding.
            if (this.CanExecute(parameter))
            {
                PathEditorToolViewModel viewModel = parameter as PathEditorToolViewModel;
                string fileName = string.Empty;
                if (viewModel.SelectedTarget != null)
                {
                    // The dialog always starts on the first filter and proposes the selected tab's
                    // current name as the file name.
                    SaveFileDialog saveFileDialog = new SaveFileDialog
                                                        {
                                                            Filter = Resources.PathSimulationSettingsDialogFilter,
                                                            FilterIndex = 1,
                                                            InitialDirectory = viewModel.SettingsModel.LoadSavePath,
                                                            FileName = viewModel.SelectedMaestroTab.Name
                                                        };
                    DialogResult result = saveFileDialog.ShowDialog();

                    if (result == DialogResult.OK)
                    {
                        bool success = false;
                        fileName = saveFileDialog.FileName;
                        // The folder is remembered before saving, so it is kept even if the save
                        // fails.
                        viewModel.SettingsModel.LoadSavePath = Path.GetDirectoryName(saveFileDialog.FileName);
                        // The ".xlsx" extension, in any case, saves as a spreadsheet; every other
                        // name is written in the native format.
                        if (string.Equals(Path.GetExtension(fileName), ".xlsx", System.StringComparison.OrdinalIgnoreCase))
                        {
                            string outputResult;
                            // SaveXlsx receives the whole view model and reports problems through
                            // outputResult. A null or empty result counts as success.
                            new SavePathSimulationUtils().SaveXlsx(fileName, viewModel, out outputResult);
                            if (string.IsNullOrEmpty(outputResult))
                            {
                                success = true;
                            }
                        }
                        else
                        {
                            // The native save writes only the selected tab and returns its own
                            // success flag.
                            success = new SavePathSimulationUtils().SavePathSimulationFile(viewModel.SelectedMaestroTab, fileName);
                        }

                        if (success)
                        {
                            // After a successful save, the tab takes the new file's name and path
                            // and is no longer dirty. A later open of the same path then matches
                            // this tab.
                            viewModel.SelectedMaestroTab.Name = Path.GetFileName(fileName);
                            viewModel.SelectedMaestroTab.FilePath = fileName;
                            viewModel.SelectedMaestroTab.IsDirty = false;
                            viewModel.PathSimulationViewModel.PathSimulationFilterIndex = saveFileDialog.FilterIndex;
                        } 
                        else 
                        {
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ErrorMessage, false, "SaveFile", new string[0]);
                        }
                    }
                }
            }
        }
    }
}
