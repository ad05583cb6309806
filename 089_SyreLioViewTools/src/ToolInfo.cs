/*
 * Describes one tool for display; every property besides InternalName is computed from it on each
 * read, as a resource-string lookup or an icon path.
 */
using System.Text;
using SyreLio.Tools.Model;
using SyreLio.Core.Base;

namespace SyreLio.View.Tools
{
    public class ToolInfo:ObservableObject
    {
        public string InternalName { get; set; }
        public string Name
        {
            get { return SyreLio.Tools.Model.Properties.Resources.ResourceManager.GetString(InternalName + "_Name"); }
        }
        public string IdelIcon
        {
            // For InternalName "Brush" this yields "Resources/ToolHeaderIcons/Brush_idle.png";
            // HoverIcon differs only by the "_hover" suffix.
            get { return string.Format("Resources/ToolHeaderIcons/{0}_idle.png",InternalName); }
        }
        public string HoverIcon
        {
            get { return string.Format("Resources/ToolHeaderIcons/{0}_hover.png", InternalName); }
        }
        public string Tooltip
        {
            get { return SyreLio.Tools.Model.Properties.Resources.ResourceManager.GetString(InternalName + "_Name"); }
        }
    }
}
