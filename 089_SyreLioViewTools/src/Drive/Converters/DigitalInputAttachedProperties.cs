/*
 * Registers an attached DigitalInputs property that XAML can set on any element to name the
 * digital input it stands for.
 */
using SyreLio.Tools.Model.Drive;
using System.Windows;

namespace SyreLio.View.Tools.Drive.Converters
{
  public class DigitalInputAttachedProperties
  {
    /// <summary>
    /// Defaults to Input11Position, and its change callback does nothing.
    /// </summary>
    public static readonly DependencyProperty DigitalInputProperty = DependencyProperty.RegisterAttached("DigitalInput", typeof(DigitalInputs), typeof(DigitalInputAttachedProperties), new UIPropertyMetadata(DigitalInputs.Input11Position, DigitalInputChanged));

    static void DigitalInputChanged(DependencyObject o, DependencyPropertyChangedEventArgs arg)
    {
    }

    /// <summary>
    /// WPF's attached-property syntax needs the static Get and Set accessors below.
    /// </summary>
    public static DigitalInputs GetDigitalInput(DependencyObject obj)
    {
      return (DigitalInputs)obj.GetValue(DigitalInputProperty);
    }

    public static void SetDigitalInput(DependencyObject obj, DigitalInputs value)
    {
      obj.SetValue(DigitalInputProperty, value);
    }
  
  }
}
