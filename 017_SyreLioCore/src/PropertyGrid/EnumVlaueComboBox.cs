using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace SyreLio.Core.PropertyGrid
{
	/// <summary>
	/// Class represent ComboBox control for Enum Array cell.
	/// </summary>
	public class EnumVlaueComboBox : ComboBox
	{
		#region Properties

		/// <summary>
		/// Index dependency property
		/// </summary>
		public static readonly DependencyProperty IndexProperty =
			DependencyProperty.Register("Index", typeof(int), typeof(EnumVlaueComboBox),
			new UIPropertyMetadata(-1, IndexChanged));

		/// <summary>
		/// Gets\sets the Index.
		/// </summary>
		public int Index
		{
			get { return (int)GetValue(IndexProperty); }
			set { SetValue(IndexProperty, value); }
		}

		/// <summary>
		/// Index dependency property value has changed.
		/// Create binding to Value[Index].
		/// </summary>
		/// <param name="d">The dependency object.</param>
		/// <param name="e">Dependency property changed args.</param>
		private static void IndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Binds SelectedValue to element Index of the array in the DataContext's Tag, e.g.
			// Index 2 gives "Tag.Value[2]". The converter maps between the stored value and the
			// enum item. The source updates only on LostFocus, so the value is written once when
			// the user leaves the box.
			EnumVlaueComboBox current = d as EnumVlaueComboBox;
			Binding binding = new Binding("Tag.Value[" + e.NewValue + "]");
			binding.Converter = new EnumConverter();
			binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
			current.SetBinding(SelectedValueProperty, binding);
		}
		#endregion
	}
}
