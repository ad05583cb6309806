/*
 * Saves the selected tab of a path editor view model to disk. If the tab has no file path yet, a
 * save dialog asks for one, and the chosen directory, file name and path are stored on the
 * settings and the tab before the write. Otherwise the tab's existing path is reused. The
 * extension picks the writer: ".xlsx" goes to SaveXlsx, and anything else goes to
 * SavePathSimulationFile. A confirmed save clears the tab's dirty flag; a failed save or any
 * exception shows the same save-failure message, and exceptions are also logged with the target
 * path.
 */
using System;
using System.Linq;
using SyreLio.Core.UI.WPF;
using System.IO;
using System.Windows.Forms;
using SyreLio.PathEditor.Model;
using SyreLio.PathEditor.ViewModel.Properties;
using SyreLio.Core.UI.WPF.TableEditor;
using Common.Logging;
using SyreLio.ErrorProcessing;

namespace SyreLio.PathEditor.ViewModel.Commands
{
    public class SavePathEditorFile : CommandImpl
    {
        /// <summary>
        /// A single logger shared by all instances, used only when an exception is caught.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(SavePathEditorFile));

        /// <summary>
        /// Returns true only when the parameter is a PathEditorToolViewModel whose Model and
        /// Model.SelectedTable are both non-null; any other parameter, including null, gives false.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            var vm = parameter as PathEditorToolViewModel;
            if(vm != null && 
                vm.Model != null && 
                vm.Model.SelectedTable != null)
            {
                return true;
            }

            return false;
        }

        public override void Execute(object parameter)
        {
            // Execute repeats the same check, so a call with an unsuitable parameter does nothing
            // instead of throwing.
            if(CanExecute(parameter))
            {
                var pathEditor = parameter as PathEditorToolViewModel;

                // Declared outside the try so the catch can log it; it is still empty if the
                // failure happens before a path is known.
                var filepath = string.Empty;

                try
                {
                    // Check whether there is a path from which the file is opened
                    if(string.IsNullOrEmpty(pathEditor.SelectedMaestroTab.FilePath))
                    {
                        //Display standard save file dialog
                        var saveFileDlg = new SaveFileDialog()
                        {
                            Filter = Resources.PathSimulationSettingsDialogFilter,
                            FilterIndex = 1,
                            InitialDirectory = pathEditor.SettingsModel.LoadSavePath,
                            FileName = pathEditor.SelectedMaestroTab.Name
                        };

                        // ShowDialog blocks until the user closes the dialog.
                        var dlgRes = saveFileDlg.ShowDialog();

                        //Secure that we have here a valid path
                        if(dlgRes == DialogResult.OK)
                        {
                            filepath = saveFileDlg.FileName;

                            //Init Path Editor settings
                            pathEditor.SettingsModel.LoadSavePath = Path.GetDirectoryName(filepath);
                            // Name takes the file name with its extension. For example, choosing
                            // C:\Paths\run1.xlsx sets LoadSavePath to C:\Paths and Name to
                            // run1.xlsx. These values are set before the write, so they stay even
                            // if the save then fails.
                            pathEditor.SelectedMaestroTab.Name = Path.GetFileName(filepath);
                            pathEditor.SelectedMaestroTab.FilePath = filepath;
                        }
                        else
                        {
                            return; //User canceled
                        }
                    }
                    else
                    {
                        filepath = pathEditor.SelectedMaestroTab.FilePath; //Init filepath from open file
                    }

                    bool isGoodSave = false;
                    // The comparison ignores case, so a path ending in ".XLSX" is also saved as a
                    // spreadsheet.
                    if(string.Equals(Path.GetExtension(filepath), ".xlsx", StringComparison.OrdinalIgnoreCase))
                    {
                        string errMessage;
                        // Success here is judged only from errMessage: a null or empty message
                        // after SaveXlsx counts as a good save.
                        new SavePathSimulationUtils().SaveXlsx(filepath, pathEditor, out errMessage);
                        isGoodSave = string.IsNullOrEmpty(errMessage); // IsSuccessful
                    }
                    else
                    {
                        // Any other extension, including none, is written by
                        // SavePathSimulationFile, and its boolean result is taken as the outcome.
                        isGoodSave = new SavePathSimulationUtils().SavePathSimulationFile(pathEditor.SelectedMaestroTab, filepath);
                    }

                    if(isGoodSave)
                    {
                        // Only a confirmed save clears the dirty flag, so a failed save leaves the
                        // tab marked as changed.
                        pathEditor.SelectedMaestroTab.IsDirty = false;
                    }
                    else
                    {
                        // Uses the same message category as the catch block, so the user sees one
                        // kind of error however the save failed.
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.PATHEDITOR_FAILED_TO_SAVE_FILE, false, "SaveFile");                        
                    }
                }
                catch(Exception ex)
                {
                    // The logged path is empty when the exception occurs before a path has been
                    // chosen.
                    log.Error(string.Format("Fail to SavePathEditor in path {0}", filepath), ex);
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.PATHEDITOR_FAILED_TO_SAVE_FILE, false, "SaveFile");
                }
            }
        }
    }
}
