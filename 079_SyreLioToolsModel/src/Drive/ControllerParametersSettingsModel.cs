using SyreLio.Core.PropertyGrid.PropertyGridModels;
using PresentationParameterAttribute = SyreLio.Core.PropertyGrid.PropertyGridAttribute.PresentationParameterAttribute;
using PropSortAttribute = SyreLio.Core.PropertyGrid.PropertyGridAttribute.PropSortAttribute;
using SyreLio.Core.Tools;
using SyreLio.Settings.Model;

namespace SyreLio.Tools.Model.Drive
{
    /// <summary>
    /// Controller Parameters Settings Model
    /// </summary>
    public class ControllerParametersSettingsModel : ToolModel
    {
    }
}
