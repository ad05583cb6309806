namespace SyreLio.Core.UI.DynamicProperty
{
	#region Using Directives.

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;

	#endregion

	/// <summary>
	/// Add helper methods to the list.
	/// </summary>
	public class PropertyDescriptorList : List<PropertyDescriptor>
	{
		#region Methods.

		/// <summary>
		/// Find a property by name in the given list.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="ignoreCase">if set to <c>true</c> [ignore case].</param>
		/// <returns>if the property is found, a PropertyDescriptor. Else, null.</returns>
		public PropertyDescriptor Find(string propertyName, bool ignoreCase)
		{
			foreach (PropertyDescriptor current in this)
			{
				// A culture-sensitive comparison. The first descriptor whose name matches wins.
				if (string.Compare(current.Name, propertyName, ignoreCase) == 0)
				{
					return current;
				}
			}

			return null;
		}

		/// <summary>
		/// Sorts this list sorted using the sort attributes of the properties within this list.
		/// </summary>
		public void SortUsingSortAttribute()
		{
			// If no property carries SortOrderAttribute, the list keeps the order the descriptor
			// collection returned.
			if (ExistSortOrderAttribute())
			{
				// List.Sort is not stable, so properties with equal sort orders may come out in
				// any relative order.
				Sort(new PropertyDescriptorListSorter());
			}
		}

		/// <summary>
		/// Determines whether this instance is sorted using sort attributes.
		/// </summary>
		/// <returns>
		///   <c>true</c> if this instance is sorted using sort attributes; otherwise, <c>false</c>.
		/// </returns>
		private bool ExistSortOrderAttribute()
		{
			foreach (PropertyDescriptor property in this)
			{
				foreach (Attribute attribute in property.Attributes)
				{
					if (attribute is SortOrderAttribute)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Gets the properties.
		/// </summary>
		/// <param name="component">The component.</param>
		/// <returns>the properties.</returns>
		public static PropertyDescriptorList GetProperties(object component)
		{
			// Build a dynamic tdp and attach it to the current component.
			DynamicTypeDescriptionProvider dynamicTypeDescriptionProvider = new DynamicTypeDescriptionProvider();
			// The descriptor is built for this specific instance, not only its type.
			ICustomTypeDescriptor customTypeDescriptor = dynamicTypeDescriptionProvider.GetTypeDescriptor(component.GetType(), component);

			// Filter non-browseable properties and create a list of property descriptors objects.
			PropertyDescriptorCollection pdcProperties = customTypeDescriptor.GetProperties(new Attribute[] { new BrowsableAttribute(true) });
			PropertyDescriptorList propertyDescriptorList = new PropertyDescriptorList();
			foreach (PropertyDescriptor property in pdcProperties)
			{
				propertyDescriptorList.Add(property);
			}
			
			return propertyDescriptorList;
		}
		#endregion
	}

	#region PropertyDescriptorListSorter.

	/// <summary>
	/// Sort the controls.
	/// </summary>
	internal class PropertyDescriptorListSorter : IComparer<PropertyDescriptor>
	{
		#region Members.

		/// <summary>
		/// Compares two objects and returns a value indicating whether one is less than,
		///equal to, or greater than the other.
		/// </summary>
		/// <param name="x">The first object to compare.</param>
		/// <param name="y">The second object to compare.</param>
		public int Compare(PropertyDescriptor x, PropertyDescriptor y)
		{
			// Null descriptors sort before non-null ones.
			if (x == null && y != null)
			{
				return -1;
			}
			else if (x != null && y == null)
			{
				return 1;
			}
			else if (x == null && y == null)
			{
				return 0;
			}

			// -1 stands for "no attribute", so an explicit SortOrder of -1 is treated the same as
			// having none.
			int xSortOrder = -1;
			int ySortOrder = -1;
			foreach (Attribute attribute in x.Attributes)
			{
				if (attribute is SortOrderAttribute)
				{
					xSortOrder = ((SortOrderAttribute)attribute).SortOrder;
					break;
				}
			}

			foreach (Attribute attribute in y.Attributes)
			{
				if (attribute is SortOrderAttribute)
				{
					ySortOrder = ((SortOrderAttribute)attribute).SortOrder;
					break;
				}
			}

			// Properties without an order come after ordered ones; two unordered ones are compared by name, culture-sensitive.
			if (xSortOrder == -1 || ySortOrder == -1)
			{
				if (xSortOrder != ySortOrder)
				{
					return xSortOrder == -1 ? 1 : -1;
				}

				return x.Name.CompareTo(y.Name);
			}

			// Compare properties now.
			if (xSortOrder > ySortOrder)
			{
				return 1;
			}
			else if (xSortOrder < ySortOrder)
			{
				return -1;
			}
			else
			{
				// Equal orders get no name tie-break.
				return 0;
			}
		}
		#endregion
	}
	#endregion
}
