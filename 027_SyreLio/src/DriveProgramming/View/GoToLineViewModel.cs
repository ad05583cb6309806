using SyreLio.Core.Base.Interfaces;

namespace SyreLio.DriveProgramming.View
{
    /// <summary>
    /// What the go to line dialog shows and acts on; the editor fills it in before showing the
    /// dialog.
    /// </summary>
    public class GoToLineViewModel : IGoToLineViewModel
    {
        public int Line { get; set; }

        public string LineRange { get; set; }

        public IEditor Editor { get; set; }
    }
}
