using SyreLio.DriveProgramming.Model.Interface;

namespace SyreLio.DriveProgramming.View
{
    /// <summary>
    /// What the editor tooltip shows; DriveProgrammingUtils.GetEditorTooltip fills it in before
    /// handing it to the view.
    /// </summary>
    public class EditorTooltipViewModel : IEritorTooltipViewModel
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string Type { get; set; }

        public string Value { get; set; }

        public string HelpKey { get; set; }
    }
}
