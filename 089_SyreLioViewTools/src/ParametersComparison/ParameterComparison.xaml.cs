using System.Windows;
using SyreLio.Tools.Model;
using SyreLio.View.Model.ParameterComparison;
using System.Windows.Controls;
using SyreLio.Core.Model;

namespace SyreLio.View.Tools.ParametersComparison
{
    /// <summary>
    /// Interaction logic for ParameterComparison.xaml
    /// </summary>
    public partial class ParameterComparison : UserControl, IToolView, IHelpService
    {
        /// <summary>
        /// Constructor for a ParameterComparison 
        /// </summary>
        public ParameterComparison()
        {
            InitializeComponent();

            // The view model must exist before ToolModel is set, since that property only forwards
            // to it.
            this.DataContext = new ParameterComparisonViewModel() { ToolModel = this.ToolModel };
        }
        /// <summary>
        /// Gets or sets the ToolModel. This property 
        /// specifies the ToolModel of  ViewModel as parameter comparison.
        /// </summary>
        public IToolModel ToolModel
        {
            get
            {
                return this.DataContext != null ? (this.DataContext as ParameterComparisonViewModel).ToolModel : null;
            }
            set
            {
                // While there is no DataContext, an assigned value is dropped.
                if (this.DataContext != null)
                {
                    (this.DataContext as ParameterComparisonViewModel).ToolModel = value;
                }
            }
        }
    

        public string HelpKey
        {
            // A null ToolModel makes the read throw.
            get { return this.ToolModel.HelpKey; }
        }

    }
}
