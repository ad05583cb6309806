using System.Windows.Controls;
using SyreLio.DriveProgramming.ViewModel;

namespace SyreLio.DriveProgramming.View
{
    /// <summary>
    /// The watch list below the program editor; DriveProgrammingView1 sets its WatchViewModel.
    /// </summary>
    public partial class WatchView : UserControl
    {
        public WatchView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A name typed in a row selects the row and opens its completion list (IsEditing); a text
        /// the model sets is no typing.
        /// </summary>
        private void VarName_TextChanged(object sender, TextChangedEventArgs e)
        {
            var box = (TextBox)sender;
            var row = box.DataContext as WatchVariableViewModel;
            if (row != null && box.IsKeyboardFocused)
            {
                watchGrid.SelectedItem = row;
                row.IsEditing = true;
            }
        }
    }
}
