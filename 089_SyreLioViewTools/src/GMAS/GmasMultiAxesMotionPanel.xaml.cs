/*
 * Exposes the tool model and help key of a panel whose state lives in the view model it creates as
 * its DataContext; both properties read through that view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using SyreLio.Core.Model;
using SyreLio.Tools.Model;
using SyreLio.View.Model.GMAS;
using GalaSoft.MvvmLight.Messaging;

namespace SyreLio.View.Tools.GMAS
{
    /// <summary>
    ///     Interaction logic for GmasMultiAxesMotionPanel.xaml
    /// </summary>
    public partial class GmasMultiAxesMotionPanel : UserControl, IToolView, IHelpService
    {
        public GmasMultiAxesMotionPanel()
        {
            InitializeComponent();
            // The right-hand ToolModel is read before this assignment, so it is null unless a
            // DataContext already exists.
            DataContext = new GmasMultiAxesMotionToolViewModel() {ToolModel = ToolModel};
        }

        public IToolModel ToolModel
        {
            get { return DataContext != null ? (DataContext as GmasMultiAxesMotionToolViewModel).ToolModel : null; }
            set
            {
                // Without a DataContext the value is dropped.
                if (DataContext != null)
                    (DataContext as GmasMultiAxesMotionToolViewModel).ToolModel = value;
            }
        }

        public string HelpKey
        {
            // A null tool model throws.
            get { return ToolModel.HelpKey; }
        }
        
    }
}
