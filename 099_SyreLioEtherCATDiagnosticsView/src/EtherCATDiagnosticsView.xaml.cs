namespace SyreLio.EtherCATDiagnostics.View
{
    using SyreLio.Core.Model;
    using SyreLio.EtherCATDiagnostics.ViewModel;
    using SyreLio.Tools.Model;
    using SyreLio.View.Tools;

    /// <summary>
    /// Interaction logic for EtherCATDiagnosticsView.xaml
    /// </summary>
    public partial class EtherCATDiagnosticsView : IToolView, IHelpService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EtherCATDiagnosticsView"/> class.
        /// </summary>
        public EtherCATDiagnosticsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the tool model.
        /// </summary>
        /// <value>The tool model.</value>
        public IToolModel ToolModel
        {
            get
            {
                // A DataContext of any type other than EtherCatDiagnosticsViewModel throws here.
                // Only a null DataContext yields null.
                return this.DataContext != null ? (this.DataContext as EtherCatDiagnosticsViewModel).ToolModel : null;
            }

            set
            {
                // While there is no DataContext, an assigned value is dropped.
                if (this.DataContext != null)
                {
                    (this.DataContext as EtherCatDiagnosticsViewModel).ToolModel = value;
                }
            }
        }

        /// <summary>
        /// Gets the help key.
        /// Key used to launch the help for the current presented content.
        /// </summary>
        public string HelpKey
        {
            get
            {
                // IToolModel extends IHelpService, so the key comes from the tool model. A null
                // tool model throws NullReferenceException.
                return this.ToolModel.HelpKey;
            }
        }
    }
}
