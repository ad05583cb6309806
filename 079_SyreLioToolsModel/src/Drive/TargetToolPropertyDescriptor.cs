/*
 * Describes one tool model property to a property editor while keeping its own copy of the value.
 * The constructor reads the property once by reflection; GetValue returns that copy, SetValue
 * replaces it and writes it to the tool model only when updateOnChange is set, and UpdateTarget
 * pushes the copy on demand.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Drawing.Design;

namespace SyreLio.Tools.Model.Drive
{
    public class TargetToolPropertyDescriptor<T> : PropertyDescriptor where T : ToolModel
    {
        #region Fields

        T _toolModel;
        PropertyInfo _propertyInfo;
        string _displayName;
        string _description;
        object _value;
        private bool _updateOnChange = false;
        private UITypeEditor _editor;

        #endregion Fields

        #region Ctor

        public TargetToolPropertyDescriptor(T toolModel, string propertyName, string displayName, string description, UITypeEditor editor = null)
            : this(toolModel, propertyName, displayName, description, false, editor)
        {
        }

        public TargetToolPropertyDescriptor(T toolModel, string propertyName, string displayName, string description, bool updateOnChange, UITypeEditor editor) : base(propertyName, null)
        {
            _toolModel = toolModel;

            // GetProperty looks only at public properties of the runtime type; an unknown name
            // yields null, and the GetValue call below then throws NullReferenceException.
            _propertyInfo = _toolModel.GetType().GetProperty(propertyName);

            _displayName = displayName;
            _description = description;

            _value = _propertyInfo.GetValue(_toolModel, null);

            _updateOnChange = updateOnChange;

            _editor = editor;
        }

        #endregion

        #region PropertyDescriptor overrides        

        public override object GetEditor(Type editorBaseType)
        {
            // Returns the editor passed to the constructor whatever editorBaseType is asked for; a
            // null editor means none is supplied.
            return _editor;
        }        

        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override string Description
        {
            get
            {
                return _description;
            }
        }

        public override Type ComponentType
        {
            get { return typeof(T); }
        }

        public override object GetValue(object component)
        {
            // Returns the cached copy and ignores component, so a later change made directly on
            // the tool model is not reflected here.
            return _value;
        }

        public override bool IsReadOnly
        {
            // A property with no set accessor is reported read-only.
            get { return !_propertyInfo.CanWrite; }
        }

        public override Type PropertyType
        {
            get { return _propertyInfo.PropertyType; }
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
            _value = value;

            if (_updateOnChange)
            {
                _propertyInfo.SetValue(_toolModel, _value, null);
            }
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        public override string DisplayName
        {
            get
            {
                return _displayName;
            }
        }        

        #endregion PropertyDescriptor overrides

        /// <summary>
        /// Writes the cached value to the tool model; needed after edits when updateOnChange is
        /// false.
        /// </summary>
        public void UpdateTarget()
        {
            _propertyInfo.SetValue(_toolModel, _value, null);
        }

        public void setDescription(string Description)
        {
            _description = Description;
        }
    }
}
