using System.Text;
using SyreLio.Tools.Model;
using SyreLio.Ribbons.Core.Properties;

namespace SyreLio.Ribbons.Core.ViewModel
{
    /// <summary>
    /// Represents an item displayed in the targets filter menu.
    /// </summary>
    public class FilterTargetItem
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="filter">The filter.</param>
        public FilterTargetItem(TargetsFilterEnum filter)
        {
            this.Filter = filter;
        }

        /// <summary>
        /// The filter.
        /// </summary>
        public TargetsFilterEnum Filter { get; set; }

        /// <summary>
        /// The text shown in the UI.
        /// </summary>
        /// <returns>Filter name resource.</returns>
        public override string ToString()
        {
            // The resource key is the enum member name plus "_TargetFilterText", so Local becomes
            // "Local_TargetFilterText"; renaming a member needs a matching resource entry, or null
            // is returned.
            return Resources.ResourceManager.GetString(string.Format("{0}_TargetFilterText", this.Filter.ToString()));
        }
    }
}
