/*
 * A user control in which double-clicking the list runs the same command as the select-tool
 * button, so both gestures pick a tool the same way.
 */
using System.Windows;
using System.Windows.Controls;
using SyreLio.Controller.Action;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Main.Model;
using SyreLio.Controller.Command;

namespace SyreLio.View.Tools
{
    /// <summary>
    /// Interaction logic for ToolSelector.xaml
    /// </summary>
    public partial class ToolSelector : UserControl
    {
        public ToolSelector()
        {
            InitializeComponent();
        }

        private void ListView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Runs the button's bound command with a null parameter, whatever item was clicked.
            this.SelectToolButton.Command.Execute(null);
        }
    }
}
