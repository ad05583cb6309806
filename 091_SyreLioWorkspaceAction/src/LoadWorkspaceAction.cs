/*
 * Loads the workspace file named by the shared workspace's PathToLoad into that live workspace. It
 * first offers to restore a _workspace.bak left in the same folder. It then tries the current XML
 * format through XmlSerializer and falls back to the older wrapper format when that throws. A
 * successful load with no target read errors makes the file the current path and the default
 * workspace, then loads target selections and Maestro motion parameters; failures are reported
 * through the error service. A missing or empty path instead clears both paths and hands over to
 * SelectWorkspaceAction.
 */
using System;
using System.Linq;
using System.IO;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using System.Windows;
using SyreLio.Core.UI;
using DynamicDialog = SyreLio.Core.UI.DynamicDialog;
using SyreLio.Workspace.Model;
using SyreLio.Workspace.Action.Properties;
using System.Windows.Forms;
using SyreLio.ErrorProcessing;
using SyreLio.Communication.Drive;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Settings.Model;
using Common.Logging;
using System.Xml.Serialization;
using System.Xml;
using SyreLio.Core.UI.WPF.LoadingControls;

namespace SyreLio.Workspace.Action
{
    public class LoadWorkspaceAction : IActionBase
    {
        #region Subtypes
        private static readonly ILog log = LogManager.GetLogger(typeof(LoadWorkspaceAction));
        #endregion

        #region IActionBase Members

        public void Execute()
        {
            log.Debug("Inside LoadWorkspaceAction.Execute");

            WorkspaceModel workspace = MainModel.Instance.Workspace;
            // The backup path is built only from PathToLoad. For example, D:\WS\Line1.GallerexWS
            // gives D:\WS\_workspace.bak, and an empty PathToLoad gives an empty string, so the
            // existence check below is skipped.
            string backupFile = string.IsNullOrEmpty(workspace.PathToLoad)
                                    ? string.Empty
                                    : Path.Combine(Path.GetDirectoryName(workspace.PathToLoad), "_workspace.bak");
            if (!string.IsNullOrEmpty(workspace.PathToLoad) && File.Exists(backupFile))
            {
                DialogResult dlgRes =
                DynamicDialog.MessagePanel.ShowMessagePanel(Resources.RestoreWorkspace,
                                                            Resources.DoYouWantToRestoreWorkspace,
                                                            MessageBoxButtons.YesNo,
                                                            MessageBoxIcon.Question);

                switch (dlgRes)
                {
                    case DialogResult.Yes:
                        {
                            try
                            {

                                // Yes overwrites the workspace file with the backup, removes the
                                // backup and sets the restored file's attributes to Normal. A
                                // failure at any step is only logged, and loading continues with
                                // whatever file is there.
                                FileSystemUtil.Copy(backupFile, workspace.PathToLoad, true);
                                FileSystemUtil.Delete(backupFile);
                                FileSystemUtil.SetAttributes(workspace.PathToLoad, FileAttributes.Normal);
                            }
                            catch (Exception ex)
                            {
                                log.Error( "restore backupFile exception="+ex);
                            }
                        }
                        break;
                    // No leaves the backup file where it is.
                    case DialogResult.No:
                        break;
                }
            }

            // The wait cursor covers the load itself, after the restore question has been
            // answered.
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            bool workspaceLoaded = false;

            if (workspace != null && !string.IsNullOrEmpty(workspace.PathToLoad) && File.Exists(workspace.PathToLoad))
            {
                log.Info(string.Format("Loading new version workspace {0}", workspace.PathToLoad));   
                bool loaded = true;
                // In the new-format attempt, the file is deserialized into a separate
                // WorkspaceModel. That model is disposed at the end of the using block, after its
                // content has been copied into the live workspace.
                using (XmlReader r = XmlReader.Create(workspace.PathToLoad))
                {
                    var serializer = new XmlSerializer(typeof(WorkspaceModel));   
                    try
                    {

                        using (WorkspaceModel tempWorkspace = (WorkspaceModel)serializer.Deserialize(r))
                        {
                            if (tempWorkspace != null)
                            {
                                // The temporary model takes the live Path and PathToLoad before
                                // CopyWorkspace, so whatever is transferred carries the live
                                // workspace's own paths rather than any read from the file.
                                tempWorkspace.Path = workspace.Path;
                                tempWorkspace.PathToLoad = workspace.PathToLoad;
                                workspace.Loaded = false;
                                workspace.CopyWorkspace(tempWorkspace);
                                // Changed is cleared after copying, so a freshly loaded workspace
                                // does not count as edited.
                                workspace.Changed = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from deserializing or copying sends control to the
                        // old-format attempt below. A null result is not treated as a failure.
                        loaded = false;
                        log.Error("exception in LoadWorkspaceAction.Execute, e = " + ex);
                    }
                   
                    r.Close();
                }
                if (loaded == false)
                {
                    loaded = true;

                    log.Info(string.Format("Loading old version workspace {0}", workspace.PathToLoad));   
                    try
                    {
                        // In the old-format attempt, the wrapper is bound to the live workspace
                        // and reads the file itself. When it reports an old version, the targets
                        // are cleared and re-added one by one by index.
                        WorkspaceModelXmlWrapper tempWorkspace = new WorkspaceModelXmlWrapper();
                        tempWorkspace.Workspace = workspace;
                        tempWorkspace.XmlResolver = null;
                        tempWorkspace.Load(workspace.PathToLoad);

                        if (!tempWorkspace.IsNewVersion)
                        {
                            workspace.Loaded = false;
                            tempWorkspace.Workspace.RemoveAllTargets();
                            int targetsNumber = tempWorkspace.GetTargetsNumber();
                            for (int i = 0; i < targetsNumber; i++)
                            {
                                TargetModel target = tempWorkspace.GetTarget(i);
                                tempWorkspace.Workspace.AddTarget(target, false, true);
                            }
                        }
                        else
                        {
                            // A file the wrapper sees as new-format has already failed the
                            // serializer above, so it counts as corrupted.
                            loaded = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        loaded = false;
                        log.Error("exception in LoadWorkspaceAction.Execute, e = " + ex);
                    }
                }

                if (loaded)
                {
                    // A parsed file is still rejected when the targets collection counted any XML
                    // read errors. Only an error-free load updates Path, the load/save folder and
                    // the default workspace.
                    if (workspace.Targets.ReadXmlErrorsNumber == 0)
                    {
                        workspace.Path = workspace.PathToLoad;
                        // The load/save folder becomes the workspace file's directory, which
                        // OpenWorkspaceAction uses as the open dialog's starting folder.
                        workspace.SettingsModel.LoadSavePath = Path.GetDirectoryName(workspace.Path);
                        workspaceLoaded = true;
                        IActionBase action = ActionsRepository.Instance.GetIAction(typeof(UseWorkspaceAsDefaultAction));
                        action.Execute();
                    }
                    else
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ERR_FATAL, true, "WorkspaceFileDoesNotMatch", new string[] { workspace.Name });
                    }
                }
                else
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ERR_FATAL, true, "WorkspaceCorrupted", new string[] { workspace.PathToLoad });
                }
            }
            else
            {
                // The file is missing or no path was given. Both paths are cleared and
                // SelectWorkspaceAction takes over, and the method returns before Loaded is set
                // and the cursor is restored.
                log.Error("path is corrupted or empty");
                //delete not found ws from settings
                MainModel.Instance.Workspace.Path = string.Empty;
                MainModel.Instance.Workspace.PathToLoad = string.Empty;

                SelectWorkspaceAction selectWorkspaceAction = ActionsRepository.GetInstance().GetIAction(typeof(SelectWorkspaceAction)) as SelectWorkspaceAction;
                if (selectWorkspaceAction != null)
                {
                    log.Error("SelectWorkspaceAction Execute");
                    selectWorkspaceAction.Execute();
                    return;
                }
                else
                {
                    log.Error("SelectWorkspaceAction does not exist in ActionsRepository");
                    return;
                }
            }

