/*
 * Makes a text box whose ParentVisibility setting adds or removes the bound parameter from its
 * page model's lists of shown and invalid parameters. The change callback finds the page model
 * through the binding on Value. It reads that model's "Model" object and uses reflection to find
 * the property named in the binding path. When the box is visible, it records the property's
 * ParamAttribute name and any validation error text. When hidden, it withdraws both, and each
 * change recomputes HasFailedParam or HasInvalidParam.
 */
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Validation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SyreLio.Tuner.ViewModel
{
    public class DependentTextBox : Core.UI.WPF.ExponentTextBox
    {
        public Visibility ParentVisibility
        {
            // Provide CLR property wrapper
            get
            {
                return (Visibility)GetValue(ParentVisibilityProperty);
            }
            set
            {
                SetValue(ParentVisibilityProperty, value);
            }
        }

        /// <summary>
        /// The default is Visible, and the callback fires only when the effective value changes, so
        /// a box that stays Visible never registers itself.
        /// </summary>
        public static readonly DependencyProperty ParentVisibilityProperty =
        DependencyProperty.Register("ParentVisibility",
                                    typeof(Visibility),
                                    typeof(DependentTextBox),
                                    new UIPropertyMetadata(Visibility.Visible, ParentVisibilityChanged));

        private static void ParentVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DependentTextBox iTextBox = d as DependentTextBox;

            if (iTextBox == null)
                return;

            // Any early return below leaves the page model untouched, so only boxes whose Value is
            // bound to a ParametersPageModel take part.
            BindingExpression iExp = BindingOperations.GetBindingExpression(iTextBox, DependentTextBox.ValueProperty);
            if (iExp == null)
                return;

            ParametersPageModel iPageModel = iExp.DataItem as ParametersPageModel;
            if (iPageModel == null)
                return;

            Binding iParentBinding = iExp.ParentBinding;
            if (iParentBinding == null)
                return;

            string iParentStringPath = iParentBinding.Path.Path;

            // The property is looked up on the object held in the page model's "Model" property,
            // not on the page model itself.
            object iValue = iPageModel.GetType().GetProperty("Model").GetValue(iPageModel, null);
            if (iValue == null || iParentStringPath == null)
                return;

            Type iValueType = iValue.GetType();

            // Only the last path segment is used, so a path such as "Model.Gain" looks up "Gain"
            // on the model object.
            string[] iParentStringPathArr = iParentStringPath.Split('.');

            // Get the property only
            System.Reflection.PropertyInfo iProp = iValueType.GetProperty(iParentStringPath.
                Split('.').ElementAt(iParentStringPathArr.Count() - 1));

            if (iProp == null)
                return;

            // Only the first ParamAttribute is read, and without one the name list is left alone
            // while invalid properties are still tracked.
            object[] iAttrs = iProp.GetCustomAttributes(typeof(ParamAttribute), false);
            string strParamName = string.Empty;
            
            if (iAttrs != null && iAttrs.Length > 0)
                strParamName = (iAttrs[0] as ParamAttribute).ParamName1;

            if (iTextBox.ParentVisibility == Visibility.Visible)
            {
                if (!string.IsNullOrEmpty(strParamName))
                {

                    if (!iPageModel.ParamsNames.Contains(strParamName))
                    {

                        iPageModel.ParamsNames.Add(strParamName);

                        iPageModel.HasFailedParam = iPageModel.FailedParamsCount() > 0;
                    }
                }

                if (iExp.HasError)
                {
                    ReadOnlyObservableCollection<ValidationError> iErrors = Validation.GetErrors(iTextBox);

                    // A property already recorded keeps its first tooltip text; it is only
                    // refreshed after being hidden and shown again.
                    if (!iPageModel.InvalidProperties.ContainsKey(iProp.Name))
                    {
                        StringBuilder iBldStrToolTip = new StringBuilder();

                        // Each error message goes on its own line, so two errors A and B end up as
                        // "A", a newline, then "B" once the trailing newline is removed.
                        foreach (ValidationError iValidError in iErrors)
                        {
                            iBldStrToolTip.AppendLine(iValidError.ErrorContent.ToString());
                        }

                        // Clear last change-row entry
                        iBldStrToolTip.Remove(iBldStrToolTip.Length - Environment.NewLine.Length, Environment.NewLine.Length);

                        iPageModel.InvalidProperties.Add(iProp.Name, iBldStrToolTip.ToString());

                        iPageModel.HasInvalidParam = iPageModel.InvalidParamsCount() > 0;
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(strParamName))
                {

                    if (iPageModel.ParamsNames.Contains(strParamName))
                    {
                        iPageModel.ParamsNames.Remove(strParamName);

                        iPageModel.HasFailedParam = iPageModel.FailedParamsCount() > 0;
                    }
                }

                // Hiding removes the error entry whether or not the binding still has errors, so
                // hidden fields never count as invalid.
                if (iPageModel.InvalidProperties.ContainsKey(iProp.Name))
                {
                    iPageModel.InvalidProperties.Remove(iProp.Name);
                    iPageModel.HasInvalidParam = iPageModel.InvalidParamsCount() > 0;
                }
            }
        }
    }
}
