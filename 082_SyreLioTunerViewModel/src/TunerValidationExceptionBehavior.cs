/*
 * Mirrors WPF binding validation errors raised on a tuner parameters page into the page model's
 * InvalidProperties map and HasInvalidParam flag. OnValidationError finds the failing binding and
 * reduces its path to the last segment. It then looks for a property with that name on the page's
 * Model or on the page itself. Errors on list or property-grid properties are grouped per category
 * together with the item or cell that raised each one, and the page gets a combined message from
 * GetErrorsList. Errors on other properties keep one message per property name. The two private
 * dictionaries persist across events and drive both adding and removing page entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using SyreLio.Core;
using SyreLio.Core.PropertyGrid;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI.WPF;
using SyreLio.Core.UI.WPF.DoubleNumericUpDown;
using SyreLio.Core.WPF;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.Tuner.ViewModel
{
    public class TunerValidationExceptionBehavior : ValidationExceptionBehavior
    {
        /// <summary>
        /// Validation errors currently held per key, where a key is a property-grid category ID or
        /// a bound property name. On removal the list is emptied but the key stays, which is why
        /// Removed checks Count rather than ContainsKey.
        /// </summary>
        private Dictionary<string, List<ValidationError>> invalidList = new Dictionary<string, List<ValidationError>>();
        /// <summary>
        /// Parallel to invalidList for list and grid properties only: item i is the IPropItem or
        /// DataGridItem that raised error i, or null, so both lists must be added to and removed
        /// from at the same index.
        /// </summary>
        private Dictionary<string, List<object>> invalidObjectList = new Dictionary<string, List<object>>();
        /// <summary>
        /// Ordered (control type, dependency property) pairs searched by ExtractBinding; it is a
        /// list because PropertyGridUC appears twice and the order decides which binding wins.
        /// </summary>
        private List<KeyValuePair<Type, DependencyProperty>> _propertiesPerType = new List<KeyValuePair<Type, DependencyProperty>>();
        /// <summary>
        /// Registers binding sources in priority order: the PropertyGridUC view model binding is
        /// tried before its properties list, and both come before the grid, numeric, combo and
        /// check box bindings.
        /// </summary>
        public TunerValidationExceptionBehavior()
        {
            _propertiesPerType.Add(new KeyValuePair<Type, DependencyProperty>(typeof(PropertyGridUC), PropertyGridUC.ViewModelProperty));
            _propertiesPerType.Add(new KeyValuePair<Type, DependencyProperty>(typeof(PropertyGridUC), PropertyGridUC.PropertiesListProperty));
            _propertiesPerType.Add(new KeyValuePair<Type, DependencyProperty>(typeof(DataGrid), DataGrid.ItemsSourceProperty));
            _propertiesPerType.Add(new KeyValuePair<Type, DependencyProperty>(typeof(DoubleNumericUpDown), DoubleNumericUpDown.ValueProperty));
            _propertiesPerType.Add(new KeyValuePair<Type, DependencyProperty>(typeof(ExponentTextBox), ExponentTextBox.ValueProperty));
            _propertiesPerType.Add(new KeyValuePair<Type, DependencyProperty>(typeof(ComboBox), Selector.SelectedValueProperty));
            _propertiesPerType.Add(new KeyValuePair<Type, DependencyProperty>(typeof(CheckBox), ToggleButton.IsCheckedProperty));
        }
        /// <summary>
        /// Handles both Added and Removed events. Nothing is recorded when the sender's DataContext
        /// is not a ParametersPageModel, when no binding or path is found, or when neither the
        /// Model nor the page has a property named by the path's last segment; HasInvalidParam is
        /// updated only after all those checks pass.
        /// </summary>
        protected override void OnValidationError(object sender, ValidationErrorEventArgs e)
        {
            base.OnValidationError(sender, e);
            ParametersPageModel page = (sender as Control).DataContext as ParametersPageModel;
            BindingExpression binding = e.Error.BindingInError as BindingExpression;
            Binding exBinding;
            // Prefers the binding found by walking the source and its visual ancestors through
            // _propertiesPerType, which can be an enclosing grid's or property grid's binding
            // rather than the one that failed; the failing expression's own binding is used only
            // for non-visual sources.
            if (e.OriginalSource is DependencyObject)
            {
                exBinding = ExtractBinding(e.OriginalSource as DependencyObject);
            }
            else
            {
                exBinding = binding.ParentBinding;

            }
            if (exBinding == null || page == null)
            {
                return;
            }
            string Name = exBinding.Path.Path;
            if (Name == null)
            {
                return;
            }
            // Only the last segment is matched, so a path such as "Model.Gain" looks up "Gain".
            Name = Name.Split('.').Last();
            // Model is read by reflection, so a page without a Model property falls back to
            // matching its own properties.
            var model = page.GetType().GetProperty("Model");
            object value = null;
            if (model != null)
            {
                value = model.GetValue(page, null);
            }
            PropertyInfo prop = null;
            if (value != null)
            {
                prop = value.GetType().GetProperty(Name);
            }
            if (prop == null)
            {
                prop = page.GetType().GetProperty(Name);
            }
            if (prop == null)
            {
                return;
            }
            if (e.Action == ValidationErrorEventAction.Added)
            {
                // List-typed and PropertyGridVM properties can fail on many items at once, so
                // their errors are grouped and described item by item.
                if ((typeof(IList).IsAssignableFrom(prop.PropertyType)) || (prop.PropertyType == typeof(PropertyGridVM)))
                {
                    // When the DataContext's Tag is an IPropItem with a CategoryID, the error is
                    // grouped under that category instead of the bound property name.
                    var phrop = GetObj<IPropItem>(e.OriginalSource as Control, "Tag") as IPropItem;
                    string PropName = "";
                    if (phrop != null && phrop.CategoryID != null)
                    {
                        PropName = phrop.CategoryID;
                    }
                    else
                    {
                        PropName = prop.Name;
                    }
                    // Both lists are restarted when the key is new, holds null, or is no longer
                    // shown by the page, so errors left over after the page's map was cleared do
                    // not linger in the message.
                    if (!invalidList.ContainsKey(PropName) || (invalidList.ContainsKey(PropName) && invalidList[PropName] == null || !page.InvalidProperties.ContainsKey(PropName)))
                    {
                        invalidList[PropName] = new List<ValidationError>();
                        invalidObjectList[PropName] = new List<object>();
                    }
                    invalidList[PropName].Add(e.Error);
                    var properites = new Dictionary<Type, string>();
                    properites.Add(typeof(IPropItem), "Tag");

                    // The source object is the IPropItem in the DataContext's Tag; failing that,
                    // it is a DataGridItem built from the nearest DataGridCell ancestor and a
                    // FilterRow DataContext, kept only when both are found. A null is still added
                    // so the object list stays aligned with the error list.
                    var Selected = ExtractObject(e.OriginalSource as Control, properites);
                    if (Selected == null)
                    {
                        var gridItem = new DataGridItem(FindParent<DataGridCell>(e.OriginalSource as DependencyObject), GetObj<FilterRow>(e.OriginalSource as Control, "") as FilterRow);
                        if (gridItem.Row != null && gridItem.Column != null)
                        {
                            Selected = gridItem;
                        }
                    }
                    invalidObjectList[PropName].Add(Selected);
                    if (!page.InvalidProperties.ContainsKey(PropName))
                    {
                        // The combined message covers every error recorded under the key, each
                        // with whatever item details could be read.
                        var err = GetErrorsList(PropName);
                        if (err != null)
                        {
                            page.InvalidProperties.Add(PropName, err);
                        }
                        else
                        {
                            page.InvalidProperties.Add(PropName, e.Error.ErrorContent.ToString());
                        }
                    }
                    else
                    {
                        var err = GetErrorsList(PropName);
                        if (err != null)
                        {
                            page.InvalidProperties[PropName] = err;
                        }
                    }


                }
                else
                {
                    // Scalar properties track errors by property name only, and the page shows the
                    // latest error's text rather than a combined list.
                    if (!invalidList.ContainsKey(prop.Name) || (invalidList.ContainsKey(prop.Name) && invalidList[prop.Name] == null || !page.InvalidProperties.ContainsKey(prop.Name)))
                    {
                        invalidList[prop.Name] = new List<ValidationError>();
                    }
                    invalidList[prop.Name].Add(e.Error);
                    
                    // A DependentTextBox whose ParentVisibility is not Visible still has its error
                    // recorded in invalidList but does not set the page message.
                    var depText = e.OriginalSource as DependentTextBox;
                    if (depText == null || depText.ParentVisibility == Visibility.Visible)
                        page.InvalidProperties[prop.Name] = e.Error.ErrorContent.ToString();
                }
            }
            else if (e.Action == ValidationErrorEventAction.Removed)
            {
                // Removal repeats the grouping used on Added so that the same key is found.
                if ((typeof(IList).IsAssignableFrom(prop.PropertyType)) || (prop.PropertyType == typeof(PropertyGridVM)))
                {
                    var phrop = GetObj<IPropItem>(e.OriginalSource as Control, "Tag") as IPropItem;
                    string PropName = "";
                    if (phrop != null && phrop.CategoryID != null)
                    {
                        PropName = phrop.CategoryID;
                    }
                    else
                    {
                        PropName = prop.Name;
                    }
                    if (invalidList.ContainsKey(PropName))
                    {

                        // The object at the error's index is removed with it, keeping the two
                        // lists aligned; an error that is already gone leaves both lists
                        // untouched.
                        if (invalidList[PropName].Contains(e.Error))
                        {
                            var index = invalidList[PropName].IndexOf(e.Error);
                            invalidList[PropName].Remove(e.Error);
                            invalidObjectList[PropName].RemoveAt(index);
                        }
                        // When no errors remain for the key the page entry is dropped; otherwise
                        // its combined message is rebuilt from the errors that are left.
                        if (invalidList[PropName].Count == 0)
                        {
                            page.InvalidProperties.Remove(PropName);
                        }
                        else
                        {
                            var err = GetErrorsList(PropName);
                            if (err != null)
                            {
                                page.InvalidProperties[PropName] = err;
                            }
                        }
                    }
                }
                else
                {

                    // A Removed event with no earlier Added for this name is ignored.
                    if (invalidList.ContainsKey(prop.Name) && invalidList[prop.Name].Contains(e.Error))
                    {
                        var index = invalidList[prop.Name].IndexOf(e.Error);
                        invalidList[prop.Name].Remove(e.Error);
                    }
                    // The key stays in invalidList with an empty list, and the page entry is
                    // removed only once the last tracked error for it is gone.
                    if (invalidList.ContainsKey(prop.Name) && invalidList[prop.Name].Count == 0)
                    {
                        page.InvalidProperties.Remove(prop.Name);
                    }

                }
            }
            // Recomputed after every handled event so the flag follows the page's own count.
            page.HasInvalidParam = page.InvalidParamsCount() > 0;
        }
        /// <summary>
        /// Maps each source type to label and property-path pairs: an IPropItem is described by its
        /// DisplayName, a DataGridItem by the cell's column header and the filter row's RowIndex.
        /// </summary>
        private string GetErrorsList(string propName)
        {
            var properties = new Dictionary<Type, Dictionary<string, string>>();
            properties.Add(typeof(IPropItem), new Dictionary<string, string>());
            properties[typeof(IPropItem)].Add("Name", "DisplayName");
            properties.Add(typeof(DataGridItem), new Dictionary<string, string>());
            properties[typeof(DataGridItem)].Add("Column", "Column.Column.Header");
            properties[typeof(DataGridItem)].Add("Index", "Row.RowIndex");
            return ExtractIListErrors(propName, properties);


        }
        /// <summary>
        /// Builds one line per error, each starting with a newline, followed by " (" and a
        /// "label:value. " part for every path that resolves on that error's source object. For
        /// example, an error "Out of range" from a grid cell with header "Gain" in row 3 gives
        /// "\nOut of range (Column:Gain. Index:3. )". Returns null when nothing is tracked under
        /// the key.
        /// </summary>
        private string ExtractIListErrors(string propName, Dictionary<Type, Dictionary<string, string>> properties)
        {
            // GetError is generic, so it is closed over each matched type at run time before being
            // invoked.
            var method = typeof(TunerValidationExceptionBehavior).GetMethod("GetError", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (!invalidList.ContainsKey(propName))
            {
                return null;
            }
            string listErrors = "";
            string Part = " (";
            for (int i = 0; i < invalidList[propName].Count(); i++)
            {
                listErrors = listErrors + '\n' + invalidList[propName][i].ErrorContent.ToString();
                if (invalidObjectList[propName][i] != null)
                {
                    string whatintheblue;
                    foreach (var pair in properties)
                    {
                        if (pair.Key.IsAssignableFrom(invalidObjectList[propName][i].GetType()))
                        {
                            foreach (var prop in pair.Value)
                            {
                                MethodInfo generic = method.MakeGenericMethod(pair.Key);
                                whatintheblue = generic.Invoke(this, new object[] { invalidObjectList[propName][i], prop.Key, prop.Value }) as string;
                                if (whatintheblue != null)
                                {
                                    Part = Part + whatintheblue + ". ";
                                }
                            }
                            // The bracket is closed and reset only when a part was added, so a
                            // source with no resolvable paths adds no empty brackets.
                            if (Part != " (")
                            {
                                listErrors = listErrors + Part + ")";
                                Part = " (";
                            }
                        }
                    }

                }

            }
            return listErrors;

        }
        /// <summary>
        /// Tries each type and path pair through GetObj and returns the first non-null value, or
        /// null when none matches.
        /// </summary>
        private object ExtractObject(Control Item, Dictionary<Type, string> properties)
        {
            object parameterValue = null;
            var method = typeof(TunerValidationExceptionBehavior).GetMethod("GetObj", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            foreach (var pair in properties)
            {
                MethodInfo genericMethod = method.MakeGenericMethod(pair.Key);
                parameterValue = genericMethod.Invoke(this, new object[] { Item, pair.Value });
                if (parameterValue != null)
                {
                    return parameterValue;
                }
            }
            return parameterValue;
        }
        /// <summary>
        /// Entries are tried in list order, and the first control of that type (the source itself
        /// or an ancestor) with a binding on the paired property wins, even when a later type sits
        /// closer to the source.
        /// </summary>
        private Binding ExtractBinding(DependencyObject Item)
        {
            Binding parameterValue = null;
            var method = typeof(TunerValidationExceptionBehavior).GetMethod("GetBinding", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            foreach (var pair in _propertiesPerType)
            {
                MethodInfo genericMethod = method.MakeGenericMethod(pair.Key);
                parameterValue = genericMethod.Invoke(this, new object[] { Item, pair.Value }) as Binding;
                if (parameterValue != null)
                {
                    return parameterValue;
                }
            }
            return parameterValue;
        }
        /// <summary>
        /// Follows the dotted path by reflection starting from obj; a null along the way or at the
        /// end yields null, otherwise it returns "propDesc:value" using the value's ToString.
        /// </summary>
        private string GetError<T>(T obj, string propDesc, string propName)
        {
            PropertyInfo prop = null;
            object currentObj = obj;
            foreach (var name in propName.Split('.'))
            {
                var temp = currentObj;
                if (temp == null)
                {
                    return null;
                }
                prop = temp.GetType().GetProperty(name);
                currentObj = prop.GetValue(temp, null);

            }
            if (currentObj == null)
            {
                return null;
            }
            return propDesc + ":" + currentObj;
        }
        /// <summary>
        /// Starts at the control's DataContext and follows the dotted path, where an empty path
        /// means the DataContext itself. Returns null for a null DataContext, a missing property, a
        /// null along the way, or a result not assignable to T.
        /// </summary>
        private object GetObj<T>(Control dp, string prop)
        {
            object parameterValue = dp.DataContext;
            if (parameterValue == null)
            {
                return null;
            }
            PropertyInfo propertyInfo = null;
            object currentValue = parameterValue;
            if (prop != "")
            {
                foreach (var name in prop.Split('.'))
                {
                    parameterValue = currentValue;
                    if (parameterValue == null)
                    {
                        return null;
                    }
                    var valueType = parameterValue.GetType();
                    propertyInfo = valueType.GetProperty(name);
                    if (propertyInfo == null)
                    {
                        return null;
                    }
                    currentValue =
                        propertyInfo.GetValue(parameterValue, null);

                }
            }
            if (currentValue == null || !(typeof(T).IsAssignableFrom(currentValue.GetType())))
            {
                return null;
            }

            return currentValue;
        }
        /// <summary>
        /// Uses Item itself when it is a T, otherwise its nearest T ancestor in the visual tree,
        /// and returns that element's binding on dp.
        /// </summary>
        private Binding GetBinding<T>(DependencyObject Item, DependencyProperty dp) where T : DependencyObject
        {
            T chkb;
            if (Item is T)
            {
                chkb = Item as T;
            }
            else
            {
                chkb = FindParent<T>(Item);
            }
            if (chkb != null)
            {
                return BindingOperations.GetBinding(chkb, dp);
            }
            return null;
        }
        /// <summary>
        /// Recurses upward from the child's visual parent, so the child itself is never returned;
        /// returns null when the root is reached without a match.
        /// </summary>
        private static T FindParent<T>(DependencyObject child)
    where T : DependencyObject
        {
            var parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null)
            {
                return null;
            }
            var parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }

            return FindParent<T>(parentObject);
        }


    }

    /// <summary>
    /// Identifies a failing grid cell and its filter row; GetErrorsList reads the column header
    /// through Column.Column.Header and the index through Row.RowIndex.
    /// </summary>
    class DataGridItem
    {
        public DataGridCell Column { get; set; }
        public FilterRow Row { get; set; }
        public DataGridItem(DataGridCell col, FilterRow row)
        {
            this.Column = col;
            this.Row = row;
        }
    }
}
