/*
 * Hosts the summary page and makes its page model the DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.ViewModel;
using SyreLio.Core.UI.WPF.TreeWithPages;

namespace SyreLio.Tuner.View
{
    /// <summary>
    /// Interaction logic for SummaryPageControl.xaml
    /// </summary>
    public partial class SummaryPageControl : UserControl, Model.ITunerPageView
    {
        private SummaryPageVM _pageModel;
        public SummaryPageControl()
        {
            this.InitializeComponent();
        }

        public IPageModel PageModel {
            get {
                return _pageModel;
            }
            set {
                // An assignment equal to the current model is skipped, so the DataContext is not
                // reset. A value of another type is stored as null.
                if (_pageModel != value) {
                    _pageModel = value as SummaryPageVM;
                    this.DataContext = _pageModel;
                }
            }
        }
    }
}
