namespace SyreLio.Core.UI.DynamicProperty
{
	using System;
	using System.ComponentModel;
	using System.Linq;

	/// <summary>
	/// Type converter giving a property grid the object's properties in DynamicPropertyOrder
	/// order (properties without an order follow, by name).
	/// </summary>
	public class DynamicPropertySorter : ExpandableObjectConverter
	{
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, attributes);
			string[] names = properties.Cast<PropertyDescriptor>()
				.OrderBy(p => GetOrder(p))
				.ThenBy(p => p.Name, StringComparer.Ordinal)
				.Select(p => p.Name)
				.ToArray();
			return properties.Sort(names);
		}

		private static int GetOrder(PropertyDescriptor property)
		{
			var order = property.Attributes[typeof(DynamicPropertyOrderAttribute)] as DynamicPropertyOrderAttribute;
			return order != null ? order.SortOrder : int.MaxValue;
		}
	}
}
