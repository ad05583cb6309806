namespace SyreLio.Core.WPF.ControlHost
{
  using System;
  using System.ComponentModel;
  using System.Reflection;
  using System.Windows;
  using PropertyGrid = System.Windows.Forms.PropertyGrid;
  using TextRenderer = System.Windows.Forms.TextRenderer;

  /// <summary>
  /// Helpers for adjusting a property grid control.
  /// </summary>
  public class PropertyGridManipulator
  {
    /// <summary>
    /// Moves the splitter of the given property grid control to the given position.
    /// </summary>
    /// <param name="propertyGrid">
    /// The property grid control.
    /// </param>
    /// <param name="x">
    /// The new splitter position in pixels.
    /// </param>
    public static void MoveSplitter(PropertyGrid propertyGrid, int x)
    {
      // This reads the private "gridView" field by reflection. It throws if the Windows Forms
      // PropertyGrid has no such member.
      var gridViewField = typeof(PropertyGrid).InvokeMember(
        "gridView",
        BindingFlags.Instance | BindingFlags.GetField | BindingFlags.NonPublic,
        null,
        propertyGrid,
        null);

      // The private MoveSplitterTo method is called on the grid view because PropertyGrid exposes
      // no public splitter position.
      gridViewField.GetType().InvokeMember(
        "MoveSplitterTo",
        BindingFlags.NonPublic | BindingFlags.InvokeMethod | BindingFlags.Instance,
        null,
        gridViewField,
        new object[] { x });
    }

    /// <summary>
    /// This method moves the position of the splitter to fit the display names into the given property grid control
    /// </summary>
    /// <param name="propertyGrid">The property grid control containing the data to display.</param>
    /// <param name="iPadding">The amount of padding to include in the splitter position in pixels.</param>
    public static void MoveSplitterToLongestDisplayName(PropertyGrid propertyGrid, int iPadding)
    {
      try
      {
        // A null SelectedObject throws here. The message box below catches it, as it catches any
        // reflection failure.
        var oType = propertyGrid.SelectedObject.GetType();
        var strLongestDisplayName = "";

        foreach (PropertyInfo oPropertyInfo in oType.GetProperties())
        {
          // Only attributes declared on the property itself are considered, because inherit is
          // false.
          foreach (Attribute oAttribute in oPropertyInfo.GetCustomAttributes(typeof(DisplayNameAttribute), false))
          {
            if (oAttribute.GetType() == typeof(DisplayNameAttribute))
            {
              var oDisplayNameAttribute = (DisplayNameAttribute)oAttribute;
              // The longest name is chosen by character count, not pixel width. If no property has
              // a display name, the empty string measures 0 and the splitter lands at the padding.
              if (oDisplayNameAttribute.DisplayName.Length > strLongestDisplayName.Length)
              {
                strLongestDisplayName = oDisplayNameAttribute.DisplayName;
              }
            }
          }
        }

        // The text is measured with the grid's own font so the width matches what is drawn.
        var oMeasurements = TextRenderer.MeasureText(strLongestDisplayName, propertyGrid.Font);
        MoveSplitter(propertyGrid, oMeasurements.Width + iPadding);
      }
      catch (Exception e)
      {
        MessageBox.Show(e.Message);
      }
    }
  }
}
