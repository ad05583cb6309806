/*
 * Shows the inputs-and-outputs page as a WPF user control whose bindings read the page model
 * assigned through PageModel, which also becomes its data context.
 */
namespace SyreLio.Tuner.View
{
    using System.Windows;
    using System.Windows.Controls;
    using SyreLio.Tuner.Model;
    using SyreLio.Tuner.ViewModel;
    using SyreLio.Core.UI.WPF;
    using SyreLio.Core.UI.WPF.TreeWithPages;

    /// <summary>
    /// Interaction logic for InputAndOutputPageControl.xaml
    /// </summary>
    public partial class InputAndOutputPageControl : UserControl, ITunerPageView
    {
        #region Private members.

        private InputsAndOutputsPageVM _pageModel;

        #endregion

        #region Constructor/Destructor.

        public InputAndOutputPageControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Public methods.

        public IPageModel PageModel
        {
            get { return this._pageModel; }
            set
            {
                // A model of another type becomes null through the as cast, leaving the getter and
                // bindings with nothing.
                this._pageModel = value as InputsAndOutputsPageVM;
                this.DataContext = this._pageModel;
            }
        }

        #endregion
    }
}
