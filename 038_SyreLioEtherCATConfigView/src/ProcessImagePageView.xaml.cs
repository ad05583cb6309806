/*
 * WPF user control code-behind that loads its XAML markup and holds a class-wide Common.Logging
 * logger.
 */
namespace SyreLio.EtherCATConfig.View
{
    using System.Windows.Controls;
    using Common.Logging;

    /// <summary>
    /// Interaction logic for ProcessImagePageView.xaml
    /// </summary>
    public partial class ProcessImagePageView : UserControl
    {
        // Logger
        private static readonly ILog Log = LogManager.GetLogger(typeof(ProcessImagePageView));
        public ProcessImagePageView()
        {
            // Builds the controls declared in the XAML.
            this.InitializeComponent();
        }
    }
}
