/*
 * Mirrors WPF validation errors raised inside the attached element into the OutputCompareVM's
 * InvalidProperties dictionary, keyed by the last segment of the bound property path. The handler
 * receives bubbling Validation.Error events. When the event carries a BindingExpression, its
 * resolved source and property name are used. Otherwise the binding is recovered by searching a
 * fixed list of control types and their value properties. Errors are counted per property in a
 * private list, so a view-model entry is dropped only when its last error goes away. Each event
 * that passes the filters ends by recomputing HasInvalidParam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Interactivity;
using SyreLio.ApplicationTools.ViewModel.OutputCompare;
using SyreLio.ApplicationTools.Model.OutputCompare;
using SyreLio.Core.PropertyGrid;
using System.Windows.Media;
using SyreLio.Core.UI.WPF.DoubleNumericUpDown;
using SyreLio.Core.UI.WPF;

namespace SyreLio.ApplicationTools.View.OutputCompare
{
    public class ParameterValidationBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Per property name, the ValidationError objects currently active for it; this list's
        /// count reaching zero is what removes the name from the view model.
        /// </summary>
        private Dictionary<string, List<ValidationError>> invalidList = new Dictionary<string, List<ValidationError>>();
        private Dictionary<string, List<object>> invalidObjectList = new Dictionary<string, List<object>>();
        /// <summary>
        /// Ordered (control type, property) pairs that ExtractBinding tries in turn; a type may
        /// appear twice, as PropertyGridUC and ComboBox do, so that both of its properties are
        /// tried.
        /// </summary>
        private List<KeyValuePair<Type, DependencyProperty>> _propertiesPerType = new List<KeyValuePair<Type, DependencyProperty>>();

        public ParameterValidationBehavior()
        {
            // Order sets search priority, because ExtractBinding returns the first binding found.
            _propertiesPerType.Add(new KeyValuePair<Type, DependencyProperty>(typeof(PropertyGridUC), PropertyGridUC.ViewModelProperty));
            _propertiesPerType.Add(new KeyValuePair<Type, DependencyProperty>(typeof(PropertyGridUC), PropertyGridUC.PropertiesListProperty));
            _propertiesPerType.Add(new KeyValuePair<Type, DependencyProperty>(typeof(DataGrid), DataGrid.ItemsSourceProperty));
            _propertiesPerType.Add(new KeyValuePair<Type, DependencyProperty>(typeof(DoubleNumericUpDown), DoubleNumericUpDown.ValueProperty));
            _propertiesPerType.Add(new KeyValuePair<Type, DependencyProperty>(typeof(ExponentTextBox), ExponentTextBox.ValueProperty));
            _propertiesPerType.Add(new KeyValuePair<Type, DependencyProperty>(typeof(ComboBox), ComboBox.SelectedValueProperty));
            _propertiesPerType.Add(new KeyValuePair<Type, DependencyProperty>(typeof(ComboBox), ComboBox.SelectedItemProperty));  
            _propertiesPerType.Add(new KeyValuePair<Type, DependencyProperty>(typeof(CheckBox), CheckBox.IsCheckedProperty));  
        }

        protected override void OnAttached()
        {
            // Validation.ErrorEvent bubbles up from descendant bindings that set
            // NotifyOnValidationError, so one handler here sees errors from the whole subtree.
            AssociatedObject.AddHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(OnValidationError));
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // A fresh delegate over the same method compares equal, so RemoveHandler still finds
            // the one added in OnAttached.
            if (AssociatedObject != null)
                AssociatedObject.RemoveHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(OnValidationError));
        }

        protected virtual void OnValidationError(object sender, ValidationErrorEventArgs e)
        {
            // The sender is the element holding the handler; a DataContext other than
            // OutputCompareVM means the event is ignored.
            OutputCompareVM viewModel = (sender as Control).DataContext as OutputCompareVM;
            if (viewModel == null)
                return;
            OutputCompareModel oc = null;
            string sourcePropertyName = string.Empty;
            BindingExpression bnExist = e.Error.BindingInError as BindingExpression;
            // Without a BindingExpression, the property name comes from the recovered binding's
            // path and the model is assumed to be the view model's ActiveModel.
            if (bnExist == null)
            {
                Binding binding = null;
                if (e.OriginalSource is DependencyObject)
                    binding = ExtractBinding(e.OriginalSource as DependencyObject);
                else
                    binding = bnExist.ParentBinding;
                    
                if (binding == null || binding.Path == null)
                    return;
                sourcePropertyName = binding.Path.Path;
                if (sourcePropertyName == null)
                    return;
                oc = viewModel.Model.ActiveModel;
            }
            else
            {
                // A resolved source that is not an OutputCompareModel leaves oc null, and the
                // check below ends handling.
                sourcePropertyName = bnExist.ResolvedSourcePropertyName;
                oc = bnExist.ResolvedSource as OutputCompareModel;
            }
   
            if (string.IsNullOrEmpty(sourcePropertyName) || oc == null)
                return;
      
            // Only errors for the active output compare count, e.g. ActiveOutputCompareNumber 0
            // accepts only a model whose OCNumber is 1.
            if (oc.OCNumber != viewModel.ActiveOutputCompareNumber + 1)
                return;
            // A path such as "Settings.Limit" becomes "Limit", so nested properties with the same
            // final name share one entry.
            sourcePropertyName = sourcePropertyName.Split('.').Last();
            if (e.Action == ValidationErrorEventAction.Added)
            {
                if (viewModel.InvalidProperties != null)
                {
                    // The list restarts when it is missing or null, or when the view model no
                    // longer holds the key, so errors left from an earlier state cannot keep the
                    // count above zero.
                    if (!invalidList.ContainsKey(sourcePropertyName) ||
                        (invalidList.ContainsKey(sourcePropertyName) && invalidList[sourcePropertyName] == null ||
                        !viewModel.InvalidProperties.ContainsKey(sourcePropertyName)))
                        invalidList[sourcePropertyName] = new List<ValidationError>();
                    invalidList[sourcePropertyName].Add(e.Error);

                    // Only the latest error's message is kept; an earlier message for the same
                    // property is overwritten.
                    viewModel.InvalidProperties[sourcePropertyName] = e.Error.ErrorContent.ToString();
                }
            }
            else if (e.Action == ValidationErrorEventAction.Removed)
            {
                if (invalidList.ContainsKey(sourcePropertyName))
                {
                    if (invalidList[sourcePropertyName].Contains(e.Error))
                    {
                        invalidList[sourcePropertyName].IndexOf(e.Error);
                        invalidList[sourcePropertyName].Remove(e.Error);
                    }

                    // With two errors added and one removed, the entry stays; it leaves the view
                    // model only when the count reaches zero.
                    if (invalidList[sourcePropertyName].Count == 0 && viewModel.InvalidProperties != null)
                    {
                        viewModel.InvalidProperties.Remove(sourcePropertyName);
                    }
                }
            }
            // Recomputed after every add or remove that gets past the early returns.
            viewModel.HasInvalidParam = viewModel.InvalidParamsCount() > 0;
        }

        /// <summary>
        /// Returns null for an invisible element; otherwise it closes GetBinding over each listed
        /// type and returns the first non-null binding.
        /// </summary>
        private Binding ExtractBinding(DependencyObject Item)
        {
            Binding result = null;
            // Looked up by name so the generic method can be closed over a type known only at run
            // time.
            MethodInfo method = typeof(ParameterValidationBehavior).GetMethod("GetBinding", BindingFlags.NonPublic | BindingFlags.Instance);
            UIElement ui = Item as UIElement;
            if (ui != null && !ui.IsVisible)
                return result;

            if (method != null)
            {
                foreach (var pair in _propertiesPerType)
                {
                    MethodInfo generic = method.MakeGenericMethod(pair.Key);
                    result = generic.Invoke(this, new object[] { Item, pair.Value }) as Binding;

                    if (result != null)
                        return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses Item itself when it is a T, otherwise its nearest visual ancestor of type T, and
        /// returns the Binding set on dp there, or null.
        /// </summary>
        private Binding GetBinding<T>(DependencyObject Item, DependencyProperty dp) where T : DependencyObject
        {
            T source;
            if (Item is T)
            {
                source = Item as T;
            }
            else
            {
                source = FindParent<T>(Item);
            }

            if (source != null)
            {
                return BindingOperations.GetBinding(source, dp);
            }
            return null;
        }
   
        /// <summary>
        /// Walks up the visual tree recursively and returns null once the root is passed without a
        /// match.
        /// </summary>
        private static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null)
            {
                return null;
            }
            
            T parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }
            else
            {
                return FindParent<T>(parentObject);
            }
        }


    }
}
