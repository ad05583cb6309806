using System.Windows.Controls;
using SyreLio.Core.Model;
using SyreLio.DriveProgramming.Model.Interface;

namespace SyreLio.DriveProgramming.View
{
    /// <summary>
    /// The program editor's tooltip for a command or variable. Its help key is the symbol's, so F1
    /// on the tooltip opens that help page.
    /// </summary>
    public partial class EditorTooltipView : UserControl, IHelpService
    {
        public EditorTooltipView()
        {
            InitializeComponent();
        }

        public string HelpKey
        {
            get
            {
                IEritorTooltipViewModel model = DataContext as IEritorTooltipViewModel;
                return model != null ? model.HelpKey : null;
            }
        }
    }
}
