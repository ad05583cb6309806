/*
 * Attached properties tie a UserControl to a Fluent RibbonTabItem and to a ribbon view-model type,
 * joined through one RibbonTabBehavior stored on the control. The first RibbonTab change builds
 * that behavior with the view model found in RibbonExRepository under the control's TypeRibbon,
 * and later RibbonTab changes only swap the behavior's Tab. A TypeRibbon change resets an existing
 * behavior's DataContext to the repository entry for the new type, and is just stored when no
 * behavior exists yet. TypeRibbon therefore has to hold its type before RibbonTab is first set.
 */
using System;
using System.Windows;
using Fluent;
using SyreLio.Ribbons.Core.View.Behavior;
using SyreLio.Ribbons.Core.ViewModel;
using System.Windows.Controls;

namespace SyreLio.Ribbons.Core.View.AttachedProperties
{
    /// <summary>
    /// Represent an aditional properties to Fluent RibbonTab control
    /// </summary>
    public class RibbonTabControl
    {
        /// <summary>
        /// Holds the behavior created for a control, so later changes update that behavior instead
        /// of creating another one.
        /// </summary>
        // This is an attached property DependencyProperty, which means that it becomes a property of any UIElement type which inherits from it.
        public static readonly DependencyProperty RibbonTabBehaviorProperty =
            DependencyProperty.RegisterAttached(
                "RibbonTabBehavior",
                typeof(RibbonTabBehavior),
                typeof(RibbonTabControl), new FrameworkPropertyMetadata(null));

        // Getter  
        public static RibbonTabBehavior GetRibbonTabBehavior(UserControl d)
        {
            return (RibbonTabBehavior)d.GetValue(RibbonTabBehaviorProperty);
        }

        // Setter 
        public static void SetRibbonTabBehavior(UserControl d, RibbonTabBehavior value)
        {
            d.SetValue(RibbonTabBehaviorProperty, value);
        }

        #region Properties

        /// <summary>
        /// Changing this value either creates the control's behavior or hands the new tab to the
        /// existing one; see RibbonTabPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty RibbonTabProperty =
            DependencyProperty.RegisterAttached(
                "RibbonTab",
                typeof(RibbonTabItem),
                typeof(RibbonTabControl),
               new PropertyMetadata(null, RibbonTabPropertyChanged)
            );

        /// <summary>
        /// Key into RibbonExRepository.Instance.Ribbons that selects the view model given to the
        /// behavior.
        /// </summary>
        public static readonly DependencyProperty TypeRibbonProperty =
            DependencyProperty.RegisterAttached(
                "TypeRibbon",
                typeof(Type),
                typeof(RibbonTabControl),
               new PropertyMetadata(null, TypeRibbonPropertyChanged)
            );

        

        public static Type GetTypeRibbon(DependencyObject obj)
        {
            return (Type)obj.GetValue(TypeRibbonProperty);
        }

        public static void SetTypeRibbon(DependencyObject obj, Type value)
        {
            obj.SetValue(TypeRibbonProperty, value);
        }
        #endregion



        
     

        
        public static void TypeRibbonPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UserControl control = o as UserControl;

            // Only UserControls are handled, which matches the UserControl-typed behavior
            // accessors.
            if (control == null) return;

            var behavior = control.GetValue(RibbonTabBehaviorProperty) as RibbonTabBehavior;

            // With no behavior yet, the new type is only stored, and RibbonTabPropertyChanged
            // reads it when it builds the behavior.
            if (behavior != null)
            {
                behavior.DataContext = RibbonExRepository.Instance.Ribbons[e.NewValue as Type];
            }
        }


       

        
        public static void SetRibbonTab(UserControl control, RibbonTabItem ribbonTab)
        {
            control.SetValue(RibbonTabProperty, ribbonTab);
        }

        public static RibbonTabItem GetRibbonTab(UserControl control)
        {
            return control.GetValue(RibbonTabProperty) as RibbonTabItem;
        }

      

        
        public static void RibbonTabPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            UserControl control = o as UserControl;

            if (control == null) return;

            var behavior = control.GetValue(RibbonTabBehaviorProperty) as RibbonTabBehavior;

            // Reusing the existing behavior keeps one behavior per control rather than one per tab
            // change.
            if (behavior != null)
            {
                behavior.Tab = e.NewValue as RibbonTabItem;
            }
            else
            {
                // The view model comes from the TypeRibbon value at this moment, so a later
                // TypeRibbon change reaches it only through TypeRibbonPropertyChanged.
                RibbonViewModelBase model = RibbonExRepository.Instance.Ribbons[control.GetValue(TypeRibbonProperty) as Type];
                control.SetValue(
                    RibbonTabBehaviorProperty,
                    new RibbonTabBehavior(control, e.NewValue as RibbonTabItem,model)
                );
            }
        }
    }
}
