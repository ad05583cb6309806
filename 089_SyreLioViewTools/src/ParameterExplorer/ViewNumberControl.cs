/*
 * A ContentControl that adds two dependency properties, DisplayType and Value, for XAML bindings
 * and templates to read. The class has no logic of its own, so how the value is shown depends
 * entirely on the control template and on whatever binds DisplayType.
 */
using System.Windows.Controls;

namespace SyreLio.View.Tools.ParameterExplorer
{
    public class ViewNumberControl : ContentControl
    {
        public static readonly System.Windows.DependencyProperty DisplayTypeProperty = System.Windows.DependencyProperty.Register(
          "DisplayType",
          typeof(DraleLix.GMAS.MMCLibDotNET.Personality.DisplayType),
          typeof(ViewNumberControl),
          new System.Windows.UIPropertyMetadata(default(DraleLix.GMAS.MMCLibDotNET.Personality.DisplayType)));

        public DraleLix.GMAS.MMCLibDotNET.Personality.DisplayType DisplayType
        {
            get { return (DraleLix.GMAS.MMCLibDotNET.Personality.DisplayType)GetValue(DisplayTypeProperty); }
            set { SetValue(DisplayTypeProperty, value); }
        } // END DisplayType DependencyProperty property wrapper

        /// <summary>
        /// The dependency property for the displayed value.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ValueProperty = System.Windows.DependencyProperty.Register(
          "Value",
          typeof(object),
          typeof(ViewNumberControl),
          new System.Windows.UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the displayed value.
        /// </summary>
        public object Value
        {
            // Value is typed as object, so anything can be bound; no check or conversion happens
            // here, and it defaults to null.
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

    }
}
