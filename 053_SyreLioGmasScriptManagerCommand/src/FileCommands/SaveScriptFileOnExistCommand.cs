/*
 * Writes every dirty script in the tool model's per-target script lists back to disk, walking each
 * target and each of its default-load scripts in turn. A script goes to its own GmasPath when that
 * file exists; otherwise it goes to the settings' LoadSavePath under the same file name. Clean
 * scripts and scripts without a file name are skipped. The workspace paths are stored once after
 * the loop, even when nothing was saved.
 */
using SyreLio.GmasScriptManager.Model;
using SyreLio.GmasScriptManager.Model.Properties;
using SyreLio.Target.Model;
using SyreLio.Workspace.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;

namespace SyreLio.GmasScriptManager.Command.FileCommands
{
    public class SaveScriptFileOnExistCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            GmasScriptManagerToolModel gmasScriptManagerToolModel = parameter as GmasScriptManagerToolModel;
            if (gmasScriptManagerToolModel != null)
            {
                string ScriptFullFileName;

                foreach (KeyValuePair<TargetModel, BetterObservableCollection<DefualtLoadGmasScriptModel>> GmasMultyScriptModelKeyValue in gmasScriptManagerToolModel.GmasMultyScriptModelList)
                {
                    foreach (DefualtLoadGmasScriptModel DefualtLoadGmasScript in GmasMultyScriptModelKeyValue.Value)
                    {
                        // A dirty script with no GmasFileName stays unsaved, because no file name
                        // can be built for it.
                        if (DefualtLoadGmasScript.GmasScriptModel.IsDirty && !String.IsNullOrEmpty(DefualtLoadGmasScript.GmasFileName))
                        {
                            #region Get file name and path
                            ScriptFullFileName = Path.Combine(DefualtLoadGmasScript.GmasPath, DefualtLoadGmasScript.GmasFileName + Resources.ScriptFilesSuffix);
                            if (!File.Exists(ScriptFullFileName))
                            {
                                // The fallback location is not checked for an existing file before
                                // the write.
                                ScriptFullFileName = Path.Combine(gmasScriptManagerToolModel.SettingsModel.LoadSavePath, DefualtLoadGmasScript.GmasFileName + Resources.ScriptFilesSuffix);
                            }
                            #endregion

                            if (!String.IsNullOrEmpty(ScriptFullFileName))
                            {
                                Model.CommonFunctions.SaveScriptModelToFile(ScriptFullFileName, DefualtLoadGmasScript.GmasScriptModel);
                                // For a script not yet marked as saved, the default path is reset
                                // after its write, so this can run several times in one pass.
                                if (!DefualtLoadGmasScript.IsSavedFile)
                                {
                                    gmasScriptManagerToolModel.SetDefualtPathAfterSaveOrLoad(true);
                                }
                            }
                        }
                    }
                }
                gmasScriptManagerToolModel.SavePathsAtWorkspace();
            }
        }
    }
}
