// Stand-in for Spring.NET (Spring.Core): the object factory and application context interfaces,
// their exceptions, and the validation label attribute.
using System;

namespace Spring.Objects.Factory
{
    /// <summary>Gives out objects by name.</summary>
    public interface IObjectFactory
    {
        /// <summary>The object defined under this id or alias: the one shared instance of a
        /// singleton, a new instance otherwise.</summary>
        object GetObject(string name);
    }

    /// <summary>An object factory that can list its definitions.</summary>
    public interface IListableObjectFactory : IObjectFactory
    {
        /// <summary>Ids of the definitions whose objects are of this type or derive from it, in
        /// definition order.</summary>
        string[] GetObjectNamesForType(Type type);
    }

    /// <summary>No definition has the name asked for.</summary>
    public class NoSuchObjectDefinitionException : Exception
    {
        public NoSuchObjectDefinitionException(string name, string message)
            : base(string.Format("No object named '{0}' is defined: {1}", name, message))
        {
        }
    }

    /// <summary>An object could not be created from its definition.</summary>
    public class ObjectCreationException : Exception
    {
        public ObjectCreationException(string name, string message, Exception innerException = null)
            : base(string.Format("Error creating object '{0}': {1}", name, message), innerException)
        {
        }
    }
}

namespace Spring.Context
{
    /// <summary>The application's object container.</summary>
    public interface IApplicationContext : Spring.Objects.Factory.IListableObjectFactory
    {
    }
}

namespace Spring.Validation
{
    /// <summary>Gives a member a display label.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class LabelAttribute : Attribute
    {
        public LabelAttribute()
        {
        }

        public LabelAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }
}
