/*
 * Hosts the settling-window parameters page and makes its page model the DataContext for the XAML
 * bindings.
 */
using System.Windows;
using System.Windows.Controls;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.ViewModel;
using SyreLio.Core.UI.WPF.TreeWithPages;

namespace SyreLio.Tuner.View
{
    /// <summary>
    /// Interaction logic for SettlingWindowParametersPageControl
    /// </summary>
    public partial class SettlingWindowParametersPageControl : UserControl, Model.ITunerPageView
    {
        //------------------------------------------------------------------------
        private SettlingWindowParametersPageVM _pageModel;
        //------------------------------------------------------------------------
        public SettlingWindowParametersPageControl()
        {
            InitializeComponent();
        }
        //------------------------------------------------------------------------

        //------------------------------------------------------------------------
        public Core.UI.WPF.TreeWithPages.IPageModel PageModel {
            get {
                return _pageModel;
            }
            set {
                // The as cast stores null when the host passes a different page model type, and
                // that also clears the DataContext. There is no equality check, so reassigning the
                // same model just sets the same DataContext again.
                _pageModel = value as SettlingWindowParametersPageVM;
                this.DataContext = _pageModel;
            }
        }
        //------------------------------------------------------------------------
    }
}
