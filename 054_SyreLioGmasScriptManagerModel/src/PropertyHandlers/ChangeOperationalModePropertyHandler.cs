/*
 * Shows the InitModeValue hint in that property's SecondDescription while the operational mode is
 * allocated_mode, and clears it otherwise. refresh becomes true only when an InitModeValue
 * property exists.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.GmasScriptManager.Model.Properties;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class ChangeOperationalModePropertyHandler : IPropItemChangedHandler
    {
        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            changedProperty.FromHandler = true;
            refresh = false;
            var activeProperty = changedProperty;
            // The direct cast means InitModeValue, when present, must be a PropItem<double>.
            var paramProperty = (PropItem<double>)propertyList.FirstOrDefault(x => x.Name == "InitModeValue");
            if (paramProperty != null)
            {
                paramProperty.FromHandler = true;
                // A null mode counts as not allocated, so the hint is cleared.
                if (activeProperty.GetValue() != null && (OPM402)activeProperty.GetValue() == OPM402.allocated_mode)
                {
                    paramProperty.SecondDescription = Resources.InitModeValueSecondDescription;
                }
                else
                {
                    paramProperty.SecondDescription = "";
                }
                paramProperty.FromHandler = false;
                refresh = true;
            }
        }
    }

}
