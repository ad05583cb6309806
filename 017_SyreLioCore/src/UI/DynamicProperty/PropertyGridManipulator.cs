namespace SyreLio.Core.UI.DynamicProperty
{
	#region Using Directives.

	using System;
	using System.Drawing;
	using System.Reflection;
	using System.Windows.Forms;
	using System.ComponentModel;

	#endregion

	/// <summary>
	/// A set of helper methods that allow settings of certain properties of property grid that were not exposed in the framework 
	/// </summary>
	public class PropertyGridManipulator
	{
		#region Methods.

		/// <summary>
		/// Set the property grid splitter x coordinate
		/// </summary>
		/// <param name="propertyGrid">The property grid.</param>
		/// <param name="x">The x.</param>
		public static void MoveSplitter(PropertyGrid propertyGrid, int x)
		{
			// Reach the GridView object
			object gridView = typeof(PropertyGrid).InvokeMember("gridView", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, propertyGrid, null);

			// Invoke the method
			gridView.GetType().InvokeMember("MoveSplitterTo", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod, null, gridView, new object[] { x });
		}

		/// <summary>
		/// Move the splitter to the 'middle' base on additional padding.
		/// </summary>
		/// <param name="propertyGrid">The property grid.</param>
		/// <param name="iPadding">The padding.</param>
		public static void MoveSplitterToLongestDisplayName(PropertyGrid propertyGrid, int iPadding)
		{
			// A null SelectedObject or any other failure lands in the catch below and is shown in
			// a message box instead of propagating.
			try
			{
				Type type = propertyGrid.SelectedObject.GetType();
				string longestDisplayName = "";
				// Only public properties are scanned, and inherited DisplayName attributes are
				// skipped because of the false argument.
				PropertyInfo[] arr = type.GetProperties();
				foreach (PropertyInfo pi in arr)
				{
					foreach (Attribute att in pi.GetCustomAttributes(typeof(DisplayNameAttribute), false))
					{
						// An exact type match, so subclasses of DisplayNameAttribute are ignored.
						if (att.GetType() == typeof(DisplayNameAttribute))
						{
							DisplayNameAttribute displayName = (DisplayNameAttribute)att;
							// Longest means most characters, not widest when drawn, so a shorter
							// name in wide glyphs may measure wider.
							if (displayName.DisplayName.Length > longestDisplayName.Length)
							{
								longestDisplayName = displayName.DisplayName;
							}
						}
					}
				}

				// For example, a name measuring 120 px with padding 20 puts the splitter at 140.
				Size stringSize = TextRenderer.MeasureText(longestDisplayName, propertyGrid.Font);
				PropertyGridManipulator.MoveSplitter(propertyGrid, stringSize.Width + iPadding);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
		#endregion
	}
}
