/*
 * Clears the default-workspace entry in the file-location settings by setting it to null; Execute
 * does nothing else, so the settings are not saved here.
 */
using System;
using SyreLio.Controller.Action;
using SyreLio.Workspace.Action.Properties;
using SyreLio.Core.UI;
using SyreLio.Target.Model;
using SyreLio.Main.Model;
using SyreLio.Workspace.ViewModel;
using SyreLio.Workspace.Model;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace SyreLio.Workspace.Action
{
    public class DontUseWorkspaceAsDefaultAction : IActionBase
    {
        #region IActionBase Members

        public void Execute()
        {
            MainModel.Instance.SettingsModel.FileLocationsSettings.DefaultWorkspace = null;
        }
        #endregion
    }
}
