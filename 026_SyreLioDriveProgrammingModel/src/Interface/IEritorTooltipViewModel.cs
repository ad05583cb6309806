/*
 * Declares the editable text fields a tooltip view model exposes: name, description, type, value
 * and help key.
 */
using System.ComponentModel;

namespace SyreLio.DriveProgramming.Model.Interface
{
    public interface IEritorTooltipViewModel
    {
        string Name { get; set; }
        string Description { get; set; }
        string Type { get; set; }
        string Value { get; set; }
        string HelpKey { get; set; }
    }
}
