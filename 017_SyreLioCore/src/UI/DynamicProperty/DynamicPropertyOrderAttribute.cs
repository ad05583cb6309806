namespace SyreLio.Core.UI.DynamicProperty
{
	using System;

	/// <summary>
	/// Position of a property in a grid whose class uses DynamicTypeDescriptionProvider and
	/// DynamicPropertySorter; lower orders come first. It is a SortOrderAttribute, so
	/// PropertyDescriptorList.SortUsingSortAttribute honours it too.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class DynamicPropertyOrderAttribute : SortOrderAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DynamicPropertyOrderAttribute"/> class.
		/// </summary>
		/// <param name="order">The order.</param>
		public DynamicPropertyOrderAttribute(int order)
			: base(order)
		{
		}
	}
}
