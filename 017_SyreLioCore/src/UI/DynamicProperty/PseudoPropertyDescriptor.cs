namespace SyreLio.Core.UI.DynamicProperty
{
	#region Using Directives.

	using System;
	using System.ComponentModel;

	#endregion

	/// <summary>
	/// Create a property descriptor dynamically.
	/// </summary>
	public class PseudoPropertyDescriptor : PropertyDescriptor
	{
		#region Member.

		/// <summary>
		/// ComponentType calls GetType on the owner, so the owner must not be null.
		/// </summary>
		private object _owner;
		/// <summary>
		/// The value is held by the descriptor itself, not by any component, so every component
		/// reads the same value.
		/// </summary>
		private object _value;
		/// <summary>
		/// Only an initial placeholder; the constructor always overwrites it with the given type.
		/// </summary>
		private Type _type = Type.Missing.GetType();
		private AttributeCollection _ac = new AttributeCollection(new Attribute[0]);
		#endregion

		#region Constructor.

		/// <summary>
		/// Initializes a new instance of the <see cref="PseudoPropertyDescriptor"/> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="value">The value.</param>
		/// <param name="sName">Name of the property.</param>
		/// <param name="type">Type of the property.</param>
		/// <param name="attributes">The attributes.</param>
		public PseudoPropertyDescriptor(object owner, object value, string sName, Type type, params Attribute[] attributes) : base(sName, attributes)
		{
			_owner = owner;
			_value = value;
			_type = type;
		}

		#endregion

		#region PseudoProperty Methods.

		/// <summary>
		/// When overridden in a derived class, gets the type of the component this property is bound to.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Type"/> that represents the type of component this property is bound to. When the <see cref="M:System.ComponentModel.PropertyDescriptor.GetValue(System.Object)"/> or <see cref="M:System.ComponentModel.PropertyDescriptor.SetValue(System.Object,System.Object)"/> methods are invoked, the object specified might be an instance of this type.
		/// </returns>
		public override Type ComponentType
		{
			get
			{
				// Throws NullReferenceException when the descriptor was built with a null owner.
				return _owner.GetType();
			}
		}

		/// <summary>
		/// Gets a value indicating whether this property is read-only.
		/// </summary>
		/// <returns>true if the property is read-only; otherwise, false.
		/// </returns>
		public override bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// When overridden in a derived class, gets the type of the property.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.Type"/> that represents the type of the property.
		/// </returns>
		public override Type PropertyType
		{
			get
			{
				return _type;
			}
		}

		/// <summary>
		/// When overridden in a derived class, gets the current value of the property on a component.
		/// </summary>
		/// <param name="o">The component with the property for which to retrieve the value.</param>
		/// <returns>
		/// The value of a property for a given component.
		/// </returns>
		public override object GetValue(object o)
		{
			// The component argument is ignored.
			return _value;
		}

		/// <summary>
		/// When overridden in a derived class, sets the value of the component to a different value.
		/// </summary>
		/// <param name="o">The component with the property value that is to be set.</param>
		/// <param name="value">The new value.</param>
		public override void SetValue(object o, object value)
		{
			_value = value;

			// Only listeners registered with AddValueChanged for this component are notified. They
			// receive the descriptor as sender, not the component.
			EventHandler handler = this.GetValueChangedHandler(o);
			if (handler != null)
			{
				handler(this, new EventArgs());
			}
		}

		/// <summary>
		/// When overridden in a derived class, resets the value for this property of the component to the default value.
		/// </summary>
		/// <param name="o">The component with the property value that is to be reset to the default value.</param>
		public override void ResetValue(object o)
		{
		}

		/// <summary>
		/// When overridden in a derived class, returns whether resetting an object changes its value.
		/// </summary>
		/// <param name="o">The component to test for reset capability.</param>
		/// <returns>
		/// true if resetting the component changes its value; otherwise, false.
		/// </returns>
		public override bool CanResetValue(object o)
		{
			// Reset is not offered; ResetValue does nothing.
			return false;
		}

		/// <summary>
		/// When overridden in a derived class, determines a value indicating whether the value of this property needs to be persisted.
		/// </summary>
		/// <param name="o">The component with the property to be examined for persistence.</param>
		/// <returns>
		/// true if the property should be persisted; otherwise, false.
		/// </returns>
		public override bool ShouldSerializeValue(object o)
		{
			// Designer serialization never persists this value.
			return false;
		}
		#endregion
	}
}
