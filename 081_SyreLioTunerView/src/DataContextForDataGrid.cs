namespace SyreLio.Tuner.View
{
  using System.Windows;
  using System.Windows.Data;

  /// <summary>
  /// Data Context For Data Grid Class.
  /// </summary>
  public class DataContextForDataGrid : Freezable
  {
    /// <summary>
    /// The data context property.
    /// </summary>
    public static readonly DependencyProperty DataContextProperty =
        FrameworkElement.DataContextProperty.AddOwner(typeof(DataContextForDataGrid));

    /// <summary>
    /// Initializes a new instance of the <see cref="DataContextForDataGrid"/> class.
    /// </summary>
    public DataContextForDataGrid()
    {
      // An empty Binding binds to the inherited data context. As a Freezable placed in an
      // element's resources, this object receives that context, which lets data grid columns
      // outside the visual tree bind through it.
      BindingOperations.SetBinding(this, DataContextProperty, new Binding());
    }

    /// <summary>
    /// Gets or sets the data context.
    /// </summary>
    public object DataContext
    {
      get
      {
        return this.GetValue(DataContextProperty);
      }

      set
      {
        this.SetValue(DataContextProperty, value);
      }
    }

    /// <summary>
    /// Creates the instance core.
    /// </summary>
    /// <returns>Freezable.</returns>
    protected override Freezable CreateInstanceCore()
    {
      // Required by Freezable. Clones get the same binding through the constructor.
      return new DataContextForDataGrid();
    }
  }
}
