/*
 * Lets the user pick a path-simulation file and loads it as a table, asking first when that file
 * is already open. Execute shows the file dialog and looks up an open table with the same path
 * through GetTableModelByPath. If the table is unchanged on disk, or the user declines to reload,
 * it stops. Otherwise it hands the file to a LoadPathEditorFile command run through a
 * LoadingControl. The chosen folder and filter index are written back to the settings and the
 * path-simulation view model, so the next dialog opens with them.
 */
using System.Windows.Forms;
using SyreLio.ErrorProcessing;
using SyreLio.PathEditor.Model;
using SyreLio.Core.UI.WPF;
using SyreLio.Core.UI.WPF.LoadingControls;
using SyreLio.PathEditor.ViewModel.Properties;
using System.IO;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.Base.Utils;

namespace SyreLio.PathEditor.ViewModel.Commands
{
    /// <summary>
    /// Open an existing Path Editor file inside the MAESTRO Path Editor tool
    /// </summary>
    public class OpenPathEditorFile : CommandImpl
    {
        /// <summary>
        /// Determine if a command can execute
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Executes the Open MAESTRO Path Editor File command.
        /// </summary>
        /// <param name="parameter">Parameter for Open MAESTRO Path Editor File command.</param>
        public override void Execute(object parameter)
        {
            PathEditorToolViewModel viewModel = parameter as PathEditorToolViewModel;
            if (viewModel == null)
            {
                return;
            }

            // Without a selected target the command does nothing, not even showing the dialog.
            if (viewModel.SelectedTarget != null)
            {
                // The filter index and start folder come from the last open or save, so the dialog
                // reopens where the user last worked.
                OpenFileDialog openFileDialog = new OpenFileDialog { Filter = Resources.PathSimulationSettingsDialogFilter,
                    FilterIndex = viewModel.PathSimulationViewModel.PathSimulationFilterIndex, InitialDirectory = viewModel.SettingsModel.LoadSavePath };

                openFileDialog.CheckFileExists = true;
                openFileDialog.Title = Resources.PathSimulationSettingsDialogTitle;
                DialogResult result = openFileDialog.ShowDialog();
                string fileToOpen = openFileDialog.FileName;

                PathSimulTableEditingModel existingTable;
                if (result == DialogResult.OK)
                {
                    // Paths are compared as exact strings, so the same file reached through a path
                    // spelled with different letter case counts as a new table.
                    existingTable = GetTableModelByPath(viewModel.Model, openFileDialog.FileName);
                    if (existingTable != null)
                    {
                        viewModel.Model.SelectedTable = existingTable;

                        // A table with no unsaved edits is only reloaded if the file on disk has
                        // changed since it was loaded.
                        if (!existingTable.IsDirty)
                        {
                            if (File.GetLastWriteTime(fileToOpen).Equals(existingTable.LastModifiedDateTime))
                            {
                                //nothing changed
                                return;
                            }

                            //Ask user if he wants a reload
                            if (MessagePanel.ShowWarningMessagePanel(Resources.ReloadFileWarningTitle,
                                    Resources.FileHadBeenModifiedOutsideEASWarningText, MessageBoxButtons.YesNo) ==
                                DialogResult.No)
                            {
                                // Declining the reload marks the table dirty, so the next open of
                                // this file takes the discard-changes prompt instead of comparing
                                // file times again.
                                existingTable.IsDirty = true;
                                return;
                            }
                        }
                        else
                        {
                            //Ask user to overwrite user changes in eas
                            if (MessagePanel.ShowWarningMessagePanel(Resources.ReloadFileWarningTitle,
                                    Resources.ReloadingFileWillDiscardTheChangesWarningText, MessageBoxButtons.YesNo) ==
                                DialogResult.No)
                            {
                                return;
                            }
                        }
                    }

                    // Loading goes through a LoadingControl that runs the command while a loading
                    // text is shown.
                    LoadingControl loadingControl = new LoadingControl
                                                        {
                                                            LoadingText = Resources.LoadingText, 
                                                        };

                    // UserAction is set to true and the original parameter is passed on, so the
                    // load command's Execute receives the same PathEditorToolViewModel.
                    LoadPathEditorFile command = new LoadPathEditorFile { FilePath = fileToOpen, UserAction = true };
                    loadingControl.Command = command;
                    loadingControl.CommandParameter = parameter;
                    loadingControl.StartLoading(false);
                    // These settings are updated after StartLoading returns, whatever the outcome
                    // of the load.
                    viewModel.SettingsModel.LoadSavePath = Path.GetDirectoryName(fileToOpen);
                    viewModel.PathSimulationViewModel.PathSimulationFilterIndex = openFileDialog.FilterIndex;
                }
            }
        }

        /// <summary>
        /// find if table with given path has already been opened
        /// </summary>
        /// <returns>a pointer to the table is it exists, else null</returns>
        public PathSimulTableEditingModel GetTableModelByPath(MaestroPathEditorModel mainModel, string path)
        {
            if (mainModel != null)
            {
                // Returns at the first table whose FilePath matches. If that table is not a
                // PathSimulTableEditingModel, the cast yields null and no later table is checked.
                foreach (TableEditingBaseModel model in mainModel.TablesList)
                {
                    if (model != null)
                    {
                        if (model.FilePath == path)
                        {
                            return model as PathSimulTableEditingModel;
                        }
                    }
                }
            }

            return null;
        }
    }
}
