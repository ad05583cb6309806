/*
 * Chooses which workspace to open at startup from the main model's workspace path. When a path is
 * set, the saved expand state is loaded, then the workspace itself. Without one, a Default folder
 * under the user's documents is used: an existing Default.GallerexWS is loaded, otherwise an empty
 * one is created, saved and given a gold drive target. If that folder is missing too, the user
 * picks between creating a new workspace and opening one.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.DynamicDialog;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Model;
using SyreLio.Main.Model;
using SyreLio.Workspace.Action.Properties;
using System.IO;
using DialogResult = System.Windows.Forms.DialogResult;

namespace SyreLio.Workspace.Action
{
    public class SelectWorkspaceAction : IActionBase
    {
        /// <summary>
        /// These sub-actions are created here directly, while the save and gold-drive actions are
        /// fetched from the action repository.
        /// </summary>
        private readonly CreateWorkspaceAction actionNew = new CreateWorkspaceAction();
        private readonly OpenWorkspaceAction actionOpen = new OpenWorkspaceAction();
        private readonly LoadWorkspaceAction actionLoad = new LoadWorkspaceAction();
        private readonly LoadWorkspaceExpandAction actionExpand = new LoadWorkspaceExpandAction();
        private WorkspaceModel workspace;
        private static readonly ILog log = LogManager.GetLogger(typeof(SelectWorkspaceAction));

        #region IActionBase ispapb

        public void Execute()
        {
            workspace = MainModel.Instance.Workspace;

            if (workspace == null || String.IsNullOrEmpty(workspace.Path))
            {
                log.Debug("No workspace path found");
                // Example: with documents folder D, the folder checked is D, then the studio name,
                // then workspaces\Default.
                string defaultFolderPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), SyreLio.Core.Base.Strings.NotationConventions.ApplicationStudio) + "\\workspaces\\Default";
                if (Directory.Exists(defaultFolderPath))
                {
                    log.Debug("Using default folder as workspace path");
                    var defaultPath =Path.Combine(defaultFolderPath, "Default.GallerexWS");  // default workspace path
                    // PathToLoad is set for both branches below, before the file check.
                    workspace.PathToLoad = defaultPath;
                    if (!File.Exists(defaultPath))
                    {
                        //workspace default file doesn't exist - create the default file and adding the gold drive to workspace
                        using (File.Create(defaultPath)) { ; }
                        // The using block closes the new empty file at once so it is not held open
                        // when the save action runs.
                        log.Debug("Default path found... loading workspace with default folder");
                        workspace.Path = defaultPath;
                        var saveAction = ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceAction));
                        saveAction.Execute();

                        var actionGoldDrive = ActionsRepository.Instance.GetIAction(typeof(CreateGoldDriveTargetAction));
                        if (actionGoldDrive != null)
                        {
                            actionGoldDrive.Execute();
                        }
                    }
                    else
                    {
                        // An existing default file is loaded directly, without the expand-state
                        // step used when a path was already set.
                        actionLoad.Execute();
                    }
                }
                else
                {
                    log.Debug("No default folder for workspace path found. choose dialog is shown");

                    DialogButtonModel[] buttons = {
                        new DialogButtonModel(Resources.New, DialogResult.Yes),
                        new DialogButtonModel(Resources.Open, DialogResult.None)
                    };

                    // Only the New button returns Yes; any other result falls through to opening a
                    // workspace.
                    DialogResult result = MessagePanel.ShowWarningMessagePanel(
                        Resources.NoDefaultWorkspaceDefined,
                        Resources.NoDefaultWorkspaceDefined_Message,
                        buttons
                        );

                    if (result == DialogResult.Yes)
                    {
                        NewAction();
                    }
                    else
                    {
                        OpenAction();
                    }
                }
            }
            else
            {
                // The expand state is loaded before the workspace itself.
                actionExpand.Execute();
                log.Debug("workspace path found... loading workspace");

                actionLoad.Execute();
            }
        }

        private void NewAction()
        {
            // The path is cleared before the create action runs, and the gold drive is added after
            // it.
            workspace.Path = null;
            actionNew.Execute();
            var actionGoldDrive = ActionsRepository.Instance.GetIAction(typeof(CreateGoldDriveTargetAction));
            if (actionGoldDrive != null)
            {
                actionGoldDrive.Execute();
            }
        }

        private void OpenAction()
        {
            actionOpen.Execute();
        }

        #endregion ispapb
    }
}
