/*
 * Writes the main model's current target selection as XML to SelectionsTarget.xml in the workspace
 * file's folder, the file that LoadSelectionsTargetAction reads back. Nothing is written when
 * there is no workspace or its path is blank, and write errors are shown to the user as a warning
 * panel.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Main.Model;
using SyreLio.Workspace.Action.Properties;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;

namespace SyreLio.Workspace.Action
{
    public class SaveTargetSelectionAction : IActionBase
    {
        private const string SELECTIONS_TARGET_FILE_NAME = "SelectionsTarget.xml";

        public void Execute()
        {
            var workspace = MainModel.Instance.Workspace;

            if (workspace == null || String.IsNullOrWhiteSpace(workspace.Path))
                return;

            string fullPath = Path.GetDirectoryName(MainModel.Instance.Workspace.Path) + "\\" + SELECTIONS_TARGET_FILE_NAME;

            try
            {
                // XmlWriter.Create replaces any existing file at this path.
                using (XmlWriter writer = XmlWriter.Create(fullPath))
                {
                    XmlSerializer x = new XmlSerializer(MainModel.Instance.TargetSelection.GetType());
                    x.Serialize(writer, MainModel.Instance.TargetSelection);
                    writer.Close();
                }
            }
            catch (Exception exp)
            {
                MessagePanel.ShowWarningMessagePanel(Resources.CannotLoadConfigurationFiles_ErrorTitle, exp.Message, MessageBoxButtons.OK);
            }
        }
    }
}
