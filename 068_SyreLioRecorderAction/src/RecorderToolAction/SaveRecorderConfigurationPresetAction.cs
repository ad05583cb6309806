/*
 * Saves the selected target's recording setup as an XML preset file. It checks that a target is
 * chosen and has a setup, has RecorderSaveUtils fill an XDocument, and writes the document to the
 * given path only when that succeeds. Each failure logs and shows an error, then stops without
 * writing.
 */
using System;
using System.Xml.Linq;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using SyreLio.Recorder.Action.Properties;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class SaveRecorderConfigurationPresetAction : IActionBaseExt<Tuple<RecorderToolModel, string>>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SaveRecorderConfigurationPresetAction));

        public void Execute(Tuple<RecorderToolModel, string> pair)
        {
            RecorderToolModel toolModel = pair.Item1;
            string fileName = pair.Item2;

            if (toolModel.SelectedTarget == null)
            {
                SendMessageAndLog(Resources.Load_Recorder_Configuraton_Action, Resources.Please_select_target);
                return;
            }

            // The setup is looked up by the selected target itself; a null entry aborts, with the
            // same resource used as both caption and text.
            RecordingSetup recSetup = toolModel.RecordingSetups[toolModel.SelectedTarget];
            if (recSetup == null)
            {
                SendMessageAndLog(Resources.Save_Recorder_Configuraton_Action, Resources.Save_Recorder_Configuraton_Action);
                return;
            }
            XDocument recSetupInDoc = new XDocument();
            RecorderSaveUtils rsu = new RecorderSaveUtils();
            bool isSaving = rsu.SaveRecorderSetUp(recSetup, recSetupInDoc);

            if (!isSaving)
            {
                SendMessageAndLog(Resources.Save_Recorder_Configuraton_Action, Resources.Save_RecorderConfiguraton_Failed_Txt);
                return;
            }

            // XDocument.Save overwrites any existing file at fileName.
            recSetupInDoc.Save(fileName);
        }

        public void Execute() { }

        /// <summary>
        /// The log entry joins caption and text with no separator, while the message shown to the
        /// user carries only text, under the key saveConfigurationGeneral.
        /// </summary>
        public static void SendMessageAndLog(string caption, string text)
        {
            Log.Error(caption + text);
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.General,
                true,
                "saveConfigurationGeneral",
                text);
        }
    }
}
