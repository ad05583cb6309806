/*
 * Saves the selected target's recording setup to a user-chosen XML file. Execute checks that a
 * target is selected and has a setup. It then opens the dialog from GetSaveFileDialog and checks
 * the chosen folder. That folder is remembered as the start folder for later dialogs, and the file
 * is written only if RecorderSaveUtils fills the document successfully. Each failure path reports
 * through SendMessageAndLog, which both logs the error and shows it to the user.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Saving the recorder configuration of current target.
    /// </summary>
    public class SaveRecorderConfiguratonAction : IActionBaseExt<RecorderToolModel>
    {

        #region Static properties

        /// <summary>
        /// Shared by all instances and used by the static SendMessageAndLog.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(SaveRecorderConfiguratonAction));

        #endregion Static properties
        
        #region Instance methods
        #region IAction implementation
        public void Execute(RecorderToolModel toolModel)
        {
            try
            {
                // With no selected target the method stops before any lookup or dialog.
                if (toolModel.SelectedTarget == null)
                {
                    SendMessageAndLog(Properties.Resources.Load_Recorder_Configuraton_Action, Properties.Resources.Please_select_target);
                    return;
                }

                // A lookup result of null gets its own message here; any exception the lookup
                // throws is handled by the catch below.
                RecordingSetup currentRecordingSetup = toolModel.RecordingSetups[toolModel.SelectedTarget];
                if (currentRecordingSetup == null)
                {
                    SendMessageAndLog(Properties.Resources.Save_Recorder_Configuraton_Action, Properties.Resources.Save_Recorder_Configuraton_Action);
                    return;
                }

                SaveFileDialog saveFileDialog = GetSaveFileDialog(toolModel);
                // Cancelling the dialog ends the action with no message and leaves
                // RecorderSettingsFolder unchanged.
                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                
                string filePath = saveFileDialog.FileName;
                string folderPath = Path.GetDirectoryName(filePath);

                // The dialog has CheckPathExists off, so the folder is checked here.
                // Path.GetDirectoryName returns null for a root path, and in that case the check
                // is skipped.
                if (folderPath != null && !Directory.Exists(folderPath))
                {
                    SendMessageAndLog(Properties.Resources.Save_Recorder_Configuraton_Action, Properties.Resources.Invalid_path_);
                    return;
                }

                // Set the recorder folder so the next the default for Load or Save dialog will be at the same folder.
                toolModel.RecorderSettingsFolder = folderPath;

                var xDocument = new XDocument();

                // When SaveRecorderSetUp returns false, no file is written and no message is
                // shown.
                if (new RecorderSaveUtils().SaveRecorderSetUp(currentRecordingSetup, xDocument))
                {
                    xDocument.Save(filePath);
                }
            }
            catch (Exception ex)
            {
                // Only access-denied failures show the exception text to the user. Every other
                // exception is shown with empty text, and only the caption is logged.
                if (ex is UnauthorizedAccessException)
                {
                    SendMessageAndLog(Properties.Resources.Save_Recorder_Configuraton_Action, ex.Message);
                }
                else
                {
                    SendMessageAndLog(Properties.Resources.Save_Recorder_Configuraton_Action, string.Empty);
                }
            }
        }

        public void Execute()
        {

        }
        #endregion IAction implementation

        /// <summary>
        /// Gets the save file dialog.
        /// </summary>
        public SaveFileDialog GetSaveFileDialog(RecorderToolModel toolModel)
        {
            // When this is null or empty, the dialog chooses its own starting folder.
            string folderPath = toolModel.RecorderSettingsFolder;

            string fileFilter = Properties.Resources.Recorder_Configuration_file;
            // GMAS mode replaces the standard file filter with the GMAS one; every other dialog
            // setting stays the same.
            if (toolModel.IsGmas)
            {
                fileFilter = Properties.Resources.Gmas_Recorder_Configuration_file;
            }

            // CheckPathExists is false, so a missing folder reaches Execute, which reports it
            // there.
            var saveFileDialog = new SaveFileDialog
            {
                Filter = fileFilter,
                Title = Properties.Resources.Save_Recorder_Configuraton_Title,
                DefaultExt = ".GallerexWS",
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = false,
                InitialDirectory = folderPath
            };

            return saveFileDialog;
        }

        /// <summary>
        /// Send message and log.
        /// </summary>
        public static void SendMessageAndLog(string caption, string text)
        {
            // Caption and text are joined with no separator, so the logged line reads
            // "CaptionText".
            Log.Error(caption + text);
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.File, true, "saveConfigurationGeneral", text);
        }

        #endregion Instance methods
    }
}
