/*
 * Extension helpers that resolve workspace-relative locations and targets. IsRelevant is the
 * common gate: a workspace counts only when it is non-null, Loaded, and its Path names an existing
 * file. When that check fails, the folder helpers return an empty string and the target helper
 * returns null. GetProgrammingModel separately reads the main tool of the current activity's
 * toolset.
 */
using System.IO;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Helper.XML;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Workspace.Model;
 
namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Provides methods of extension for WorkspaceModel.
    /// </summary>
    public static class WorkspaceModelExtender
    {
        /// <summary>
        /// Returns true if this workspace is loaded there and corresponding file exists.
        /// </summary>
        /// <param name="ws">This workspace</param>
        /// <returns><see langword="true"/> if this workspace is really loaded by GMAS User.</returns>
        public static bool IsRelevant(this WorkspaceModel ws)
        {
            if (null == ws)
            {
                return false;
            }

            if (!ws.Loaded)
            {
                return false;
            }

            // A loaded workspace whose file was deleted or moved still yields false.
            return File.Exists(ws.Path);
        }

        /// <summary>
        /// Gets the current programming model.
        /// </summary>
        /// <returns><see cref="ProgrammingModel"/> if exists.</returns>
        public static ProgrammingModel GetProgrammingModel()
        {
            if (null != MainModel.Instance.CurrentActivity &&
                null != MainModel.Instance.CurrentActivity.CurrentToolset)
            {
                // The as cast yields null when the main tool is some other kind of model.
                return MainModel.Instance.CurrentActivity.CurrentToolset.MainTool as ProgrammingModel;
            }

            return null;
        }

        public static string GetConfigurationFolder(this WorkspaceModel ws, bool createIfNeed = true)
        {
            if (IsRelevant(ws))
            {
                // The folder sits beside the workspace file: a workspace file in directory W gives
                // W's Configuration subfolder.
                string folder = FileHelper.CombineFolders(new FileInfo(ws.Path).DirectoryName, "Configuration");
                // With createIfNeed set to false, the path is returned even if the directory does
                // not exist.
                if (createIfNeed && !Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                return folder;
            }
            // A workspace that is not relevant yields an empty string here, whereas GetGmasTargets
            // returns null.
            return string.Empty;
        }

        public static string GetTargetsFolder(this WorkspaceModel ws, bool createIfNeed = true)
        {
            if (IsRelevant(ws))
            {
                // Same rule as the configuration folder, applied to the Targets subfolder.
                string folder = FileHelper.CombineFolders(new FileInfo(ws.Path).DirectoryName, "Targets");
                if (createIfNeed && !Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                return folder;
            }
            return string.Empty;
        }

        public static SerializableDictionary<string, TargetModel> GetGmasTargets(this WorkspaceModel ws)
        {
            if (IsRelevant(ws))
            {
                SerializableDictionary<string, TargetModel> list = new SerializableDictionary<string, TargetModel>();
                foreach (var target in ws.Targets)
                {
                    // Only targets for which IsMaestro returns true are kept, keyed by their Name.
                    if (target.IsMaestro())
                    {
                        list.Add(target.Name, target);
                    }
                }
                return list;
            }
            return null;
        }
    }
}
