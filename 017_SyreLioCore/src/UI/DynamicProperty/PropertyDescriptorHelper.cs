namespace SyreLio.Core.UI.DynamicProperty
{
	using System.ComponentModel;

	/// <summary>
	/// Edits the property list handed to ModifyDynamicProperties.
	/// </summary>
	public static class PropertyDescriptorHelper
	{
		/// <summary>
		/// Removes the property of that name (case-sensitive); a missing one is ignored.
		/// </summary>
		/// <param name="pdList">The property list.</param>
		/// <param name="name">The property name.</param>
		public static void RemovePropertyDescriptor(PropertyDescriptorList pdList, string name)
		{
			PropertyDescriptor descriptor = pdList.Find(name, false);
			if (descriptor != null)
			{
				pdList.Remove(descriptor);
			}
		}

		/// <summary>
		/// Gives every property of the list the same description, e.g. an error text that the
		/// grid then shows whichever row is selected.
		/// </summary>
		/// <param name="pdList">The property list.</param>
		/// <param name="text">The description.</param>
		public static void ChangePropertyDescriptions(PropertyDescriptorList pdList, string text)
		{
			for (int i = 0; i < pdList.Count; i++)
			{
				pdList[i] = TypeDescriptor.CreateProperty(pdList[i].ComponentType, pdList[i], new DescriptionAttribute(text));
			}
		}
	}
}
