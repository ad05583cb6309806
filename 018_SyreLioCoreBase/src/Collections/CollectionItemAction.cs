namespace SyreLio.Core.Base.Collections
{
	/// <summary>
	/// Kind of change made to a collection item.
	/// </summary>
	public enum CollectionItemAction
	{
		Add,
		Remove,
		Change,
		Swap,
		/// <summary>
		/// An item put in place of another at the same index.
		/// </summary>
		Replace
	}
}
