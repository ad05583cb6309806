using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.PropertyGrid.Utils;
using System.Collections.ObjectModel;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    /// <summary>
    /// SupportFeatureChangedHandler
    /// </summary>
    public class SupportFeatureChangedHandler : IPropItemChangedHandler
    {
        #region Methods

        /// <summary>
        /// Executes after SupportFeature changing.
        /// </summary>
        /// <param name="changedProperty">The sender.</param>
        /// <param name="propertyList">The property list.</param>
        /// <param name="refresh">if set to <c>true</c> [refresh].</param>
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            // Always requests a grid refresh, whatever the new value. No other property is touched
            // here.
            refresh = true;
        }
        #endregion
    }
}
