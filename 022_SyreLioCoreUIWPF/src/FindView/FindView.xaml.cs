namespace SyreLio.Core.UI.WPF.FindView
{
    using System.Windows;

    /// <summary>
    /// Find dialog over a FindViewModel; Find closes it with a true dialog result, Cancel with
    /// false.
    /// </summary>
    public partial class FindView : Window
    {
        public FindView()
        {
            InitializeComponent();
        }

        private void Find_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
