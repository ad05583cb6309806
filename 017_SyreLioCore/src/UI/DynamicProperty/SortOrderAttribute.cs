namespace SyreLio.Core.UI.DynamicProperty
{
	#region Using Directives.

	using System;

	#endregion

	/// <summary>
	/// Sorting parameter used to sort a PropertyControl.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class SortOrderAttribute : Attribute
	{
		#region MemberVariables.

		/// <summary>
		/// Private member variables.
		/// </summary>
		private int _sortOrder;
		#endregion

		#region Properties.

		/// <summary>
		/// Initializes a new instance of the <see cref="SortOrderAttribute"/> class.
		/// </summary>
		public SortOrderAttribute() : base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SortOrderAttribute"/> class.
		/// </summary>
		/// <param name="sortOrder">The sort order.</param>
		public SortOrderAttribute(int sortOrder)
		{
			// The parameterless constructor leaves the order at 0. The value -1 is read by
			// PropertyDescriptorListSorter as no order at all.
			this._sortOrder = sortOrder;
		}

		/// <summary>
		/// Gets or sets the sort order.
		/// </summary>
		/// <value>
		/// The sort order.
		/// </value>
		public int SortOrder
		{
			get
			{
				return this._sortOrder;
			}

			set
			{
				this._sortOrder = value;
			}
		}
		#endregion
	}
}
