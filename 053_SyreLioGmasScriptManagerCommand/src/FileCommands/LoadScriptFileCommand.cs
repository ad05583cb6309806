/*
 * Loads GMAS script files into the tool model, either one picked by the user in a file dialog or
 * several listed in a default file in the workspace. LoadScriptFileCommand matches the picked file
 * against entries already in MultyScriptModelList by directory and extensionless name, then
 * reuses, replaces or adds an entry. LoadScript.CreateScriptFromPath does the parsing for both
 * commands: it reads XAML, falls back to an old-format loader, activates each command and then
 * fixes up loop-on-axes properties and function block names. LoadFromWorkspaceCommand reads a
 * separator-joined path list and rebuilds MultyScriptModelList from the .gsm files that exist.
 */
using SyreLio.Core.PropertyGrid;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.GmasScriptManager.Command.Properties;
using SyreLio.GmasScriptManager.Model;
using SyreLio.GmasScriptManager.Model.Commands;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Main.Model;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Linq;
using System.Xaml;
using XamlReader = System.Xaml.XamlReader;
using XamlXmlReader = System.Xaml.XamlXmlReader;
using XamlXmlWriter = System.Xaml.XamlXmlWriter;
using SyreLio.Communication.GMAS.GMASScriptManager;

namespace SyreLio.GmasScriptManager.Command.FileCommands
{
    public class LoadScriptFileCommand : ICommand
    {
        /// <summary>
        /// A new dialog is created on every Execute, so this field only holds the most recently
        /// shown one.
        /// </summary>
        private OpenFileDialog openScriptFileDialog;
        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;
        public void Execute(object parameter)
        {
            var toolModel = parameter as GmasScriptManagerToolModel;
            // Both loading flags stay set while the dialog is open and the file loads, and every
            // exit below resets them: the early return on a refused discard, and the end of the
            // method.
            toolModel.OnLoadFromXml = true;
            toolModel.ScriptModel.IsLoading = true;
            if (toolModel != null)
            {
                openScriptFileDialog = new OpenFileDialog();
                openScriptFileDialog.Title = Resources.LoadScriptFileDialogTitle;

                // The initial directory is used only when the saved path still exists, but
                // FileName is set to that path in either case.
                if (Directory.Exists(toolModel.SettingsModel.LoadSavePath))
                {
                    openScriptFileDialog.InitialDirectory = toolModel.SettingsModel.LoadSavePath;
                }
                openScriptFileDialog.FileName = toolModel.SettingsModel.LoadSavePath;
                openScriptFileDialog.Filter = Model.Properties.Resources.ScriptFileDialogFilter;
                openScriptFileDialog.CheckFileExists = true;

                if (openScriptFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Directory and extensionless name form the key for an open script, e.g.
                    // C:\s\a.gsm gives "C:\s" and "a".
                    var scriptFilePath = Path.GetDirectoryName(openScriptFileDialog.FileName);
                    var scriptFileName = Path.GetFileNameWithoutExtension(openScriptFileDialog.FileName);

                    var gmasScriptModelToDelete = toolModel.MultyScriptModelList.FirstOrDefault(x => x.GmasFileName == scriptFileName
                                                                                                                    && x.GmasPath == scriptFilePath);
                    // This stays -1 unless a dirty entry is removed, and it is passed to
                    // AddScriptModel unchanged.
                    int gmasScriptModelToDeleteIndex = -1;
                    if (gmasScriptModelToDelete != null)
                    {
                        // An open copy with unsaved changes is replaced only if the user agrees;
                        // its old position in the list is remembered and handed to AddScriptModel.
                        if (gmasScriptModelToDelete.GmasScriptModel.IsDirty)
                        {
                            if (MessagePanel.ShowQuestionMessagePanel(Resources.ScriptNotSavedTitle, Resources.ScriptNotSavedMessage, System.Windows.Forms.MessageBoxButtons.YesNo) == DialogResult.Yes)
                            {
                                gmasScriptModelToDeleteIndex = toolModel.MultyScriptModelList.IndexOf(gmasScriptModelToDelete);
                                toolModel.MultyScriptModelList.Remove(gmasScriptModelToDelete);
                                gmasScriptModelToDelete = null;
                            }
                            else
                            {
                                toolModel.OnLoadFromXml = false;
                                toolModel.ScriptModel.IsLoading = false;
                                return;
                            }
                        }
                        else
                        {
                            // A clean open copy is only selected, not reloaded from disk.
                            toolModel.ScriptModel = gmasScriptModelToDelete.GmasScriptModel;
                            toolModel.ScriptModel.IsSelected = true;
                        }
                    }
                    // Null here means there was no match, or the user agreed to discard the dirty
                    // copy.
                    if (gmasScriptModelToDelete == null)
                    {                        
                        GmasScriptModel newScript = null;
                        newScript = LoadScript.CreateScriptFromPath(toolModel, openScriptFileDialog.FileName);
                        toolModel.AddScriptModel(newScript, scriptFilePath, scriptFileName, gmasScriptModelToDeleteIndex);
                    }

                    // The current path and name are updated both when an entry is reused and when
                    // a new one is loaded, before the paths are saved to the workspace.
                    toolModel.ScriptFilePath = scriptFilePath;
                    toolModel.ScriptFileName = scriptFileName;

                    toolModel.SetDefualtPathAfterSaveOrLoad(true);
                    toolModel.SavePathsAtWorkspace();
                }
            }
            toolModel.OnLoadFromXml = false;
            toolModel.ScriptModel.IsLoading = false;
        }
    }
    public static class LoadScript
    {
        /// <summary>
        /// The message of the first failure is passed on to the old-format loader, and any
        /// exception from that loader is caught and dropped.
        /// </summary>
        public static GmasScriptModel CreateScriptFromPath(GmasScriptManagerToolModel toolModel, string path)
        {
            GmasScriptModel newScript = null;

            try
            {
                // CloseInput makes the reader close the file stream it opened when it is disposed.
                using (XamlReader reader = new XamlXmlReader(path,
                                           new XamlXmlReaderSettings() { CloseInput = true }))
                {
                    // If the XAML is not a GmasScriptModel, the cast gives null and the next call
                    // throws, which sends the file to the old-format path as well.
                    newScript = XamlServices.Load(reader) as GmasScriptModel;
                    newScript.RefreshCommandList(toolModel);
                    // The zero position is set after the command list refresh, so the state just
                    // loaded is the undo baseline.
                    newScript.UndoRedoManager.SetUndoZeroPosition();
                    reader.Close();
                }
            }
            catch(Exception e1)
            {
                try
                {
                    var loader = new LoadScriptFileOldFormat();
                    newScript = loader.LoadOldFormatScriptFile(path, toolModel, e1.Message);
                }
                catch(Exception)
                {
                    
                }              
            }

            ScriptCommandFactory.HandleUUSupportedPropItems(toolModel, newScript);

            // The flag records whether any LoopOnAxesCommand is present. The loop activates every
            // command either way, and each pass clears IsLoading on the tool's current
            // ScriptModel, not on newScript.
            bool found = false;
            foreach (var command in newScript.CommandList)
            {
                ScriptCommandFactory.ActivateCommand(toolModel, command);
                toolModel.ScriptModel.IsLoading = false;

                if (!found)
                    if (command is LoopOnAxesCommand)
                    {
                        found = true;
                    }
            }
            // With a loop present, every other command gets the loop axes name property; without
            // one, it is removed from all commands. For example, [Move, LoopOnAxes, Wait] adds it
            // to Move and Wait.
            if (found)
            {
                foreach (var command in newScript.CommandList)
                    if (!(command is LoopOnAxesCommand))
                        ScriptCommandFactory.AddLoopOnAxesName(command.PropertyList);
            }
            else
            {
                foreach (var command in newScript.CommandList)
                    ScriptCommandFactory.RemoveLoopOnAxes(command.PropertyList);
            }

            // Function block commands with a blank name take the name from the matching repository
            // entry, which may be null.
            foreach (var command in newScript.CommandList)
            {
                if (command is FunctionBlockCommand
                    && String.IsNullOrWhiteSpace((command as FunctionBlockCommand).FunctionBlockName))
                    (command as FunctionBlockCommand).FunctionBlockName = GetFunctioBlockNameFromCommandRepository(toolModel, command);
            }
            return newScript;
        }
        /// <summary>
        /// Uses the group repository only for a FunctionBlockDependentCommand whose AxisTarget is
        /// set and is a group. Otherwise it uses the axis repository, then looks up the same ID and
        /// returns a name only if that entry is a FunctionBlockCommand.
        /// </summary>
        static string GetFunctioBlockNameFromCommandRepository(GmasScriptManagerToolModel toolModel, ScriptCommand command)
        {
            if (command == null)
                return null;
            bool isGroup = false;
            if (command is FunctionBlockDependentCommand)
            {
                var groupTarget = (command as FunctionBlockDependentCommand).AxisTarget;
                if (groupTarget == null)
                    isGroup = false;
                else
                    isGroup = groupTarget.IsGroup;
            }
            ScriptCommandRepository commandRepository;
            if (isGroup)
                commandRepository = toolModel.GroupCommandRepository;
            else
                commandRepository = toolModel.AxisCommandRepository;
            var command_TMP = commandRepository.FindCommandByID(command.ID);
            if (command_TMP is FunctionBlockCommand)
                return (command_TMP as FunctionBlockCommand).FunctionBlockName;
            else return null;
        }
    }
    public class LoadFromWorkspaceCommand : ICommand
    {
        /// <summary>
        /// These parts build &lt;workspace directory&gt;\Targets\&lt;target
        /// name&gt;\DefaultGmasScript.xml.
        /// </summary>
        private const string TARGET_FOLDER = "\\Targets\\";
        private const string GMAS_SCRIPT_SUFFIX = ".gsm";
        private const string GMAS_SCRIP_DEFAULTNAME = "DefaultGmasScript.xml";
        public void Execute(object parameter)
        {
            var toolModel = parameter as GmasScriptManagerToolModel;
            if (!string.IsNullOrEmpty(MainModel.Instance.Workspace.Path))
            {
                // Example: workspace C:\w\proj.x and target T1 give
                // C:\w\Targets\T1\DefaultGmasScript.xml.
                string pathToLoad = Path.GetDirectoryName(MainModel.Instance.Workspace.Path)
                                            + TARGET_FOLDER
                                            + toolModel.SelectedGmasTarget.Name
                                            + "\\" + GMAS_SCRIP_DEFAULTNAME;
                if (File.Exists(pathToLoad))
                {
                    var paths = LoadMultyPaths(toolModel, pathToLoad);
                    // The list is replaced as soon as the default file exists, so it ends up empty
                    // if the path list can't be read.
                    toolModel.MultyScriptModelList = new BetterObservableCollection<DefualtLoadGmasScriptModel>();
                    if (paths != null)
                    {
                        foreach (var path in paths)
                        {
                            // Relative paths are skipped. Stored paths carry no extension, so .gsm
                            // is added, and paths whose file is missing are silently left out.
                            if (Path.IsPathRooted(path))
                            {
                                try
                                {
                                    toolModel.ScriptFilePath = Path.GetDirectoryName(path);
                                    toolModel.ScriptFileName = Path.GetFileName(path);


                                    if (File.Exists(path + GMAS_SCRIPT_SUFFIX))
                                    {
                                        var newScript = LoadScript.CreateScriptFromPath(toolModel, path + GMAS_SCRIPT_SUFFIX);
                                        toolModel.MultyScriptModelList.Add(new DefualtLoadGmasScriptModel()
                                        {
                                            GmasFileName = toolModel.ScriptFileName,
                                            GmasPath = toolModel.ScriptFilePath,
                                            GmasScriptModel = newScript
                                        });

                                    }
                                }
                                catch (Exception)
                                {
                                    // A failure on one path only clears OnLoadFromXml, and the
                                    // loop goes on with the next path.
                                    toolModel.OnLoadFromXml = false;
                                }
                            }
                        }
                    }
                }
            }
        }
        List<string> LoadMultyPaths(GmasScriptManagerToolModel toolModel, string path)
        {
            List<string> retval = null;
            try
            {
                using (var reader = new XamlXmlReader(path))
                {
                    var loadedData = XamlServices.Load(reader) as string;
                    reader.Close();
                    return new List<string>(loadedData.Split(new string[] { "**/folder/**" }, StringSplitOptions.RemoveEmptyEntries));
                }
            }
            catch
            {
                toolModel.OnLoadFromXml = false;
            }
            return retval;
        }
        /// <summary>
        /// Always executable, and CanExecuteChanged is never raised by the code shown.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
