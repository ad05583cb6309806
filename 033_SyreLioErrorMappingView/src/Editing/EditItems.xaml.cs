using System.Windows;

namespace SyreLio.ErrorMapping.View.Editing
{
    /// <summary>
    /// Interaction logic for EditItems.xaml: the window that edits a range of a table's points.
    /// Its view model is an EditItemsVM.
    /// </summary>
    public partial class EditItems : Window
    {
        public EditItems()
        {
            InitializeComponent();
        }
    }
}