            // If the workspace loaded and a path to load remains, selections and motion parameters
            // are loaded, with a new action made when the repository has none.
            if (workspaceLoaded && !string.IsNullOrWhiteSpace(MainModel.Instance.Workspace.PathToLoad))
            {
                LoadSelectionsTargetAction loadSelectionsTargetAction = ActionsRepository.GetInstance().GetIAction(typeof(LoadSelectionsTargetAction)) as LoadSelectionsTargetAction;
                if (loadSelectionsTargetAction == null)
                {
                    log.Error("LoadSelectionsTargetAction does not exist in ActionsRepository");
                    loadSelectionsTargetAction = new LoadSelectionsTargetAction();
                }
                log.Info("loadSelectionsTargetAction.Execute()");
                loadSelectionsTargetAction.Execute();
                log.Info("SelectionsTarget loaded");

                LoadAllMaestroMotionParametersAction gmasMotionParameters =
                                               ActionsRepository.GetInstance().GetIAction(typeof(LoadAllMaestroMotionParametersAction))
                                               as LoadAllMaestroMotionParametersAction;
                if (gmasMotionParameters == null)
                {
                    log.Error("LoadAllMaestroMotionParametersAction does not exist in ActionsRepository");
                    gmasMotionParameters = new LoadAllMaestroMotionParametersAction();
                }
                log.Info("LoadAllMaestroMotionParametersAction.Execute()");
                gmasMotionParameters.Execute();
                log.Info("Gmas Motion Parameters loaded");
            }

            // This is set on every path that reaches here, including failed loads, so Loaded
            // becomes true even when an error was shown.
            workspace.Loaded = true;

            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }
        #endregion
    }
}
