/*
 * Hosts the protections page and binds it to its page model. Assigning PageModel keeps the value
 * only if it is a ProtectionsPageVM, and null otherwise, and makes it the DataContext for the XAML
 * bindings.
 */
using System.Windows.Controls;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Tuner.ViewModel;

namespace SyreLio.Tuner.View
{
    /// <summary>
    /// Interaction logic for ProtectionsPageControl.xaml
    /// </summary>
    public partial class ProtectionsPageControl : UserControl, Model.ITunerPageView
    {
        private ProtectionsPageVM _pageModel;

        public ProtectionsPageControl()
        {
            this.InitializeComponent();
        }

        public IPageModel PageModel
        {
            get { return _pageModel; }
            set { _pageModel = value as ProtectionsPageVM; DataContext = _pageModel; }
        }
    }
}
