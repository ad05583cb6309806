using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Effects;

namespace SyreLio.Core.UI.WPF.ShowEditTable
{
  /// <summary>
  /// A DependencyObject so its properties can hold bindings.
  /// </summary>
  public class Column : DependencyObject
  {
    public Column()
    {
      // Path (0).(1) reads the attached ShowEditTable value on this column, then that object's
      // ToRowEnabled. While that value is unset, the binding resolves nothing and ToRowEnabled
      // keeps its default of true.
      var binding = new Binding
      {
        Path = new PropertyPath("(0).(1)", ShowEditTable.ShowEditTableProperty, ShowEditTable.ToRowEnabledProperty),
        Source = this
      };
      BindingOperations.SetBinding(this, ToRowEnabledProperty, binding);
    }

    public static readonly DependencyProperty IsEditableProperty =
        DependencyProperty.Register("IsEditable", typeof(bool), typeof(Column), new UIPropertyMetadata(false));

    public static readonly DependencyProperty AdditionalHeaderTemplateProperty =
        DependencyProperty.Register("AdditionalHeaderTemplate", typeof(ControlTemplate), typeof(Column),
        new UIPropertyMetadata(null));

    public static readonly DependencyProperty ToRowEnabledProperty =
        DependencyProperty.Register("ToRowEnabled", typeof(bool), typeof(Column), new UIPropertyMetadata(true));

    public string Header { get; set; }

    public BindingBase Binding { get; set; }

    public BindingBase MinValueBinding { get; set; }

    public BindingBase MaxValueBinding { get; set; }

    public bool IsEditable
    {
      get { return (bool)GetValue(IsEditableProperty); }
      set { SetValue(IsEditableProperty, value); }
    }

    public ControlTemplate AdditionalHeaderTemplate
    {
      get { return (ControlTemplate)GetValue(AdditionalHeaderTemplateProperty); }
      set { SetValue(AdditionalHeaderTemplateProperty, value); }
    }

    public bool ToRowEnabled
    {
      get { return (bool)GetValue(ToRowEnabledProperty); }
      set { SetValue(ToRowEnabledProperty, value); }
    }
  }

  public class DisplayMemberPathBinding
  {
    /// <summary>
    /// Mirrors the attached value into ItemsControl.DisplayMemberPath. That lets a binding or
    /// setter choose which member a list displays.
    /// </summary>
    public static readonly DependencyProperty DispalyMemberPathProperty =
    DependencyProperty.RegisterAttached(
      "DispalyMemberPath",
      typeof(string),
      typeof(ItemsControl),
      new FrameworkPropertyMetadata(null, DisplayMemberPathChanged));

    public static void SetDispalyMemberPath(UIElement element, string value)
    {
      element.SetValue(DispalyMemberPathProperty, value);
    }

    public static string GetDispalyMemberPath(UIElement element)
    {
      return (string)element.GetValue(DispalyMemberPathProperty);
    }

    private static void DisplayMemberPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ItemsControl itemsControl = d as ItemsControl;
      // A null value clears DisplayMemberPath, so items render through their default display.
      itemsControl.DisplayMemberPath = e.NewValue as string;
    } 
  }
}
