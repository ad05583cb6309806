namespace SyreLio.EtherCATConfig.View
{
    using SyreLio.EtherCATConfig.ViewModel;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MasterPageView.xaml
    /// </summary>
    public partial class MasterPageView : UserControl
    {
        public MasterPageView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// On main grid lost Focus
        /// </summary>
        /// <param name="sender"> sender</param>
        /// <param name="e">arguments</param>
        private void MainProprtyGridLostFocus(object sender, RoutedEventArgs e)
        {
            // LostFocus bubbles, so this runs whenever any element inside the grid loses focus.
            // Sender is always the grid. Without a MasterPageViewModel attached, the event is
            // ignored.
            if (this.DataContext is MasterPageViewModel)
            {
                (this.DataContext as MasterPageViewModel).MainProprtyGridLostFocus(sender, e);
            }
        }
    }
}
