/*
 * Lets the user pick another workspace file and loads it in place of the current one. Execute runs
 * the same replace check and connected-device prompt as creating a workspace. It then either saves
 * unsaved changes, discards them along with their backup, or, when nothing changed, saves the
 * target selection. After the file dialog it records the chosen file as PathToLoad, removes the
 * backup beside the current workspace, runs LoadWorkspaceAction inside a LoadingControl and
 * finally saves the settings. GetOpenFileDialog builds the workspace file dialog used here.
 */
using System;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Workspace.Action.Properties;
using SyreLio.Core.UI;
using DynamicDialog = SyreLio.Core.UI.DynamicDialog;
using System.Windows.Forms;
using System.IO;
using SyreLio.Target.Model;
using SyreLio.Main.Model;
using SyreLio.Workspace.ViewModel;
using SyreLio.Core.UI.WPF.LoadingControls;
using SyreLio.Workspace.Model;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using Common.Logging;
using System.Windows.Controls;
using SyreLio.Core.UI.WPF;


namespace SyreLio.Workspace.Action
{
    public class OpenWorkspaceAction : IActionBase
    {
        #region Subtypes
        private static readonly ILog log = LogManager.GetLogger(typeof(OpenWorkspaceAction));
        #endregion

        #region IActionBase Members

        public void Execute()
        {
            log.Debug("Inside OpenWorkspaceAction.Execute");

            WorkspaceModel workspace = MainModel.Instance.Workspace;

            if (!workspace.IsWorkspaceCanBeReplaced())
            {
                return;
            }

            bool connected = false;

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

                // Declining keeps the current workspace and its connections as they are.
                if (dlgRes != DialogResult.Yes)
                {
                    return;
                }
            }

            foreach (var model in targets)
            {
                if (model.Connected)
                   model.Disconnect();
            }

            if (workspace.Changed)
            {
                DialogResult dlgRes = DynamicDialog.MessagePanel.ShowMessagePanel(Resources.SaveWorkspace,
                                                                                   Resources.DoYoyWantTOSaveWorkspace,
                                                                                   MessageBoxButtons.YesNoCancel,
                                                                                   MessageBoxIcon.Question);

                // Yes always uses the plain save, never save-as. No deletes the workspace backup
                // before continuing. Cancel ends the action before any file dialog opens.
                switch (dlgRes)
                {
                    case DialogResult.Yes:
                        IActionBase action = ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceAction));
                        action.Execute();
                        break;
                    case DialogResult.Cancel:
                        return;
                    case DialogResult.No:
                        MainModel.Instance.Workspace.DeleteWorkspaceBackupFile();
                        break;
                }
            }
            else
            {
                // With no unsaved changes, only the target selection is saved before switching.
                var action = ActionsRepository.Instance.GetIAction(typeof(SaveTargetSelectionAction));
                action.Execute();
            }

            using (OpenFileDialog openFileDlg = GetOpenFileDialog())
            {
                openFileDlg.InitialDirectory = workspace.SettingsModel.LoadSavePath;

                if (openFileDlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // PathToLoad is the input that LoadWorkspaceAction reads, while Path still names
                // the current workspace until that load succeeds.
                workspace.PathToLoad = openFileDlg.FileName;

                try
                {
                    // The backup is looked up beside the current workspace, not the chosen file.
                    // When both are in the same folder, for example C:\WS, removing it here means
                    // LoadWorkspaceAction finds no backup to offer. Any exception, such as one
                    // from an empty Path, is logged and the open goes on.
                    string backupFile = Path.Combine(Path.GetDirectoryName(workspace.Path), "_workspace.bak");
                    if (File.Exists(backupFile))
                    {
                        FileSystemUtil.SetAttributes(backupFile, FileAttributes.Normal);
                        FileSystemUtil.Delete(Path.Combine(Path.GetDirectoryName(workspace.Path), "_workspace.bak"));
                    }
                }
                catch (Exception e)
                {
                    log.Error(string.Format("exception in delete eBackupFile ex= {0}", e));
                }

                // The load action is taken from the repository and run by the loading control
                // rather than called directly.
                LoadWorkspaceAction action = (LoadWorkspaceAction)ActionsRepository.Instance.GetIAction(typeof(LoadWorkspaceAction));
                LoadingControl loadingControl = new LoadingControl()
                {
                    LoadingText = Resources.OpemWorkSpaceLoadingText,
                    Action = action
                };
                loadingControl.StartLoading(false);

                // The settings are saved after the loading control has been started.
                ActionsRepository.Instance.GetIAction(typeof(SaveSettingsAction)).Execute();
            }
        }

        #endregion

        /// <summary>
        /// Returns a new dialog that accepts only existing files and paths, appends .GallerexWS
        /// when the user types a name without an extension, and starts in the workspace's load/save
        /// folder. The caller owns and disposes it.
        /// </summary>
        public static OpenFileDialog GetOpenFileDialog()
        {
            string fileLocation = MainModel.Instance.Workspace.SettingsModel.LoadSavePath;

            OpenFileDialog openFileDlg = new OpenFileDialog
                       {
                           Filter = Resources.WorkspaceFileDialogFilter,
                           Title = Resources.OpenWorkspaceSystemTreeAction_GetOpenFileDialog_Open_Workspace,
                           DefaultExt = ".GallerexWS",
                           AddExtension = true,
                           CheckFileExists = true,
                           CheckPathExists = true,
                           InitialDirectory = fileLocation
                       };
            return openFileDlg;
        }
    }
}
