/*
 * Writes a recording setup to RecorderSetup.xml under Targets\<target name>\Recorder, next to the
 * workspace file, and creates that folder if needed. A null setup or a setup without a target is
 * skipped silently. An access-denied failure marks the workspace as not writable, and every other
 * exception is swallowed.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Recorder.Model.Setup;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class SaveRecordingSetupForCurrentTarget : IActionBaseExt<RecordingSetup>
    {
        #region Instance methods

        #region IAction implementation
        public void Execute(RecordingSetup recordingSetup)
        {
            if (recordingSetup != null && recordingSetup.Target != null)
            {
                try
                {
                    string targetName = recordingSetup.Target.Name;

                    // For example, a workspace path of C:\Work\ws.wsp and a target "T1" give
                    // C:\Work\Targets\T1\Recorder.
                    string contextFolder = Path.Combine(Path.GetDirectoryName(MainModel.GetInstance().Workspace.Path), "Targets", targetName, "Recorder");
                    var xmlWriterSettings = new XmlWriterSettings
                    {
                        Indent = true,
                        NewLineHandling = NewLineHandling.Entitize,
                        NewLineOnAttributes = true,
                        OmitXmlDeclaration = true
                    };

                    // Directory.CreateDirectory also creates any missing parent folders, such as
                    // Targets and the target folder.
                    if (!Directory.Exists(contextFolder))
                    {
                        Directory.CreateDirectory(contextFolder);
                    }

                    var xDocument = new XDocument();

                    // When SaveRecorderSetUp returns false, any existing RecorderSetup.xml is left
                    // as it was.
                    if (new RecorderSaveUtils().SaveRecorderSetUp(recordingSetup, xDocument))
                    {
                        xDocument.Save(Path.Combine(contextFolder, "RecorderSetup.xml"));
                    }
                }
                catch (Exception ex)
                {
                    // Only access-denied errors leave a trace, through the workspace flag. Other
                    // errors pass with no log or message.
                    if (ex is UnauthorizedAccessException)
                    {
                        MainModel.Instance.Workspace.IsWorkspaceDirectoryWritable = false;
                    }
                }
            }
        }

        public void Execute()
        {
        }
        #endregion IAction implementation

        #endregion Instance methods
    }
}
