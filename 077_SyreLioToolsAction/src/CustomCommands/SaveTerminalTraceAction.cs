namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Tools.Action.Properties;
    using SyreLio.Tools.Model;
    using System.IO;
    using System.Windows.Forms;

    #endregion

    /// <summary>
    /// Saves the command bodies shown in the terminal, one per line, as a record file.
    /// </summary>
    [ActionModel(typeof(SaveTerminalTraceActionModel))]
    public class SaveTerminalTraceAction : IActionBaseExt<IToolModel>
    {
        #region Fields

        /// <summary>
        /// Holds the file dialog
        /// </summary>
        private SaveFileDialog fileDialog = new SaveFileDialog();

        #endregion

        #region Public Methods

        /// <summary>
        /// Executes the save terminal trace action.
        /// </summary>
        public void Execute()
        {

        }

        /// <summary>
        /// Executes the save terminal trace action.
        /// </summary>
        public void Execute(IToolModel param)
        {
            if (param != null)
            {
                string startPosition = param.SettingsModel.LoadSavePath;
                fileDialog.InitialDirectory = startPosition;
                fileDialog.AddExtension = true;
                fileDialog.Filter = Resource.RecordAndAllFilter;
                if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    param.SettingsModel.LoadSavePath = Path.GetDirectoryName(fileDialog.FileName);
                    string fileName = fileDialog.FileName;
                    // The first ".txt" in the path becomes ".rcd", so "a.txt" is written as
                    // "a.rcd".
                    TextWriter writer = new StreamWriter(fileName.Replace(".txt", ".rcd"));
                    foreach (var command in (param as SmartTerminalToolModel).CommandModel.DisplayCommands)
                    {
                        // Empty command bodies are skipped, so the file holds no blank lines.
                        if (!string.IsNullOrEmpty(command.CommandBody))
                        {
                            writer.WriteLine(command.CommandBody);
                        }
                    }
                    // The writer is closed only on this path; an exception while writing skips the
                    // close.
                    writer.Close();
                }
            }
        }
        #endregion
    }
}
