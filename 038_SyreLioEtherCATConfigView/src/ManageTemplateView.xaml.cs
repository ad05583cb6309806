namespace SyreLio.EtherCATConfig.View
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for ManageTemplateView.xaml: the dialog of the start-up command templates
    /// (ManageUserInitViewModel) or of the input or output mapping templates (ManageFmmuInputViewModel,
    /// ManageFmmuOutputViewModel), whichever the configuration view hands it as its DataContext.
    /// </summary>
    public partial class ManageTemplateView : Window
    {
        public ManageTemplateView()
        {
            this.InitializeComponent();
        }
    }
}
