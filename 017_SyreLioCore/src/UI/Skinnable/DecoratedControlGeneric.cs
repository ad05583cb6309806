namespace SyreLio.Core.UI.Skinnable
{
	#region Using Directives.

	using System.Windows.Forms;

	#endregion

	/// <summary>
	/// Implements the basic functionality for a generic skinnable control
	/// </summary>
	/// <typeparam name="T">generic type of Windows.Forms.Control</typeparam>
	public abstract class DecoratedControlGeneric<T> : SkinnablePanel where T : Control
	{
		/// <summary>
		/// Must be implemented in derived classes. Creates and instance of the
		/// T generic type
		/// </summary>
		/// <returns>T type control</returns>
		public abstract T CreatePane();

		/// <summary>
		/// Initializes a new instance of the <see cref="DecoratedControlGeneric&lt;T&gt;"/> class.
		/// </summary>
		protected DecoratedControlGeneric()
		{
			// CreatePane is called from this base constructor, before any derived constructor body
			// runs, so overrides must not depend on fields that the derived constructor sets.
			Pane = CreatePane();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DecoratedControlGeneric&lt;T&gt;"/> class.
		/// DecoratedControlGeneric alwayes use the Tag property to store extra required information
		/// </summary>
		/// <param name="tag">extra information used to paint control surface</param>
		protected DecoratedControlGeneric(object tag)
		{
			// Tag is set before CreatePane so that overrides can read it.
			Tag = tag;
			Pane = CreatePane();
		}

		/// <summary>
		/// Gets the inner control.
		/// </summary>
		/// <returns>The internal control</returns>
		public T InnerControl()
		{
			// Returns null if Pane was replaced by a control of another type, or set to null.
			return Pane as T;
		}
	}
}
