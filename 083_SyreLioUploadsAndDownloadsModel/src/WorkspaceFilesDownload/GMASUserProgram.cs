/*
 * A UserProgramBase with nothing added, built from the tool settings that UserProgramBase uses to
 * find project folders.
 */
using SyreLio.Settings.Model.ToolSettings;

namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload

{
    public class GMASUserProgram : UserProgramBase
    {
        #region Constructor
        public GMASUserProgram(ToolSettingsModel settingsModel)
            : base(settingsModel)
        {
        }
        #endregion 
    }
}
