/*
 * Exposes the tool model of a hosted SmartTerminalView as this control's own, reading and writing
 * it through the child of wfh. The separate view model receives that model only once, at
 * construction, so later ToolModel changes do not reach it.
 */
using System.Windows.Controls;
using SyreLio.Core.Model;
using SyreLio.Tools.Model;

namespace SyreLio.View.Tools.Drive
{
    /// <summary>
    /// Interaction logic for SmartTerminalExtendedView.xaml
    /// </summary>
    public partial class SmartTerminalExtendedView : UserControl, IToolView, IHelpService
    {
        public SmartTerminalExtendedView()
        {
            InitializeComponent();
            // This reads ToolModel through wfh, so it must follow InitializeComponent, which
            // assigns that field.
            DataContext = new SmartTerminalExtendedViewModel { ToolModel = ToolModel };
        }

        public IToolModel ToolModel
        {
            // If the child is not a SmartTerminalView, the as-cast yields null and both accessors
            // throw NullReferenceException.
            get { return ((wfh.Child as SmartTerminalView).ToolModel); }
            set { (wfh.Child as SmartTerminalView).ToolModel = value; }
        }

        #region IHelpService Members

        /// <summary>
        /// Throws when the tool model is null.
        /// </summary>
        public string HelpKey { get { return ToolModel.HelpKey; } }

        #endregion IHelpService Members
    }

    public class SmartTerminalExtendedViewModel
    {
        private SmartTerminalToolModel _toolModel = null;

        #region Tool Model

        public IToolModel ToolModel
        {
            get { return _toolModel; }
            // A model of any type other than SmartTerminalToolModel is stored as null, so the
            // getter then returns null.
            set { if (_toolModel != value) _toolModel = value as SmartTerminalToolModel; }
        }

        #endregion Tool Model
    }
}
