/*
 * Static helpers for the script manager tool model. They choose a save location through a dialog,
 * write a script model to disk as XAML, and start a new script file. The save dialog and the
 * new-file helper both update the tool model's current path and file name. They also keep its
 * `MultyScriptModelList` entries in step with that path and name.
 */
using System.IO;
using System.Linq;
using System.Xml;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Undo;
using System.Windows.Forms;
using SyreLio.GmasScriptManager.Model.Commands;
using SyreLio.GmasScriptManager.Model.Properties;
using System.Xaml;
using SyreLio.Main.Model;
using SyreLio.Settings.Model;
using Common.Logging;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Communication.GMAS;

namespace SyreLio.GmasScriptManager.Model
{
    public static class CommonFunctions
    {
        /// <summary>
        /// the function allows executing the save file dialog.
        /// </summary>
        /// <returns>the script file path or an empty string</returns>
        public static string OpenSaveScriptFileDialog(GmasScriptManagerToolModel toolModel)
        {
            //the filter does not effect if the extension will not be written in the user's choice
            var saveFileDialog = new SaveFileDialog
            {
                Title            = Resources.SaveScriptFileDialogTitle,
                InitialDirectory = toolModel.SettingsModel.LoadSavePath,
                FileName         = toolModel.ScriptFileName,
                Filter           = Resources.ScriptFileDialogFilter,
                CheckFileExists  = false
            };

            // A cancelled dialog returns an empty string and leaves the tool model unchanged.
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The name is stored without its extension. For example, choosing "motion.xml"
                // stores "motion", and the script suffix is added back on return.
                var path     = Path.GetDirectoryName(saveFileDialog.FileName);
                var fileName = Path.GetFileNameWithoutExtension(saveFileDialog.FileName);

                // The tool model and list entries are rewritten only when the directory or name
                // actually changed.
                if(toolModel.ScriptFilePath != path || toolModel.ScriptFileName != fileName)
                {
                    toolModel.ScriptFilePath = path;
                    toolModel.ScriptFileName = fileName;

                    //update the list of the gmas scripts in multy selecy/save
                    foreach (var scriptModel in toolModel.MultyScriptModelList)
                    {
                        // Only the entry that is selected and holds the current script model is
                        // renamed.
                        if(scriptModel.GmasScriptModel.IsSelected && (scriptModel.GmasScriptModel == toolModel.ScriptModel))
                        {
                            scriptModel.GmasFileName = fileName;
                            scriptModel.GmasPath = path;
                        }
                    }
                }

                // The path is built from the tool model's values, which by now equal the chosen
                // ones.
                return Path.Combine(toolModel.ScriptFilePath, (string.Concat(toolModel.ScriptFileName, Resources.ScriptFilesSuffix)));
            }

            return string.Empty;
        }

        /// <summary>
        /// the function allows saving the gmas script model in file
        /// </summary>
        /// <param name="filePath">the path and name of the saved file</param>
        /// <param name="scriptModel">the script model that needs to be saved</param>
        public static void SaveScriptModelToFile(string filePath, GmasScriptModel scriptModel)
        {
            // `XmlWriterSettings` entitizes newlines in content and puts each attribute on its own
            // line. `CloseOutput` makes the writer close the file it opened.
            using (var gmasScriptWriter = XmlWriter.Create(filePath, new XmlWriterSettings
            {
                Indent             = true,
                NewLineHandling    = NewLineHandling.Entitize,
                NewLineOnAttributes  = true,
                OmitXmlDeclaration = true,
                CloseOutput        = true
            }))
            {
                // `XamlServices` serializes the whole script model object graph as XAML.
                XamlServices.Save(gmasScriptWriter, scriptModel);
                gmasScriptWriter.Close();
            }
            // This runs only after the write completed without throwing.
            scriptModel.UndoRedoManager.SetUndoZeroPosition();

        }

        /// <summary>
        /// the function executes the new command logic
        /// </summary>
        /// <param name="toolModel">the root tool class</param>
        public static void NewScriptFile(GmasScriptManagerToolModel toolModel)
        {
            // A null tool model makes this method do nothing.
            if (toolModel != null)
            {
                var helperFileModel = new HelperFileModel(toolModel.SettingsModel.LoadSavePath,
                                                          toolModel.ScriptFileName,
                                                          toolModel.CounterForFolder);
                // `NewFile` fills the helper model with the new file's path, name and folder
                // counter, which are copied back to the tool model below.
                HelperFiles.NewFile(Resources.ScriptNewFileName, Resources.ScriptFilesSuffix, helperFileModel);
               
                toolModel.ScriptFilePath = helperFileModel.FilePath;
                toolModel.ScriptFileName = helperFileModel.FileName;
                toolModel.CounterForFolder = helperFileModel.CounterForFolder;
               
                // The new script starts as a clone of the current one. If the clone is not a
                // `GmasScriptModel`, only the path fields above are changed.
                var newModel = toolModel.ScriptModel.Clone() as GmasScriptModel;
                if (newModel != null)
                {
                    // The clone gets its own fresh undo history and an empty command list.
                    newModel.UndoRedoManager = new UndoModel();
                    newModel.UndoRedoManager.SetUndoZeroPosition();

                    newModel.CommandList = new BetterObservableCollection<ScriptCommand>();
                    // This clears the selection on the current model, not on the clone.
                    toolModel.ScriptModel.SelectedCommands = null;
                    newModel.CurrentCommand = new ScriptCommand();

                    if (newModel.CommandCounters != null)
                    {
                        newModel.CommandCounters.Clear();
                    }

                    if (newModel.SelectedCommands != null)
                    {
                        newModel.SelectedCommands.Clear();
                    }                   
                                       
                    toolModel.SetDefualtPathAfterSaveOrLoad(false);
                    newModel.IsSelected = true ;

                    // The clone is added to the multi-script list as selected.
                    // `toolModel.ScriptModel` itself is not reassigned here.
                    toolModel.MultyScriptModelList.Add(new DefualtLoadGmasScriptModel
                        {
                            GmasFileName = helperFileModel.FileName,
                            GmasPath = helperFileModel.FilePath,
                            GmasScriptModel = newModel
                        });
                }
            }
        }
        
    }    
}
