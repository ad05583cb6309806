// Stand-in for Spring.NET (Spring.Core): one <object> element of a Spring XML definitions file.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Spring.Objects.Factory.Config
{
    /// <summary>
    /// An object definition: &lt;object id="..." name="alias1,alias2" type="Full.Type.Name, Assembly"
    /// singleton="true|false" lazy-init="true|false" factory-method="StaticMethod"&gt; holding &lt;constructor-arg&gt; and
    /// &lt;property&gt; elements, which the context reads when it creates the object.
    /// </summary>
    public class ObjectDefinition
    {
        public ObjectDefinition(XElement element)
        {
            Element = element;
            TypeName = (string)element.Attribute("type");
            if (string.IsNullOrWhiteSpace(TypeName))
                throw new ArgumentException("An <object> element has no type attribute: " + element);
            var names = ((string)element.Attribute("name") ?? "")
                .Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var id = (string)element.Attribute("id");
            if (!string.IsNullOrEmpty(id)) names.Insert(0, id);
            Names = names.ToArray();
            IsSingleton = !"false".Equals((string)element.Attribute("singleton"), StringComparison.OrdinalIgnoreCase);
            IsLazyInit = "true".Equals((string)element.Attribute("lazy-init"), StringComparison.OrdinalIgnoreCase);
            FactoryMethod = (string)element.Attribute("factory-method");
        }

        /// <summary>A static method of the type that gives the object (its constructor-args are the
        /// method's arguments), or null where the constructor makes it.</summary>
        public string FactoryMethod { get; private set; }

        /// <summary>The id first, then the aliases; empty for an unnamed (inner) object.</summary>
        public string[] Names { get; private set; }

        public string TypeName { get; private set; }

        /// <summary>One shared instance (the default) or a new one on every request.</summary>
        public bool IsSingleton { get; private set; }

        /// <summary>A lazy singleton is created on first request, not when the context loads.</summary>
        public bool IsLazyInit { get; private set; }

        public XElement Element { get; private set; }
    }
}
