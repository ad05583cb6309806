/*
 * Window that sets a new SelectDeviceRevisionViewModel as its DataContext and exposes that view
 * model and its tool model to callers.
 */
namespace SyreLio.EtherCATConfig.View
{
    using System.Windows;
    using SyreLio.EtherCATConfig.Model;
    using SyreLio.EtherCATConfig.ViewModel;

    /// <summary>
    /// Interaction logic for SelectDeviceRevisionView.xaml
    /// </summary>
    public partial class SelectDeviceRevisionView : Window
    {
        /// <summary>
        /// Reads and writes through the view model, so it throws NullReferenceException if
        /// DataContext has been replaced by another type.
        /// </summary>
        public EtherCATConfigToolModel ToolModel
        {
            get { return (DataContext as SelectDeviceRevisionViewModel).EtherCATConfigToolModel; }
            set { (DataContext as SelectDeviceRevisionViewModel).EtherCATConfigToolModel = value; }
        }

        public SelectDeviceRevisionView()
        {
            this.InitializeComponent();
            DataContext = new SelectDeviceRevisionViewModel();
        }

        /// <summary>
        /// Returns the view model as object, or null if DataContext is another type.
        /// </summary>
        public object GetModel()
        {
            return this.DataContext as SelectDeviceRevisionViewModel;
        }
    }
}
