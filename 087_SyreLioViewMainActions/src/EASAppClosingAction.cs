/*
 * Handles the main window's closing event and sets Cancel on the supplied CancelEventArgs to keep
 * the application open. It first gathers unsaved files from every tool and, if there are any, asks
 * through SaveFilesBeforeExitDialog whether to save them. Next it asks each tool of each
 * activity's current toolset whether it can deactivate, and refuses to close while an
 * EtherCATConfigToolModel in the current activity is not offline. A changed workspace then gets a
 * Yes/No/Cancel prompt, after which the settings and terminal-command save actions run through
 * ActionsRepository. The cursor is reset to default in finally on every path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SyreLio.Activity.Model;
using SyreLio.Activity.Model.Toolset;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.EtherCATConfig.Model;
using SyreLio.Main.Model;
using SyreLio.Tools.Model;
using SyreLio.Perspectives.Model;
using SyreLio.Settings.Model;
using SyreLio.Workspace.Action;
using SyreLio.View.Main.Actions.Properties;
using System.Windows.Forms;
using SyreLio.Core.Controls.Workspace.WPF;
using SyreLio.Controls.ViewModel;
using System.Windows;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Threading;
using System.IO;

namespace SyreLio.View.Main.Actions
{
    public class EASAppClosingAction : IActionBaseExt<Tuple<CancelEventArgs>>, IActionBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(EASAppClosingAction));

        /// <summary>
        /// The command that saves each tool's unsaved files, by tool ID; the object definitions
        /// fill it.
        /// </summary>
        public Dictionary<string, System.Windows.Input.ICommand> SaveCommands { get; set; }

        public void Execute(Tuple<CancelEventArgs> tupleArgs)
        {
            CancelEventArgs cancelEventArgs = tupleArgs.Item1;

            try
            {
                log.Info("Running EAS app closing action");

                Cursor.Current = Cursors.WaitCursor;

                // Files are gathered from all toolsets of every activity, not only the current
                // ones, and keyed by tool, so a tool reached through several toolsets gets one
                // merged list.
                Dictionary<IToolModel, List<FileModel>> unSavedFiles = new Dictionary<IToolModel, List<FileModel>>();
                foreach (var type in ActivityModelRepository.Instance.ActivitiesTypes)
                {
                    foreach (IToolsetModel toolset in ActivityModelRepository.Instance[type].ToolsetModels)
                    {
                        if (toolset != null)
                        {
                            foreach (IToolModel tool in toolset.Tools)
                            {
                                AddUnsavedFiles(tool, unSavedFiles);
                            }
                        }
                    }
                }

                // The dialog appears only when some file is unsaved, and the cursor goes back to
                // default first so no wait cursor shows while the user decides.
                if (unSavedFiles.Count > 0)
                {
                    Cursor.Current = Cursors.Default;
                    SaveFilesBeforeExitDialog dialog = new SaveFilesBeforeExitDialog();
                    SaveFilesBeforeExitDialogVM vm = new SaveFilesBeforeExitDialogVM();
                    vm.ApplyTree(unSavedFiles);

                    dialog.DataContext = vm;

                    // show dialog and get dialog result
                    var msg_result = dialog.ShowDialog();
                    // Only an explicit true result lets the close go on; false or null (the window
                    // simply closed) cancels it.
                    if (msg_result.HasValue && msg_result.Value)
                    {
                        // now it is the time to save all unsaved  toold in the user decided
                        if (vm.SaveCommand)
                        {
                            foreach (IToolModel tool in unSavedFiles.Keys)
                            {
                                // SaveCommands is keyed by tool ID; an ID that is missing throws
                                // here and drops to the outer catch.
                                SaveCommands[tool.ID].Execute(tool);
                            }
                        }
                    }
                    else
                    {
                        // On cancel, each tool with unsaved files gets
                        // ChangeIsDirtyFileAfterCancel, and the method returns before any
                        // deactivate check or settings save.
                        log.Info("EAS app closing action canceled. due to user hit cancel button on save files dialog");
                        cancelEventArgs.Cancel = true;
                        foreach (IToolModel tool in unSavedFiles.Keys)
                        {
                            tool.ChangeIsDirtyFileAfterCancel();
                        }

                        return;
                    }
                }

                Cursor.Current = Cursors.WaitCursor;


                // The break leaves only the inner loop, so tools of the remaining activities are
                // still asked, but a single false is enough to cancel.
                bool canCloseEAS = true;
                foreach (var type in ActivityModelRepository.Instance.ActivitiesTypes)
                {
                    if (ActivityModelRepository.Instance[type].CurrentToolset != null)
                    {
                        foreach (var tool in ActivityModelRepository.Instance[type].CurrentToolset.Tools)
                        {
                            if (tool != null)
                            {
                                log.Debug(String.Format("calling {0}.CanDeactivate()", tool.Name));
                                if (!tool.CanDeactivate())
                                {
                                    log.Debug(String.Format("{0}, CanDeactivate() return false. EAS app closing action canceled.", tool.Name));
                                    canCloseEAS = false;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (!canCloseEAS)
                {
                    cancelEventArgs.Cancel = true;
                    return;
                }

                // Only the first tool of the current activity's current toolset is checked. If it
                // is an EtherCATConfigToolModel not in OfflineMode, the user is told and the close
                // is cancelled.
                IToolsetModel terminalActivityToolset = MainModel.Instance.CurrentActivity.CurrentToolset;
                EtherCATConfigToolModel template = null;
                if (terminalActivityToolset != null)
                {
                    template = terminalActivityToolset.Tools[0] as EtherCATConfigToolModel;
                }
                if (template != null && !template.OfflineMode)
                {
                    MessagePanel.ShowInfoMessagePanel(Resources.EtherCAT_Configuration, Resources.EtherCAT_Configuration_Cannot_Close);
                    cancelEventArgs.Cancel = true;
                    return;
                }

                // A changed workspace prompts Yes/No/Cancel. An unchanged one only saves the
                // expanded nodes and, when the workspace has a path, the target selection.
                if (MainModel.Instance.Workspace.Changed)
                {
                    Cursor.Current = Cursors.Default;
                    DialogResult result = MessagePanel.ShowMessagePanel(Resources.EASclosing, Resources.SaveWorkspaceOnExit, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    Cursor.Current = Cursors.WaitCursor;
                    switch (result)
                    {
                        case DialogResult.Yes:
                            // When the workspace directory is not writable, Yes cannot save. The
                            // backup file is deleted and an error naming the directory is shown,
                            // but Cancel is not set, so the close goes on.
                            if (!MainModel.Instance.Workspace.IsWorkspaceDirectoryWritable)
                            {
                                MainModel.Instance.Workspace.DeleteWorkspaceBackupFile();
                                string workspacePath;

                                try
                                {
                                    // If GetDirectoryName throws, the full workspace path is shown
                                    // in the error instead.
                                    workspacePath = System.IO.Path.GetDirectoryName(MainModel.Instance.Workspace.Path);
                                }
                                catch (Exception ex)
                                {
                                    log.Warn(ex);
                                    workspacePath = MainModel.Instance.Workspace.Path;
                                }

                                SyreLio.ErrorProcessing.ErrorDispatchingService.Instance.ShowErrorMessage(SyreLio.ErrorProcessing.MessageCategoryEnum.Error, true, "WorkspaceDirctoryIsNotWritable", new string[] { workspacePath });
                            }
                            else
                            {
                                // save workspace action
                                ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceAction)).Execute();

                                // Save expanded nodes
                                ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceExpandAction)).Execute();
                            }

                            break;

                        // Cancel keeps the application open but does not return, so the settings
                        // and terminal commands below are still saved.
                        case DialogResult.Cancel:
                            cancelEventArgs.Cancel = true;
                            break;

                        case DialogResult.No:
                            // No keeps the workspace unsaved and only deletes its backup file.
                            MainModel.Instance.Workspace.DeleteWorkspaceBackupFile();
                            break;
                    }
                }
                else
                {
                    ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceExpandAction)).Execute();
                    if (!string.IsNullOrWhiteSpace(MainModel.Instance.Workspace.Path))
                    {
                        ActionsRepository.Instance.GetIAction(typeof(SaveTargetSelectionAction)).Execute();
                    }
                }

                // These two saves run on every path that gets this far, including after a
                // workspace Cancel.
                ActionsRepository.Instance.GetIAction(typeof(SerilizeSettingsModelAction)).Execute();

                ActionsRepository.Instance.GetIAction(typeof(SaveTerminalCommandsAction)).Execute();


            }
            catch (Exception e)
            {
                // Exceptions are only logged, so the window closes unless Cancel was set before
                // the failure.
                log.Info("ecxeption in closing action, ex= " + e);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

        }

        /// <summary>
        /// Adds the tool's unsaved files to unSavedFiles. A single-instance tool already in the map
        /// is not queried again; other tools are queried each time they are reached, and their
        /// files are merged by FileName so none is listed twice. Example: the map holds tool T with
        /// [a.xml] and T then reports [a.xml, b.xml], so only b.xml is appended.
        /// </summary>
        private void AddUnsavedFiles(IToolModel toolModel, Dictionary<IToolModel, List<FileModel>> unSavedFiles)
        {
            if (toolModel == null)
                return;

            List<FileModel> toolUnsavedFiles = null;

            if (!toolModel.IsSingleInstance || !unSavedFiles.ContainsKey(toolModel))
            {
                toolUnsavedFiles = toolModel.GetUnsavedFiles();
            }

            if (toolUnsavedFiles != null && toolUnsavedFiles.Count > 0)
            {
                if (unSavedFiles.ContainsKey(toolModel))
                {
                    foreach (var file in toolUnsavedFiles)
                    {
                        var collection = from f in unSavedFiles[toolModel]
                                         where f.FileName == file.FileName
                                         select f;
                        if (collection.FirstOrDefault() == null)
                        {
                            unSavedFiles[toolModel].Add(file);
                        }
                    }
                }
                else
                {
                    unSavedFiles.Add(toolModel, toolUnsavedFiles);
                }
            }
        }

        public void Execute()
        {
            // This method has to have an implementation, that is why we leave it empty
        }
    }
}
