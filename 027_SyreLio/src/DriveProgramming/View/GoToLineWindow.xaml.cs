using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.Base.Interfaces;

namespace SyreLio.DriveProgramming.View
{
    /// <summary>
    /// Go to line dialog (Ctrl+G in the program editor): OK moves the editor to the line typed,
    /// when the document has that line.
    /// </summary>
    public partial class GoToLineWindow : Window
    {
        public GoToLineWindow()
        {
            InitializeComponent();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            // The typed text reaches the view model only when the focus leaves the box.
            lineBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            IGoToLineViewModel viewModel = DataContext as IGoToLineViewModel;
            if (viewModel == null || viewModel.Editor == null)
            {
                DialogResult = false;
                return;
            }

            if (viewModel.Line < 1 || viewModel.Line > viewModel.Editor.Lines.Length)
            {
                return;
            }

            viewModel.Editor.GoTo(viewModel.Line);
            DialogResult = true;
        }
    }
}
