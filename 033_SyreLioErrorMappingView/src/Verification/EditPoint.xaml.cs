using System.Windows;
using System.Windows.Controls;

namespace SyreLio.ErrorMapping.View.Verification
{
    /// <summary>
    /// Interaction logic for EditPoint.xaml
    /// </summary>
    public partial class EditPoint : Window
    {
        /// <summary>
        /// The code-behind only loads the XAML. No logic lives here.
        /// </summary>
        public EditPoint()
        {
            InitializeComponent();
        }
    }
}
