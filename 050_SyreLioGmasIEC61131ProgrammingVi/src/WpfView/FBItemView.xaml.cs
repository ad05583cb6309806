using System.Windows.Controls;

namespace SyreLio.GmasIEC61131Programming.View.WpfView
{
    /// <summary>
    /// Shows the function block selected in the editors or the depositary (its DataContext is the
    /// FBItemViewModel of the programming view model).
    /// </summary>
    public partial class FBItemView : UserControl
    {
        public FBItemView()
        {
            InitializeComponent();
        }
    }
}
