namespace SyreLio.Core.UI.DynamicProperty
{
	using System;
	using System.ComponentModel;
	using System.Linq;
	using System.Reflection;

	/// <summary>
	/// Type description provider that lets an instance change its own property list: the
	/// reflected properties are put in a PropertyDescriptorList, passed to the instance's public
	/// ModifyDynamicProperties(PropertyDescriptorList) method when it has one (it may remove
	/// properties or change their descriptions), and sorted by their order attributes.
	/// </summary>
	public class DynamicTypeDescriptionProvider : TypeDescriptionProvider
	{
		/// <summary>
		/// The name of the method an instance implements to adjust its properties.
		/// </summary>
		public const string ModifyMethodName = "ModifyDynamicProperties";

		/// <summary>
		/// Initializes a new instance of the <see cref="DynamicTypeDescriptionProvider"/> class.
		/// The reflection provider of object describes any type, so it is the parent.
		/// </summary>
		public DynamicTypeDescriptionProvider()
			: base(TypeDescriptor.GetProvider(typeof(object)))
		{
		}

		/// <summary>
		/// Gets the descriptor of the type or instance.
		/// </summary>
		/// <param name="objectType">The type of object.</param>
		/// <param name="instance">The instance, or null.</param>
		/// <returns>The descriptor.</returns>
		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			return new DynamicTypeDescriptor(base.GetTypeDescriptor(objectType, instance), instance);
		}

		/// <summary>
		/// The descriptor built by the provider.
		/// </summary>
		private class DynamicTypeDescriptor : CustomTypeDescriptor
		{
			private readonly object instance;

			public DynamicTypeDescriptor(ICustomTypeDescriptor parent, object instance)
				: base(parent)
			{
				this.instance = instance;
			}

			public override PropertyDescriptorCollection GetProperties()
			{
				return this.Modify(base.GetProperties());
			}

			public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
			{
				return this.Modify(base.GetProperties(attributes));
			}

			private PropertyDescriptorCollection Modify(PropertyDescriptorCollection properties)
			{
				var list = new PropertyDescriptorList();
				list.AddRange(properties.Cast<PropertyDescriptor>());

				if (this.instance != null)
				{
					MethodInfo method = this.instance.GetType().GetMethod(
						ModifyMethodName,
						BindingFlags.Public | BindingFlags.Instance,
						null,
						new[] { typeof(PropertyDescriptorList) },
						null);
					if (method != null)
					{
						method.Invoke(this.instance, new object[] { list });
					}
				}

				list.SortUsingSortAttribute();
				return new PropertyDescriptorCollection(list.ToArray(), true);
			}
		}
	}
}
