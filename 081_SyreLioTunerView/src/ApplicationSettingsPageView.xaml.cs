/*
 * Settings page view whose PageModel setter keeps only an ApplicationConfigPageVM and makes it the
 * DataContext.
 */
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.ViewModel;
using System.Windows.Controls;

namespace SyreLio.Tuner.View
{
    public partial class ApplicationSettingsPageView : UserControl, ITunerPageView
    {
        private ApplicationConfigPageVM _pageModel;

        public ApplicationSettingsPageView()
        {
            InitializeComponent();
        }


        public IPageModel PageModel
        {
            get
            {
                return _pageModel;
            }
            set
            {
                // The as cast turns any other IPageModel into null, so both the getter and the
                // DataContext then become null and the page's bindings lose their source.
                this._pageModel = value as ApplicationConfigPageVM;
             
                this.DataContext = this._pageModel;
            }
        }

        
    }
}
