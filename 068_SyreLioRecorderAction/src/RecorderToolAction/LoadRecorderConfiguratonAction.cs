/*
 * Lets the user choose a recorder configuration file and loads it into the tool model, building on
 * LoadRecordingSetupForCurrentTarget. Execute needs a selected target, shows the dialog from
 * GetOpenFileDialog, rejects a missing file and remembers the chosen folder in
 * RecorderSettingsFolder for the next dialog. The file is parsed with RecorderXmlWrapper, whose
 * IsNewVersion flag picks the loader. New files go through the inherited LoadRecordingSetup. Old
 * ones go through LoadRecorderOldConfiguratonAction into a fresh RecordingSetup, which
 * LoadRecordingSetupCore then applies. AdjustSetup follows either loader.
 */
using System;
using System.IO;
using System.Windows.Forms;
using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using SyreLio.Recorder.Action;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;
using System.Xml;
using Common.Logging;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Loads a recoder setup.
    /// </summary>
    public class LoadRecorderConfiguratonAction : LoadRecordingSetupForCurrentTarget
    {
        /// <summary>
        /// Logger for this class, used by SendMessageAndLog and by Execute to note which file
        /// format is being loaded.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(LoadRecorderConfiguratonAction));

        #region IActionBaseExt<RecorderToolModel,IRecorderSettings> Members

        /// <summary>
        /// This function is not supported
        /// </summary>
        public void Execute()
        {
            //Nothing to do intentionally
        }
        #endregion

        /// <summary>
        /// This function is used to log an error and show it to the user
        /// </summary>
        /// <param name="caption">the caption of the load file window</param>
        /// <param name="text">The error message text</param>
        /// <param name="ex">the exception catched</param>
        public static void SendMessageAndLog(string caption, string text, Exception ex)
        {
            // Caption and text are joined with no separator in the log entry. The user sees only
            // the text followed by the exception message.
            Log.Error(caption + text, ex);
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "loadRecorderConfiguration", new[] { text + " " + ex.Message });
        }

        /// <summary>
        /// This function is used to load the user recorder setup
        /// </summary>
        /// <param name="toolModel">The Recorder tool model</param>
        public void Execute(RecorderToolModel toolModel)
        {
            // Problems found before parsing are reported through the two-argument helper of
            // SaveRecorderConfiguratonAction, not through this class's SendMessageAndLog.
            if (toolModel.SelectedTarget == null)
            {
                SaveRecorderConfiguratonAction.SendMessageAndLog(Properties.Resources.Load_Recorder_Configuraton_Action,
                    Properties.Resources.Please_select_target);
                return;
            }

            var myFileDialog = GetOpenFileDialog(toolModel);

            if (myFileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            string fileName = myFileDialog.FileName;

            // The dialog does not check that the file exists, so this test is what rejects a typed
            // name that matches no file.
            if (!File.Exists(fileName))
            {
                SaveRecorderConfiguratonAction.SendMessageAndLog(Properties.Resources.Load_Recorder_Configuraton_Action,
                    Properties.Resources.Invalid_path_);
                return;
            }

            toolModel.RecorderSettingsFolder = Path.GetDirectoryName(myFileDialog.FileName);

            try
            {
                var xDoc = new RecorderXmlWrapper();
                // The resolver is cleared before Load, so no XmlResolver is available while the
                // file is parsed.
                xDoc.XmlResolver = null;

                xDoc.Load(fileName);

                if (xDoc.IsNewVersion)
                {
                    Log.Info(@"Loading new version RecorderConfiguraton");
                    LoadRecordingSetup(toolModel, fileName);
                    AdjustSetup(toolModel);
                }
                else
                {
                    Log.Info(@"Loading old version RecorderConfiguraton");

                    var recordingSetup = new RecordingSetup();

                    var initRecorderToolAction__ = ActionsRepository.Instance.GetIAction(typeof(LoadRecorderOldConfiguratonAction)) as IActionBaseExt<Tuple<RecorderToolModel, string, RecordingSetup>>;
                    if (initRecorderToolAction__ != null)
                    {
                        initRecorderToolAction__.Execute(new Tuple<RecorderToolModel, string, RecordingSetup>(toolModel, fileName, recordingSetup));
                    }
                    LoadRecordingSetupCore(toolModel, recordingSetup);
                    AdjustSetup(toolModel);

                    // The length is taken from LengthBuffer at the duration index recorded while
                    // loading, after the setup has already been applied and adjusted.
                    recordingSetup.RecordingLength = recordingSetup.LengthBuffer[recordingSetup.loadingFileRecordingDurationIndex];
                }
            }
            catch (Exception ex)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(
                    MessageCategoryEnum.Error, true,
                    "LoadRecordingSetup", new[] { ex.Message });

            }

        }


        /// <summary>
        /// This function is used to Get the Open File Dialog
        /// </summary>
        /// <param name="toolModel">The recorder tool model</param>
        /// <returns>Returns the open file dialog</returns>
        public OpenFileDialog GetOpenFileDialog(RecorderToolModel toolModel)
        {
            // Starts in the last folder used, and GMAS tools get their own filter text. DefaultExt
            // with AddExtension appends .GallerexWS to a name typed without an extension, and
            // CheckFileExists is off. The dialog is created but not shown here.
            string strPath = toolModel.RecorderSettingsFolder;

            string filterStr = Properties.Resources.Recorder_Configuration_file;

            if (toolModel.IsGmas)
            {
                filterStr = Properties.Resources.Gmas_Recorder_Configuration_file;
            }

            var myFileDialog = new OpenFileDialog
                                {
                                    Filter = filterStr,
                                    Title = Properties.Resources.Load_Recorder_Configuraton_Title,
                                    DefaultExt = ".GallerexWS",
                                    AddExtension = true,
                                    CheckFileExists = false,
                                    CheckPathExists = false,
                                    InitialDirectory = strPath

                                };

            return myFileDialog;
        }
    }
}
