namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Core.Model;
    using SyreLio.Tools.Action.Properties;
    using SyreLio.Tools.Model;
    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    #endregion

    /// <summary>
    /// Writes the traced commands to the chosen file and the trace text to a matching ".txt" file.
    /// </summary>
    [ActionModel(typeof(SaveTerminalCommandsToFileActionModel))]
    public class SaveTerminalCommandsToFileAction : IActionBaseExt<IToolModel>
    {
        #region Fields

        /// <summary>
        /// Holds the file dialog
        /// </summary>
        private SaveFileDialog fileDialog = new SaveFileDialog();

        #endregion

        #region Public Methods

        public void Execute()
        {

        }

        /// <summary>
        /// Executes the save terminal commands to file action.
        /// </summary>
        public void Execute(IToolModel param)
        {
            SmartTerminalToolModel toolModel = param as SmartTerminalToolModel;
            if (toolModel != null)
            {
                fileDialog.InitialDirectory = EASApplicationContext.Instance.CurrentSettingsModel.FileLocationsSettings.ScriptsDirectory;
                fileDialog.AddExtension = true;
                fileDialog.Filter = Resource.RecordAndTextFilter;
                if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string fileName = fileDialog.FileName;
                    // Removes the last path part to keep the folder; "C:\d\f.rcd" gives "C:\d".
                    string firstPartname = Regex.Replace(fileName, @"\\+[^\\]+$", "");
                    EASApplicationContext.Instance.CurrentSettingsModel.FileLocationsSettings.ScriptsDirectory = firstPartname;
                    TextWriter writer = new StreamWriter(fileName);
                    
                    // Only commands with a non-empty body are written.
                    for (int i = 0; i < toolModel.TraceCommands.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(toolModel.TraceCommands[i].CommandBody))
                        {
                            writer.WriteLine(toolModel.TraceCommands[i].CommandBody);
                        }
                    }
                    writer.Close();
                    char[] seps = { '\n' };
                    string[] terminalTextArray = toolModel.TerminalTraceText.Split(seps, System.StringSplitOptions.RemoveEmptyEntries);
                    // The second file changes the extension to ".txt"; if the chosen name already
                    // ends in ".txt", ".txt" is appended so the commands file is kept.
                    string textFileName = Path.ChangeExtension(fileName, ".txt");
                    if (string.Equals(textFileName, fileName, StringComparison.OrdinalIgnoreCase))
                    {
                        textFileName = fileName + ".txt";
                    }
                    writer = new StreamWriter(textFileName);
                    foreach (string val in terminalTextArray)
                    {
                            writer.WriteLine(val);
                    }
                    writer.Close();
                }
            }
        }
        #endregion
    }
}
