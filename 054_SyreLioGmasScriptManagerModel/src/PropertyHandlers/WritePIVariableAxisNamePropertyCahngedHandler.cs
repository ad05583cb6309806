/*
 * Rebuilds the choices of the "PIVariable" entry when a new target model is chosen, and keeps the
 * earlier selection where the new target has a matching variable. Existing ListItemModel entries
 * are reused when they match by reference, or by the same Name and Index, so the grid keeps the
 * same item objects. Unmatched variables get new items named after the variable. If the selection
 * does not end up among the new items, the first item is selected.
 */
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class WritePIVariableAxisNamePropertyCahngedHandler : IPropItemChangedHandler
    {
        #region IPropItemChangedHandler Members

        public void Execute(IPropItem changedProperty, System.Collections.ObjectModel.Collection<IPropItem> propertyList, out bool refresh)
        {
            refresh = false;

            // A null value is allowed and leaves everything unchanged; any other type fails the
            // direct cast.
            ScriptTargetModel selectedModel = (ScriptTargetModel)changedProperty.GetValue();
            if (selectedModel != null)
            {
                IPropItem pIVariableProperty = propertyList.FirstOrDefault(x => x.Name == "PIVariable");
                if (pIVariableProperty != null)
                {
                    ScriptPIVariable prevValue = pIVariableProperty.GetValue() as ScriptPIVariable;
                    ListItemModel newSelectedItem = null;
                    BetterObservableCollection<ListItemModel> items = new BetterObservableCollection<ListItemModel>();
                    // A target with no PI variables leaves the old choices and value untouched.
                    if (selectedModel.PIVariables != null && selectedModel.PIVariables.Count > 0)
                    {
                        foreach (ScriptPIVariable piVariable in selectedModel.PIVariables)
                        {
                            ListItemModel listItemModel = null;
                            foreach (ListItemModel item in pIVariableProperty.ValuesList)
                            {
                                ScriptPIVariable pIVariableItem = item.Value as ScriptPIVariable;
                                // Match by reference first, otherwise by Name together with Index.
                                if (pIVariableItem == piVariable || (pIVariableItem.Name == piVariable.Name && pIVariableItem.Index == piVariable.Index))
                                {
                                    listItemModel = item;
                                    break;
                                }
                            }

                            if (listItemModel == null)
                                listItemModel = new ListItemModel() { DisplayName = piVariable.Name, Value = piVariable };
                            items.Add(listItemModel);

                            if (prevValue != null)
                            {
                                // Same matching rule as for the items; if several variables match,
                                // the last one wins.
                                if (prevValue == piVariable || (prevValue.Index == piVariable.Index && prevValue.Name == piVariable.Name))
                                {
                                    newSelectedItem = listItemModel;
                                }
                            }
                        }

                        // The list is replaced before selecting, so the chosen item is one of the
                        // new choices.
                        pIVariableProperty.ValuesList = items;

                        if (newSelectedItem != null)
                        {
                            pIVariableProperty.SetValue(newSelectedItem);
                        }

                        // Falls back to items[0] when there was no earlier value, no match, or a
                        // current value outside the new list; items has at least one element here
                        // because PIVariables was non-empty.
                        if (pIVariableProperty.GetValue() == null || !items.Contains<object>(pIVariableProperty.GetCurrentValue()))
                        {
                            pIVariableProperty.SetValue(items[0]);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
