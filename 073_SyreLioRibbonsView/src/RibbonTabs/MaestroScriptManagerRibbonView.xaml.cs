using System.Windows;
using System.Windows.Controls;
using SyreLio.Ribbons.ViewModel.RibbonTabs;

namespace SyreLio.Ribbons.View.RibbonTabs
{
    public partial class MaestroScriptManagerRibbonView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the tab's buttons act through its view model.
        /// </summary>
        public MaestroScriptManagerRibbonView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The typed number of axes reaches the tool model only through the axes view model's
        /// check, which puts the count it accepted back in the text box.
        /// </summary>
        private void AxisTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var axesMotion = ((FrameworkElement)sender).DataContext as MaestroMultiAxesMotionBaseRibbonViewModel;
            if (axesMotion != null && axesMotion.ToolModel != null)
            {
                axesMotion.IsLegalNumOfAxesValue();
            }
        }

        /// <summary>
        /// The typed first axis reaches the tool model only through the axes view model's check,
        /// which puts the axis it accepted back in the text box.
        /// </summary>
        private void StartAxisTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var axesMotion = ((FrameworkElement)sender).DataContext as MaestroMultiAxesMotionBaseRibbonViewModel;
            if (axesMotion != null && axesMotion.ToolModel != null)
            {
                axesMotion.IsLegalStartAxisValue();
            }
        }
    }
}
