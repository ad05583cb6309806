/*
 * Reacts when a PI variable is picked in the property grid. It copies the chosen variable's
 * display type into the "PIVariableType" entry and unlocks "PIVariableValue". When the changed
 * value is not a ScriptPIVariable, it clears and locks the value entry instead. It never asks for
 * a refresh.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Core.PropertyGrid;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.PropertyGrid.Utils;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class PIVariablePropertyChangedHandler : IPropItemChangedHandler
    {
        #region IPropItemChangedHandler Members

        public void Execute(IPropItem changedProperty, System.Collections.ObjectModel.Collection<IPropItem> propertyList, out bool refresh)
        {
            refresh = false;

            // Looked up once, before the branch, because both branches use it; a missing entry is
            // simply skipped.
            IPropItem valueProperty = propertyList.FirstOrDefault(x => x.Name == "PIVariableValue");

            var selectedVariable = changedProperty.GetValue() as ScriptPIVariable;
            if (selectedVariable != null)
            {
                var variableTypeProperty = propertyList.FirstOrDefault(x => x.Name == "PIVariableType");
                if (variableTypeProperty != null)
                    variableTypeProperty.SetValue(selectedVariable.DisplayType);
                if (valueProperty != null)
                    valueProperty.IsReadOnly = false;
            }
            else
            {
                if (valueProperty != null)
                {
                    // Cleared before locking so that a value left from the earlier variable does
                    // not stay shown in a read-only entry.
                    valueProperty.SetValue(null);
                    valueProperty.IsReadOnly = true;
                }
            }
        }

        #endregion
    }
}
