namespace SyreLio.Core.UI.Skinnable
{
	#region Using Directives.

	using System.Windows.Forms;
	using SyreLio.Core.UI.Decorator;
	#endregion

	/// <summary>
	/// A skinnable panel that hosts a decorated property grid.
	/// </summary>
	public class DecoratedPropertyGrid : DecoratedControlGeneric<PropertyGrid>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DecoratedPropertyGrid"/> class.
		/// </summary>
		public DecoratedPropertyGrid()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DecoratedPropertyGrid"/> class.
		/// </summary>
		/// <param name="imagesRoot">The images root.</param>
		public DecoratedPropertyGrid(string imagesRoot) : base(imagesRoot)
		{
		}

		/// <summary>
		/// Create pane
		/// </summary>
		/// <returns>The decorated property grid.</returns>
		public override PropertyGrid CreatePane()
		{
			PropertyGrid propertyGrid = new PropertyGrid();
			// The decorator is applied before the grid is returned, so before the Pane setter
			// docks it.
			ToolControlDecorator decorator = new ToolControlDecorator(propertyGrid);
			decorator.Decorate();
			return propertyGrid;
		}
	}
}
