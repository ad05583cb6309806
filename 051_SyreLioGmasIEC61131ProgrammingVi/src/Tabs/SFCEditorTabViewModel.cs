using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;

namespace SyreLio.GmasIEC61131Programming.ViewModel
{
    /// <summary>
    /// The tab of an SFC program; it carries the level-two layout the editor opens with.
    /// </summary>
    public class SFCEditorTabViewModel : EditorTabViewModel
    {
        public SFCEditorTabViewModel(ProgramModel program, SfcLevelTwoStartupLayout levelTwoLayout = null)
            : base(program)
        {
            SfcLevelTwoStartupLayout = levelTwoLayout;
        }

        /// <summary>
        /// Null when the SFC editor opens without level-two editors.
        /// </summary>
        public SfcLevelTwoStartupLayout SfcLevelTwoStartupLayout { get; private set; }
    }
}
