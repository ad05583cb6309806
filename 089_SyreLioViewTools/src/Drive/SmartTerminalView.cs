using System;
using System.ComponentModel;
using System.Windows.Forms;
using SyreLio.Controller.Action;
using SyreLio.Tools.Action.CustomCommands;
using SyreLio.Tools.Model;

namespace SyreLio.View.Tools.Drive
{
    /// <summary>
    /// The terminal itself, a Windows Forms control hosted by the terminal tool views: a command
    /// line whose text is sent to the targets on Enter, and the echo of every reply below the
    /// earlier ones. The text shown is kept in the tool model's TerminalText.
    /// </summary>
    public class SmartTerminalView : UserControl
    {
        private SmartTerminalToolModel _toolModel;
        private RichTextBoxEx _outputTextBox;
        private TextBox _commandTextBox;

        public SmartTerminalView()
        {
            InitializeComponent();
        }

        public IToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                // A model of another type leaves the terminal without one, as the views above do.
                if (_toolModel != null)
                {
                    _toolModel.EchoBufferChanged -= ToolModel_EchoBufferChanged;
                    _toolModel.ClearRichTextBoxEvent -= ToolModel_ClearRichTextBoxEvent;
                    _toolModel.LoadAndPlayEvent -= ToolModel_LoadAndPlayEvent;
                    _toolModel.PropertyChanged -= ToolModel_PropertyChanged;
                }

                _toolModel = value as SmartTerminalToolModel;
                _outputTextBox.Text = _toolModel != null ? _toolModel.TerminalText : string.Empty;

                if (_toolModel != null)
                {
                    _toolModel.EchoBufferChanged += ToolModel_EchoBufferChanged;
                    _toolModel.ClearRichTextBoxEvent += ToolModel_ClearRichTextBoxEvent;
                    _toolModel.LoadAndPlayEvent += ToolModel_LoadAndPlayEvent;
                    _toolModel.PropertyChanged += ToolModel_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Sends the command line as the terminal's typed line; each reply comes back as an echo.
        /// </summary>
        public void SendCommandLine()
        {
            if (_toolModel == null || string.IsNullOrWhiteSpace(_commandTextBox.Text))
            {
                return;
            }

            string line = _commandTextBox.Text;
            _commandTextBox.Clear();
            SendLine(line);
        }

        /// <summary>
        /// Runs the line as the terminal's typed line: it is put after the prompt as the last line of
        /// the tool's TerminalText, where RunCustomCommandsAction reads it, keeps it in the history
        /// (and the trace) and sends it.
        /// </summary>
        private void SendLine(string line)
        {
            if (_toolModel.EchoCommand)
            {
                AppendLine(line);
            }

            _toolModel.TerminalText = _outputTextBox.Text + _toolModel.CurrentCommandAxis + ">" + line;
            var action = ActionsRepository.Instance.GetIAction(typeof(RunCustomCommandsAction)) as RunCustomCommandsAction;
            if (action != null)
            {
                action.Execute(_toolModel);
            }
        }

        /// <summary>
        /// The command that Load and Play made from its file is sent as a typed line.
        /// </summary>
        private void ToolModel_LoadAndPlayEvent()
        {
            SendLine(_toolModel.CommandModel.Commands[_toolModel.CommandModel.Commands.Count - 1].CommandBody);
        }

        private void ToolModel_EchoBufferChanged()
        {
            string echo = _toolModel.EchoBuffer;
            if (string.IsNullOrEmpty(echo))
            {
                return;
            }

            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => AppendLine(echo)));
            }
            else
            {
                AppendLine(echo);
            }
        }

        private void ToolModel_ClearRichTextBoxEvent(object sender, EventArgs e)
        {
            _outputTextBox.Clear();
            _toolModel.TerminalText = string.Empty;
        }

        /// <summary>
        /// A command picked from the saved command list is put on the command line.
        /// </summary>
        private void ToolModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AddedTerminalText" && _toolModel.AddedTerminalText != null)
            {
                _commandTextBox.Text = _toolModel.AddedTerminalText;
                _commandTextBox.SelectionStart = _commandTextBox.Text.Length;
            }
        }

        private void AppendLine(string text)
        {
            _outputTextBox.AppendText(text + Environment.NewLine);
            if (_toolModel != null)
            {
                _toolModel.SetTerminalText(_outputTextBox.Text, true);
            }
        }

        private void CommandTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                SendCommandLine();
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        private void InitializeComponent()
        {
            _outputTextBox = new RichTextBoxEx { Dock = DockStyle.Fill, ReadOnly = true };
            _commandTextBox = new TextBox { Dock = DockStyle.Bottom };
            _commandTextBox.KeyDown += CommandTextBox_KeyDown;
            Controls.Add(_outputTextBox);
            Controls.Add(_commandTextBox);
            Name = "SmartTerminalView";
        }
    }
}
