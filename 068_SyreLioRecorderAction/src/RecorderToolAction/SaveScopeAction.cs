/*
 * Saves the current scope recording in the format given by the extension the user picks. Execute
 * first decides whether automatic-trigger auto-save files exist for the selected target. If they
 * do, non-JPEG saves go to SaveAuto, which copies those .edv files into the chosen folder with
 * numbered suffixes. Otherwise Save dispatches on the extension: TXT, CSV or EDV data preparation,
 * an SDV action, or JPEG export. Failures are logged and shown through SendMessageAndLog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using SyreLio.Main.Model;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;
using DraleLix.Common.EASComponents.Recording;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class SaveScopeAction : IActionBaseExt<RecorderToolModel>
    {
        #region Static properties
        private static readonly ILog Log = LogManager.GetLogger(typeof(SaveScopeAction));
        #endregion Static properties

        #region Instance methods
        #region IAction implementation
        public void Execute(RecorderToolModel toolModel)
        {
            // Resolves to %LocalAppData%\SyreLio\Application Studio\GMASAutomaticFiles\<tool model
            // name>.
            string SavedAutoFilesFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                @"SyreLio\Application Studio\",
                "GMASAutomaticFiles",
                toolModel.Name);

            // Every condition must hold for auto mode. Short-circuit evaluation keeps each later
            // test from touching a null setup or trigger setup.
            bool IsAutoRecording = toolModel.CurrentRecordingSetup != null &&
                                   toolModel.CurrentRecordingSetup.TriggerSetup != null &&
                                   toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode == TriggerMode.Automatic &&
                                   toolModel.SelectedTarget != null &&
                                   Directory.Exists(SavedAutoFilesFolder);

            SaveFileDialog dlg = GetSaveFileDialog(toolModel, IsAutoRecording);

            List<string> autoFiles = null;
            string genralFilesName = "";
            if (IsAutoRecording)
            {
                // The prefix joins workspace and target names. For example, workspace "W" and
                // target "T" give "W_T_AutoSave_", so the search matches "W_T_AutoSave_*.edv".
                genralFilesName = MainModel.Instance.Workspace.Name + "_" + toolModel.SelectedTarget.Name + "_AutoSave_";
                string[] extfiles = Directory.GetFiles(SavedAutoFilesFolder, genralFilesName + "*.edv");
                // Files are sorted by the numeric index that GetAutoSaveFileIndex reads from each
                // name after the prefix.
                autoFiles = new List<string>(extfiles.OrderBy(o => SaveAutoRecordingUtils.GetAutoSaveFileIndex(o, genralFilesName)).ToList());

                int oldestAutoTimeStampIndex, newestAutoTimeStampIndex, newAutoTimeStampIndex;
                bool isTheSameTime;
                // Only the boolean result is used here; the timestamp indices and isTheSameTime
                // are out values that this method ignores. For example, 4 files with
                // needDeleteLastFile true give amountNeedToSave = 3.
                bool needDeleteLastFile = SaveAutoRecordingUtils.GetNeedDeleteLastFile(
                    toolModel, out oldestAutoTimeStampIndex, out newestAutoTimeStampIndex,
                    out newAutoTimeStampIndex, autoFiles.Count, out isTheSameTime);
                int amountNeedToSave = needDeleteLastFile ? autoFiles.Count - 1 : autoFiles.Count;
                // The name-collision handler is installed only when more than one file will be
                // saved. In that case SaveAuto writes numbered names instead of the exact chosen
                // name.
                if (amountNeedToSave > 1)
                {
                    // FileOk fires before the dialog closes, so setting args.Cancel keeps the
                    // dialog open for another name.
                    dlg.FileOk += delegate(object o, CancelEventArgs args)
                    {
                        string fullname = dlg.FileName;
                        string fileName = Path.GetFileName(fullname);
                        string path = Path.GetDirectoryName(dlg.FileName);

                        if (SaveAutoRecordingUtils.GetSameAutoFiles(fileName, path).Count != 0)
                        {
                            DialogResult result =
                                MessageBox.Show(
                                    Properties.Resources.Similar_file_name_exist_text,
                                    Properties.Resources.File_name_exist_title,
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                            if (result == DialogResult.No)
                            {
                                args.Cancel = true;
                                return;
                            }

                            // Existing files with similar names are deleted from the folder the user picked.
                            SaveAutoRecordingUtils.DeleteAuto(fileName, path);
                        }
                    };
                    // The built-in overwrite prompt is turned off because the handler above checks
                    // for collisions itself.
                    dlg.OverwritePrompt = false;
                }
            }

            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            toolModel.RecorderFolder = Path.GetDirectoryName(dlg.FileName);
            string filePath = dlg.FileName;
            string folderPath = Path.GetDirectoryName(filePath);

            // CheckPathExists is off in the dialog, so the folder is checked here; a root path
            // gives a null folder and skips the check.
            if (folderPath != null && !Directory.Exists(folderPath))
            {
                SendMessageAndLog(Properties.Resources.Save_Scope_Action, Properties.Resources.Invalid_path_, null, false);
                return;
            }

            toolModel.RecorderFolder = folderPath;

            if (Path.GetExtension(filePath).ToLower() == ".sdv")
            {
                // The limit counts signals across all charts. For example, charts with 8 and 9
                // signals give 17, which is over 15, so an error is shown and nothing is saved.
                if (toolModel.DispData.ChartDataList.Values.Sum(item => item.SignalDisplayDataList.Count) > 15)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.File, false,
                                  "SaveSdvSignalsExceed", string.Empty);

                    return;
                }
            }

            // A JPEG always goes through Save, even in auto mode.
            if (IsAutoRecording && Path.GetExtension(filePath).ToLower() != ".jpg")
            {
                SaveAuto(toolModel, filePath, SavedAutoFilesFolder, autoFiles, genralFilesName);
            }
            else
            {
                Save(toolModel, filePath);
            }
        }

        private void Save(RecorderToolModel toolModel, string path)
        {
            try
            {
                // An extension that matches no case writes nothing, but ExtraInfo below is still
                // updated.
                switch (Path.GetExtension(path).ToLower())
                {
                    case ".txt":
                    case ".csv":
                    case ".edv":

                        // The repository instance is preferred; a new action is created only if
                        // the repository returns none. The prepare step runs on the same model
                        // before the item is dequeued.
                        IActionBaseExt<RecorderToolModel> prepareSaveScopeAction =
                            ActionsRepository.Instance.GetIAction(typeof(PrepareSaveScopeDataForEdvAction)) as IActionBaseExt<RecorderToolModel>;

                        if (prepareSaveScopeAction == null)
                        {
                            prepareSaveScopeAction = new PrepareSaveScopeDataForEdvAction();
                        }

                        prepareSaveScopeAction.Execute(toolModel);
                        new SaveRecording().Save(toolModel.RecordingDataModelQueue.Dequeue(), path);
                        break;

                    case ".sdv":
                        IActionBaseExt<Tuple<RecorderToolModel, string>> saveScopeAsSdvAction =
                            ActionsRepository.Instance.GetIAction(typeof(SaveScopeAsSdvAction)) as IActionBaseExt<Tuple<RecorderToolModel, string>>;
                        // This branch has no fallback instance, so if the repository returns none,
                        // nothing is written for .sdv.
                        if (saveScopeAsSdvAction != null)
                        {
                            saveScopeAsSdvAction.Execute(new Tuple<RecorderToolModel, string>(toolModel, path));
                        }

                        break;

                    case ".jpg":
                        SaveJpeg(toolModel, path);
                        break;
                }

                // Runs only when no exception was thrown. For example, C:\data\run.edv shows
                // "run.edv" with the full path as the tooltip.
                toolModel.ExtraInfo = path.Substring(path.LastIndexOf('\\') + 1);
                toolModel.ExtraInfoTooltip = path;
            }
            catch (Exception ex)
            {
                // Both branches log the exception, but only access-denied errors add its message
                // to the text shown to the user.
                if (ex is UnauthorizedAccessException)
                {
                    SendMessageAndLog(Properties.Resources.Save_Scope_Action, string.Empty, ex, true);
                }
                else
                {
                    SendMessageAndLog(Properties.Resources.Save_Scope_Action, string.Empty, ex, false);
                }
            }
        }

        private void SaveAuto(RecorderToolModel toolModel, string fileName, string rootFolder, List<String> files, string genralFilesName)
        {
            // Execute passes a list whenever it calls this method; a null list ends the method
            // without copying anything.
            if (files == null)
            {
                return;
            }

            string ext = Path.GetExtension(fileName);
            // The copy list depends on the chosen extension.
            List<string> orderedFiles = SaveAutoRecordingUtils.OrderAutoFiles(toolModel, files, rootFolder, genralFilesName, ext);


            try
            {
                if (orderedFiles.Count > 1)
                {
                    // fileName holds the dialog's full path, so Path.Combine returns the rooted
                    // second argument unchanged. The first file gets the highest suffix; for
                    // example, 3 files and "run.edv" give run_3.edv, run_2.edv and run_1.edv. A
                    // path without a dot makes LastIndexOf return -1, Insert throws, and the catch
                    // handles it.
                    for (int i = 0; i < orderedFiles.Count; i++)
                    {
                        string fileNameToSave = Path.Combine(toolModel.RecorderFolder,
                                                             fileName.Insert(fileName.LastIndexOf("."),
                                                                             "_" + (orderedFiles.Count - i)));
                        // Existing destination files are overwritten without a prompt.
                        File.Copy(orderedFiles[i], fileNameToSave, true);
                    }
                }
                else if (orderedFiles.Count == 1)
                {
                    string fileNameToSave = Path.Combine(toolModel.RecorderFolder, fileName);
                    File.Copy(orderedFiles[0], fileNameToSave, true);
                }
            }
            catch (Exception ex)
            {
                // The exception message is shown to the user only for access-denied errors; the
                // return skips the IsFirstSave reset and temp-file cleanup.
                SendMessageAndLog(Properties.Resources.Save_Scope_Action, string.Empty, ex, ex is UnauthorizedAccessException);
                return;
            }

            // Reached only after every copy succeeds.
            SaveAutoRecordingUtils.IsFirstSave = false;
            // Temporary files are removed for every extension except .edv.
            if (ext.ToLower() != ".edv")
            {
                SaveAutoRecordingUtils.DeleteTempFiles(genralFilesName, rootFolder, ext);
            }
        }

        private void SaveJpeg(RecorderToolModel toolModel, string path)
        {
            toolModel.SaveAsJpeg(path);
        }

        #endregion IAction implementation

        [ExcludeFromCodeCoverage]
        private SaveFileDialog GetSaveFileDialog(RecorderToolModel toolModel, bool IsAutoSave)
        {
            // A null or empty folder lets the dialog choose its own starting folder.
            string folderPath = toolModel.RecorderFolder;

            var saveFileDialog = new SaveFileDialog
            {
                Filter = IsAutoSave ? Properties.Resources.Recorder_Filter_Auto_File_Save : Properties.Resources.Recorder_Filter_File_Save,
                Title = @"Save Scope",
                DefaultExt = @"edv",
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = false,
                InitialDirectory = folderPath
            };

            return saveFileDialog;
        }

        private void SendMessageAndLog(string caption, string text, Exception ex, bool showException)
        {
            // The exception, which may be null, is passed to the log together with the joined
            // caption and text.
            Log.Error(caption + text, ex);
            // The exception message is appended only when showException is true and an exception
            // was given. For example, "" plus " Access denied" gives " Access denied".
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.File, true, "saveScopeGeneral",
                                                              text + (showException && ex != null ? " " + ex.Message : string.Empty));
        }

        public void Execute()
        {

        }
        #endregion Instance methods
    }
}
