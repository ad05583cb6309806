using SyreLio.Ribbons.Core.View.Behavior;
using System.Windows;
using System.Windows.Controls;

namespace SyreLio.Ribbons.Core.View.AttachedProperties
{
    /// <summary>
    /// Represent an aditional properties to Fluent RibbonTab control
    /// </summary>
    public class RibbonTabControl
    {
        // This is an attached property DependencyProperty, which means that it becomes a property of any UIElement type which inherits from it.
        public static readonly DependencyProperty RibbonTabBehaviorProperty =
            DependencyProperty.RegisterAttached(
                "RibbonTab",
                typeof(RibbonTabBehavior),
                typeof(RibbonTabControl), new FrameworkPropertyMetadata(null));
        
        // Getter  
        public static RibbonTabBehavior GetRibbonTab(UserControl d)
        {
            // The accessors accept only UserControl, even though the property can be set on any
            // DependencyObject.
            return (RibbonTabBehavior)d.GetValue(RibbonTabBehaviorProperty);
        }

        // Setter 
        public static void SetRibbonTab(UserControl d, RibbonTabBehavior value)
        {
            d.SetValue(RibbonTabBehaviorProperty, value);
        }
    }
}
