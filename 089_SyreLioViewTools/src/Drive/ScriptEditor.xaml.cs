using System.Windows;

namespace SyreLio.View.Tools.Drive
{
    /// <summary>
    /// Dialog in which the terminal's command list is edited; its DataContext is the terminal's
    /// ScriptEditorViewModel, whose commands receive this window as their parameter.
    /// </summary>
    public partial class ScriptEditor : Window
    {
        public ScriptEditor()
        {
            InitializeComponent();
        }
    }
}
