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
    /// Loads a recorded terminal trace into the terminal text and appends a fresh prompt after it.
    /// </summary>
    [ActionModel(typeof(LoadTerminalTraceActionModel))]
    public class LoadTerminalTraceAction : IActionBaseExt<IToolModel>
    {
        #region Fields

        /// <summary>
        /// Holds the file dialog
        /// </summary>
        private OpenFileDialog fileDialog = new OpenFileDialog();

        #endregion

        #region Public Methods

        /// <summary>
        /// Executes the load terminal trace action.
        /// </summary>
        public void Execute()
        {

        }

        /// <summary>
        /// Executes the load terminal trace action.
        /// </summary>
        public void Execute(IToolModel param)
        {
            // Passing a model other than SmartTerminalToolModel leads to a null dereference once a
            // file is chosen.
            if (param != null)
            {
                fileDialog.Filter = Resource.RecordFileFilter;
                fileDialog.InitialDirectory = param.SettingsModel.LoadSavePath;
                if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    param.SettingsModel.LoadSavePath = Path.GetDirectoryName(fileDialog.FileName);
                    string fileName = fileDialog.FileName;
                    // The prompt is the current command axis followed by ">", placed on a new
                    // line; a newline is added only when the text does not already end with one.
                    string terminalText = SmartTerminalToolModel.ReadTerminalFile(fileName);
                    (param as SmartTerminalToolModel).TerminalText = terminalText.EndsWith("\n") ? terminalText + (param as SmartTerminalToolModel).CurrentCommandAxis + ">" : terminalText + "\n" + (param as SmartTerminalToolModel).CurrentCommandAxis + ">";
                }
            }
        }

        #endregion
    }
}
