/*
 * Keeps a SmartTerminalToolViewModel as DataContext and passes each tool model to both it and the
 * hosted SmartTerminalView. Setting the model also moves the ShowScriptEditorDialogEvent
 * subscription. When the view model raises that event, a modal ScriptEditor opens, bound to the
 * view model's ScriptEditorVM.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.Tools.Model;
using SyreLio.View.Model.SmartTerminal;

namespace SyreLio.View.Tools.Drive
{
    /// <summary>
    /// Interaction logic for SmartTerminalToolView.xaml
    /// </summary>
    public partial class SmartTerminalToolView : UserControl, IToolView, IHelpService
    {
        private ScriptEditor _scriptEditor;

        public SmartTerminalToolView()
        {
            InitializeComponent();

            // The right-hand ToolModel is evaluated before DataContext is replaced, so it comes
            // from whatever DataContext is in place at that moment.
            this.DataContext = new SmartTerminalToolViewModel { ToolModel = ToolModel };
        }

        #region Tool Model

        public IToolModel ToolModel
        {
            get
            {
                // A DataContext of another type makes the as-cast null, and reading ToolModel then
                // throws.
                if (DataContext != null)
                    return (DataContext as SmartTerminalToolViewModel).ToolModel;

                return null;
            }
            set
            {
                // While DataContext is null, the setter does nothing, not even forwarding the
                // model to the child view.
                if (DataContext != null)
                {
                    if ((DataContext as SmartTerminalToolViewModel).ToolModel != null)
                    {
                        // Detaching before the swap keeps the handler from being attached twice
                        // when one model replaces another.
                        this.UnregisterToToolModelEvents();
                    }

                    (DataContext as SmartTerminalToolViewModel).ToolModel = value;

                    (wfh.Child as SmartTerminalView).ToolModel = value;

                    // This checks the model the view model actually stored, not value, so a value
                    // it dropped to null leaves no subscription.
                    if ((DataContext as SmartTerminalToolViewModel).ToolModel != null)
                    {
                        this.RegisterToToolModelEvents();
                    }
                }
            }
        }

        private void RegisterToToolModelEvents()
        {
            (DataContext as SmartTerminalToolViewModel).ShowScriptEditorDialogEvent += OpenScriptEditorDialog;
        }

        private void UnregisterToToolModelEvents()
        {
            (DataContext as SmartTerminalToolViewModel).ShowScriptEditorDialogEvent -= OpenScriptEditorDialog;
        }

        #endregion Tool Model

        #region IHelpService Members

        public string HelpKey { get { return ToolModel.HelpKey; } }

        #endregion IHelpService Members

        #region ShowScriptEditor

        private void OpenScriptEditorDialog(object sender, EventArgs e)
        {
            SmartTerminalToolModel toolModel = ToolModel as SmartTerminalToolModel;
            _scriptEditor = new ScriptEditor();
            _scriptEditor.DataContext = (this.DataContext as SmartTerminalToolViewModel).ScriptEditorVM;

            IntPtr mainWinhandle;
            // If the model is not a SmartTerminalToolModel, toolModel is null and this line
            // throws.
            if (toolModel.IsFloating)
            {
                mainWinhandle = new WindowInteropHelper(toolModel.FloatingToolWindow).Handle;
            }
            else
            {
                mainWinhandle = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            }
            // The window the tool is currently shown in becomes the editor's owner.
            new WindowInteropHelper(_scriptEditor).Owner = mainWinhandle;
            // ShowDialog blocks until the editor is dismissed; the field is then cleared so no
            // reference is kept between openings.
            _scriptEditor.ShowDialog();
            _scriptEditor.Close();
            _scriptEditor = null;
        }

        #endregion ShowScriptEditor
    }
}
