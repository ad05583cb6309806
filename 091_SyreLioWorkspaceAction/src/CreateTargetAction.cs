using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.IO;

namespace SyreLio.Workspace.Action
{
    /// <summary>
    /// A base action class for all kinds of target creation
    /// </summary>
    public abstract class CreateTargetAction : IActionBase
    {
        #region Data Members

        private static readonly ILog log = LogManager.GetLogger(typeof(CreateTargetAction));

        #endregion

        #region Implementation of IAction


        /// <summary>
        /// Main action
        /// </summary>
        public virtual void Execute()
        {
            try
            {
                // Any exception from creation, folder work or adding is logged and swallowed, so
                // callers see no failure.
                TargetModel target = CreateTarget();
                if (target != null)
                {

                    // The target folder sits under "Targets", next to the workspace file, named
                    // after the target.
                    string targetsPath = Path.Combine(Path.GetDirectoryName(MainModel.Instance.Workspace.Path), "Targets", target.Name);

                    // delete older maestro files if exist
                    if (Directory.Exists(targetsPath))
                    {
                        log.Info("Empty old folder, " + targetsPath);
                        try
                        {
                           // Only the contents are removed, never the folder itself, because
                           // deleting the folder fails with access denied once a zip file exists
                           // in the Targets root.
                           clearFolder(targetsPath);
                            
                            //using folder delete will cause Access is denied exception, after the Maste3r Folder was re-generated, because a zip file built in the "Targets" root dirctory by MAestro core
                            // and we can not delete the Maestro.zip when working with Recusive mode, and can not delete the Maestro Folder when won't use recusive
                            //= so we flat delete all the current folder items, not the folders itself
                        }
                        catch (Exception ex)
                        {
                            // A failed clear is logged at Info and the target is still added with
                            // whatever files remain.
                            log.Info("failed to empty folder " + targetsPath + "  exception= " + ex);
                        }
                    }
                    else
                      if (CreatingFolder)
                        CreateTargetFolder(target.Name);

                    MainModel.Instance.Workspace.AddTarget(target, SaveResId, true);
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }

        /// <summary>
        /// Recursive: each subfolder is emptied first, then deleted, since the non-recursive Delete
        /// needs an empty folder.
        /// </summary>
        private void clearFolder(string FolderName)
        {
            DirectoryInfo dir = new DirectoryInfo(FolderName);

            foreach (FileInfo fi in dir.GetFiles())
            {
                fi.Delete();
            }

            foreach (DirectoryInfo di in dir.GetDirectories())
            {
                clearFolder(di.FullName);
                di.Delete();
            }
        }

       
        #endregion

        #region Abstract methods and properties

        /// <summary>
        /// Getting of the target
        /// </summary>
        protected abstract TargetModel CreateTarget();

        /// <summary>
        /// Getting of a specific target type.
        /// </summary>
        protected abstract TargetType TargetType { get; }
        /// <summary>
        /// Has info about need or not to store resource IDs.
        /// </summary>
        protected abstract bool SaveResId { get; }

        protected abstract bool CreatingFolder { get; }

        /// <summary>
        /// Errors are logged and not rethrown, so the target is still added without its folder.
        /// </summary>
        protected void CreateTargetFolder(string targetName)
        {
            try
            {
                string modelsPath = System.IO.Path.GetDirectoryName(MainModel.GetInstance().Workspace.Path);
                string targetsPath = Path.Combine(modelsPath, "Targets", targetName);
                if (Directory.Exists(targetsPath) == false)
                    Directory.CreateDirectory(targetsPath);
            }
            catch (Exception ex)
            {
                log.Error("Exception when create the target folder, ex= " + ex); 
            }
        }
        #endregion
    }
}
