namespace SyreLio.Core.WPF.ControlHost
{
  using System.Windows;
  using System.Windows.Forms;
  using System.Windows.Interop;
  using SyreLio.Core.UI;
  using CoreResources = SyreLio.Core.Resources.Properties.Resources;

  /// <summary>
  /// A Windows Forms property grid showing one object, for editing option objects in a modal
  /// WfControlHostWindow.
  /// </summary>
  public class PropertyGridControl : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PropertyGridControl"/> class.
    /// </summary>
    /// <param name="selectedObject">The object to edit.</param>
    public PropertyGridControl(object selectedObject)
    {
      this.PropertyGrid = new PropertyGrid
                            {
                              Dock = DockStyle.Fill,
                              PropertySort = PropertySort.Categorized,
                              ToolbarVisible = false,
                              SelectedObject = selectedObject
                            };
      this.Controls.Add(this.PropertyGrid);
    }

    /// <summary>
    /// Gets the property grid.
    /// </summary>
    public PropertyGrid PropertyGrid { get; private set; }

    /// <summary>
    /// Shows the object's properties in a modal window with Cancel and OK buttons. The grid
    /// edits the object directly; the result tells whether the user confirmed with OK.
    /// </summary>
    /// <param name="selectedObject">The object to edit.</param>
    /// <param name="title">The window title.</param>
    /// <param name="width">The window width.</param>
    /// <param name="height">The window height.</param>
    /// <returns>True when closed with OK.</returns>
    public static bool ShowModal(object selectedObject, string title, double width, double height)
    {
      using (var control = new PropertyGridControl(selectedObject) { Width = (int)width, Height = (int)height })
      {
        var window = new WfControlHostWindow(control, CoreResources.Cancel, CoreResources.Ok, string.Empty, false, MessageResult.OK)
                       {
                         Title = title,
                         Width = width,
                         Height = height,
                         ApplyHostedControlSize = false,
                         ResizeMode = ResizeMode.CanResizeWithGrip
                       };

        var mainWindow = MainWindowHolder.Instance.MainWindow;
        if (mainWindow != null)
        {
          new WindowInteropHelper(window) { Owner = new WindowInteropHelper(mainWindow).Handle };
        }

        window.ShowDialog();
        return window.Result == MessageResult.OK;
      }
    }
  }
}
