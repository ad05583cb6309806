/*
 * Starts a new, empty workspace file after the user has dealt with the current one. Execute checks
 * that the workspace may be replaced, asks before dropping live device connections, disconnects
 * them, offers to save unsaved changes, and then shows the create-environment dialog seeded with
 * the configured workspaces folder. The dialog raises OnCreateEnvironment, which builds the file
 * path, creates the file when it is missing and clears the in-memory targets. It then points the
 * shared workspace at the new file and runs the default-workspace, save and settings actions in
 * that order. The handler is attached only while the dialog is shown.
 */
using System;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Workspace.Action.Properties;
using SyreLio.Core.UI;
using DynamicDialog = SyreLio.Core.UI.DynamicDialog;
using System.Windows.Forms;
using SyreLio.Target.Model;
using SyreLio.Main.Model;
using SyreLio.Core.UI.WPF.CreateEnvironmentDialog;
using SyreLio.Core.UI.WPF;
using System.IO;
using SyreLio.Workspace.Model;
using SyreLio.ErrorProcessing;
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Model;

namespace SyreLio.Workspace.Action
{
    public class CreateWorkspaceAction : IActionBase
    {
        #region Subtypes
        private static readonly ILog log = LogManager.GetLogger(typeof(CreateWorkspaceAction));
        #endregion

        #region IActionBase Members

        public void Execute()
        {
            log.Debug("Inside CreateWorkspaceAction.Execute");

            if (!MainModel.Instance.Workspace.IsWorkspaceCanBeReplaced())
            {
                return;
            }

            bool connected = false;

            // The targets are copied to a list once, and the same snapshot is used both to detect
            // connections and to disconnect them.
            var targets = MainModel.Instance.Workspace.Targets.ToList();
            foreach (var model in targets)
            {
                if (model.Connected)
                {
                    connected = true;
                    break;
                }
            }

            if (connected)
            {
                DialogResult dlgRes =
                DynamicDialog.MessagePanel.ShowMessagePanel(Resources.NewWorkspace,
                                                            Resources.ThereAreConnectedDevices,
                                                            MessageBoxButtons.YesNo,
                                                            MessageBoxIcon.Question);

                // Any answer other than Yes leaves the workspace and its connections untouched.
                if (dlgRes != DialogResult.Yes)
                {
                    return;
                }
            }

            // This is reached either with no connected targets or after the user agreed, so every
            // connected target is disconnected before the workspace is replaced.
            foreach (var model in targets)
            {
                if (model.Connected)
                    model.Disconnect();
            }

            if (MainModel.Instance.Workspace.Changed)
            {
                DialogResult dlgRes = DynamicDialog.MessagePanel.ShowQuestionMessagePanel(Resources.NewWorkspace, Resources.DoYouWantToSaveWorkspace, MessageBoxButtons.YesNoCancel);
                // Yes saves first, using the plain save when the workspace already has a file path
                // and save-as when it has none. No discards the changes and carries on. Cancel
                // stops the whole action.
                if (dlgRes == DialogResult.Yes)
                {
                    if (!string.IsNullOrEmpty(MainModel.Instance.Workspace.Path))
                    {
                        IActionBase action = ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceAction));
                        action.Execute();
                    }
                    else
                    {
                        IActionBase action = ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceAsAction));
                        action.Execute();
                    }
                }
                else if (dlgRes == DialogResult.Cancel)
                {
                    return;
                }
            }

            // Stays empty unless the configured workspaces folder is set and exists. Any exception
            // while reading the settings is swallowed and leaves the dialog without a default
            // folder.
            string defaultDir = string.Empty;
            try
            {
                string eLastDir = EASApplicationContext.Instance.CurrentSettingsModel.UserFilesSettings.WorkspacesFolder;
                if (!string.IsNullOrEmpty(eLastDir) && (Directory.Exists(eLastDir)))
                {
                    defaultDir = eLastDir;
                }

            }
            catch
            {

            }

            CreateEnvironmentDialogViewModel dlg = new CreateEnvironmentDialogViewModel(Resources.NewWorkspace, Resources.CreateTitle,
                                                                    Resources.LocationTitle, Resources.WorkspaceNameTitle, defaultDir, true);
            dlg.OnCreateEnvironment += new CreateEnvironmentHandler(OnCreateEnvironment);
            CreateEnvironment.ShowDialog(dlg);

            // Removing a newly built delegate works because delegates compare equal by target and
            // method, so the handler is detached once the modal dialog returns.
            dlg.OnCreateEnvironment -= new CreateEnvironmentHandler(OnCreateEnvironment);

        }

        /// <summary>
        /// Sets eventArgs.Cancel only when the workspace file cannot be created.
        /// </summary>
        void OnCreateEnvironment(object sender, CreateEnvironmentEventArgs eventArgs)
        {
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

            string ResultDir = eventArgs.CreateEnvironmentModel.Folder;

            if (!Directory.Exists(ResultDir))
                Directory.CreateDirectory(ResultDir);

            string evName = eventArgs.CreateEnvironmentModel.Name;
            // Example: folder C:\WS with name Line1 gives C:\WS\Line1.GallerexWS.
            string LogFileFullName = ResultDir + "\\" + evName + ".GallerexWS";

            // If the user answers Yes, the existing file is kept rather than recreated, because
            // the creation step below runs only for a missing file.
            if (File.Exists(LogFileFullName))
            {
                DialogResult dlgRes = DynamicDialog.MessagePanel.ShowQuestionMessagePanel(Resources.FileExistsMessageTitle,
                                                                                      string.Format(Resources.FileExistsMessage, evName),
                                                                                      MessageBoxButtons.YesNo);
                if (dlgRes == DialogResult.No)
                {
                    System.Windows.Forms.Cursor.Current = Cursors.Default;
                    return;
                }
            }
            // The in-memory workspace is marked unloaded and emptied of targets before its path
            // changes.
            MainModel.Instance.Workspace.Loaded = false;
            MainModel.Instance.Workspace.RemoveAllTargets();
            if (!File.Exists(LogFileFullName))
            {
                try
                {
                    FileStream fs = File.Create(LogFileFullName);
                    fs.Close();
                }
                catch (Exception ex)
                {
                    log.Fatal("Cannont load workspace. ex= " + ex);
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ERR_FATAL, true, "HandlingException", new string[] { ex.Message });
                    eventArgs.Cancel = true;
                    return;
                }
            }

            // From here the shared workspace refers to the new file. It is marked unchanged and
            // loaded before SaveWorkspaceAction runs, and the settings are saved last.
            MainModel.Instance.Workspace.Path = LogFileFullName;
            IActionBase action = ActionsRepository.Instance.GetIAction(typeof(UseWorkspaceAsDefaultAction));
            action.Execute();
            MainModel.Instance.Workspace.Changed = false;
            MainModel.Instance.Workspace.Loaded = true;
            action = ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceAction));
            action.Execute();
            action = ActionsRepository.Instance.GetIAction(typeof(SaveSettingsAction));
            action.Execute();

            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }
        #endregion
    }
}
