using System.Windows.Controls;

namespace SyreLio.Tuner.View
{
    /// <summary>
    /// Interaction logic for FrequncyEditorControl.xaml
    /// </summary>
    public partial class FrequncyEditorControl : UserControl
    {
        /// <summary>
        /// The frequency-list editor has no code-behind logic; its behaviour comes from its XAML
        /// and bindings.
        /// </summary>
        public FrequncyEditorControl()
        {
            InitializeComponent();
        }
    }
}
