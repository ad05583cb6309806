namespace SyreLio.Core.Base.Utils
{
	/// <summary>
	/// One side of a rectangle; the default value is Bottom.
	/// </summary>
	public enum BorderIdentification
	{
		Bottom,
		Top,
		Left,
		Right,
		/// <summary>
		/// All around a block of cells.
		/// </summary>
		Outside
	}
}
