using System.Collections.Generic;
using SyreLio.GmasIEC61131Programming.ViewModel;

namespace SyreLio.GmasIEC61131Programming.View.TabContainer
{
    /// <summary>
    /// Open tab pages by component name.
    /// </summary>
    public class BaseTabPages : Dictionary<string, ComponentTabViewModel>
    {
    }

    /// <summary>
    /// The pages of a project closed for a while (its properties change): the program or graphic
    /// name, or the page type name for project tools, with the type of the page.
    /// </summary>
    public class TemporaryClosedTabPages : Dictionary<string, System.Type>
    {
    }
}
