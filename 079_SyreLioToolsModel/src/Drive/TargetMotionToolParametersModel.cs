/*
 * Presents a tool model to a TypeDescriptor-based editor, such as a property grid, as a hand-built
 * list of parameters instead of its real properties. Callers add one descriptor per parameter,
 * each bound by name to a property of the tool model; GetProperties returns only that list, and
 * GetPropertyOwner returns this wrapper. The remaining descriptor queries fall back to the default
 * reflection-based answers for this type.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace SyreLio.Tools.Model.Drive
{
    /// <summary>
    /// Used by the UI layer to support dynamic parameters editing.    
    /// </summary>
    public class TargetMotionToolParametersModel<T> : ICustomTypeDescriptor where T : ToolModel
    {
        #region Fields

        PropertyDescriptorCollection _propertiesCollection;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Kind of "back pointer" to the tool model.
        /// </summary>
        public T ToolModel { get; private set; }

        #endregion Properties

        #region Ctor

        public TargetMotionToolParametersModel(T toolModel)
        {
            ToolModel = toolModel;
            // Starts empty, so the editor shows nothing until AddParameter is called; a collection
            // built this way accepts Add and Clear.
            _propertiesCollection = new PropertyDescriptorCollection(null);
        }

        #endregion Ctor

        #region ICustomTypeDescriptor Members

        public AttributeCollection GetAttributes()
        {
            // Passing true (noCustomTypeDesc) makes TypeDescriptor skip this ICustomTypeDescriptor
            // implementation; without it these calls would route back into these same methods.
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true); 
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter is ignored: every added parameter is returned whatever
            // attributes the caller asks for.
            return GetProperties();
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return _propertiesCollection;
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        /// <summary>
        /// Only Strings, Ints, Bool and float are supported.
        /// </summary>
        public void AddParameter(string parameterDisplayName, string propertyName, string description, UITypeEditor editor = null)
        {
            // This overload leaves updateOnChange false, so edits stay in the descriptor until its
            // UpdateTarget is called; propertyName must name a public property of the tool model's
            // runtime type.
            var desc = new TargetToolPropertyDescriptor<T>(ToolModel, propertyName, parameterDisplayName, description, editor);
            _propertiesCollection.Add(desc);
        }

        /// <summary>
        /// Only Strings, Ints, Bool and float are supported.
        /// </summary>
        public void AddParameter(string parameterDisplayName, string propertyName, string description, bool updateOnChange, UITypeEditor editor = null)
        {
            // With updateOnChange true, each edit is written straight through to the tool model
            // property.
            var desc = new TargetToolPropertyDescriptor<T>(ToolModel, propertyName, parameterDisplayName, description, updateOnChange, editor);
            _propertiesCollection.Add(desc);
        }

        public void ClearParameters()
        {
            _propertiesCollection.Clear();
        }

        #endregion ICustomTypeDescriptor Members
    }
}
