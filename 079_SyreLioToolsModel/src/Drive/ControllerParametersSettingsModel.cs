using SyreLio.Core.PropertyGrid.PropertyGridModels;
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
