// Stand-in for Spring.NET (Spring.Core): an application context that reads Spring XML object
// definitions from files and creates the objects they define.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Spring.Objects.Factory;
using Spring.Objects.Factory.Config;

namespace Spring.Context.Support
{
    /// <summary>
    /// Reads one or more files of the form
    /// <code>
    /// &lt;objects xmlns="http://www.springframework.net"&gt;
    ///   &lt;object id="A" type="Ns.TypeA, Assembly" singleton="false"&gt;
    ///     &lt;constructor-arg index="0" value="text"/&gt;      (or name="param", or in order; ref="id")
    ///     &lt;property name="P" value="12"/&gt;                (converted to the property's type)
    ///     &lt;property name="Q" ref="B"/&gt;
    ///     &lt;property name="L"&gt;&lt;list element-type="..."&gt;&lt;value&gt;x&lt;/value&gt;&lt;ref object="B"/&gt;&lt;/list&gt;&lt;/property&gt;
    ///     &lt;property name="M"&gt;&lt;dictionary&gt;&lt;entry key="k" value="v"/&gt;&lt;entry key="k2" value-ref="B"/&gt;&lt;/dictionary&gt;&lt;/property&gt;
    ///   &lt;/object&gt;
    /// &lt;/objects&gt;
    /// </code>
    /// A value may also be a child element: &lt;value&gt;, &lt;ref object|local="id"/&gt;, &lt;null/&gt;, an inner
    /// &lt;object&gt;, &lt;list&gt;/&lt;set&gt; or &lt;dictionary&gt;. Singletons that are not lazy-init are created
    /// while the context loads, so a failing one makes the constructor throw.
    /// </summary>
    public class XmlApplicationContext : IApplicationContext
    {
        private readonly List<ObjectDefinition> _definitions = new List<ObjectDefinition>();
        private readonly Dictionary<string, ObjectDefinition> _byName = new Dictionary<string, ObjectDefinition>();
        private readonly Dictionary<ObjectDefinition, object> _singletons = new Dictionary<ObjectDefinition, object>();
        private readonly HashSet<ObjectDefinition> _inCreation = new HashSet<ObjectDefinition>();
        private readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        private readonly object _lock = new object();

        /// <summary>Each location is a file path, optionally "file://"-prefixed; "~" stands for the
        /// application's base folder, and a relative path not found in the current folder is
        /// looked up there.</summary>
        public XmlApplicationContext(params string[] configurationLocations)
        {
            foreach (var location in configurationLocations)
                Load(ResolvePath(location));

            foreach (var definition in _definitions.Where(d => d.IsSingleton && !d.IsLazyInit).ToList())
                GetObject(definition.Names[0]);
        }

        public object GetObject(string name)
        {
            ObjectDefinition definition;
            lock (_lock)
            {
                if (name == null || !_byName.TryGetValue(name, out definition))
                    throw new NoSuchObjectDefinitionException(name, "no definition has this id or alias");
                return GetObject(definition);
            }
        }

        public string[] GetObjectNamesForType(Type type)
        {
            lock (_lock)
            {
                return _definitions.Where(d => IsOfType(d.TypeName, type))
                    .Select(d => d.Names[0]).ToArray();
            }
        }

        #region Loading

        private static string ResolvePath(string location)
        {
            if (location.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                location = location.Substring("file://".Length);
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            if (location.StartsWith("~"))
                return Path.Combine(baseDir, location.Substring(1).TrimStart('/', '\\'));
            if (!Path.IsPathRooted(location) && !File.Exists(location) && File.Exists(Path.Combine(baseDir, location)))
                return Path.Combine(baseDir, location);
            return location;
        }

        private void Load(string path)
        {
            var root = XDocument.Load(path).Root;
            if (root == null || root.Name.LocalName != "objects")
                throw new FormatException(string.Format("'{0}' holds no <objects> element", path));

            foreach (var element in root.Elements().Where(e => e.Name.LocalName == "object"))
            {
                var definition = new ObjectDefinition(element);
                if (definition.Names.Length == 0)
                    throw new FormatException(string.Format("'{0}': an <object> of type '{1}' has no id", path, definition.TypeName));
                foreach (var name in definition.Names)
                {
                    if (_byName.ContainsKey(name))
                        throw new FormatException(string.Format("'{0}': the object name '{1}' is defined twice", path, name));
                    _byName[name] = definition;
                }
                _definitions.Add(definition);
            }
        }

        #endregion

        #region Creation

        private object GetObject(ObjectDefinition definition)
        {
            object instance;
            if (definition.IsSingleton && _singletons.TryGetValue(definition, out instance))
                return instance;
            return Create(definition);
        }

        private object Create(ObjectDefinition definition)
        {
            string name = definition.Names.Length > 0 ? definition.Names[0] : "(inner " + definition.TypeName + ")";
            if (!_inCreation.Add(definition))
                throw new ObjectCreationException(name, "it depends on itself");
            try
            {
                var type = ResolveType(definition.TypeName);
                var args = Children(definition.Element, "constructor-arg").ToList();
                var instance = definition.FactoryMethod == null ? Construct(type, args) : CallFactoryMethod(type, definition.FactoryMethod, args);
                if (definition.IsSingleton && definition.Names.Length > 0)
                    _singletons[definition] = instance; // before its properties, so they may refer back to it
                foreach (var property in Children(definition.Element, "property"))
                    SetProperty(instance, property);
                return instance;
            }
            catch (ObjectCreationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                throw new ObjectCreationException(name, ex.Message, ex);
            }
            finally
            {
                _inCreation.Remove(definition);
            }
        }

        private object Construct(Type type, List<XElement> args)
        {
            if (args.Count == 0)
                return Activator.CreateInstance(type, true);

            var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(c => c.GetParameters().Length == args.Count)
                .OrderBy(c => c.IsPublic ? 0 : 1);
            Exception lastError = null;
            foreach (var constructor in constructors)
            {
                var parameters = constructor.GetParameters();
                var ordered = OrderArguments(parameters, args);
                if (ordered == null) continue;
                try
                {
                    var values = parameters.Select((p, i) => Resolve(ordered[i], p.ParameterType)).ToArray();
                    return constructor.Invoke(values);
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is ArgumentException || ex is OverflowException || ex is NotSupportedException)
                {
                    lastError = ex;
                }
            }
            throw new MissingMethodException(string.Format("{0} has no constructor taking the {1} given arguments{2}",
                type.FullName, args.Count, lastError == null ? "" : " (" + lastError.Message + ")"));
        }

        private object CallFactoryMethod(Type type, string name, List<XElement> args)
        {
            var method = type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Count);
            if (method == null)
                throw new MissingMethodException(type.FullName, name);
            var parameters = method.GetParameters();
            var ordered = OrderArguments(parameters, args);
            return method.Invoke(null, parameters.Select((p, i) => Resolve(ordered[i], p.ParameterType)).ToArray());
        }

        /// <summary>Places each constructor-arg by its index, else its name, else in order of the
        /// remaining parameters; null if a name or index does not fit.</summary>
        private static XElement[] OrderArguments(ParameterInfo[] parameters, List<XElement> args)
        {
            var ordered = new XElement[parameters.Length];
            var unplaced = new List<XElement>();
            foreach (var arg in args)
            {
                var index = (string)arg.Attribute("index");
                var name = (string)arg.Attribute("name");
                int position = index != null ? int.Parse(index, CultureInfo.InvariantCulture)
                    : name != null ? Array.FindIndex(parameters, p => p.Name == name) : -2;
                if (position == -2) { unplaced.Add(arg); continue; }
                if (position < 0 || position >= ordered.Length || ordered[position] != null) return null;
                ordered[position] = arg;
            }
            for (int i = 0, next = 0; i < ordered.Length; i++)
                if (ordered[i] == null) ordered[i] = unplaced[next++];
            return ordered;
        }

        private void SetProperty(object instance, XElement element)
        {
            var name = (string)element.Attribute("name");
            var type = instance.GetType();
            var property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            if (property != null && property.GetSetMethod(true) != null)
            {
                property.SetValue(instance, Resolve(element, property.PropertyType), null);
                return;
            }
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public);
            if (field != null && !field.IsInitOnly)
            {
                field.SetValue(instance, Resolve(element, field.FieldType));
                return;
            }
            throw new MissingMemberException(string.Format("{0} has no writable property '{1}'", type.FullName, name));
        }

        #endregion

        #region Values

        /// <summary>The value an element (property, constructor-arg, entry) holds: its value or ref
        /// attribute, else its one child element, else its text.</summary>
        private object Resolve(XElement holder, Type target)
        {
            var value = (string)holder.Attribute("value");
            if (value != null) return Convert(value, target);
            var reference = (string)holder.Attribute("ref");
            if (reference != null) return Convert(GetObject(reference), target);
            var child = holder.Elements().FirstOrDefault();
            if (child != null) return ResolveElement(child, target);
            return Convert(holder.Value, target);
        }

        private object ResolveElement(XElement element, Type target)
        {
            switch (element.Name.LocalName)
            {
                case "value":
                    var valueType = (string)element.Attribute("type");
                    return Convert(Convert(element.Value, valueType != null ? ResolveType(valueType) : target), target);
                case "ref":
                    return Convert(GetObject((string)element.Attribute("object") ?? (string)element.Attribute("local")), target);
                case "null":
                    return null;
                case "object":
                    return Convert(Create(new ObjectDefinition(element)), target);
                case "list":
                case "set":
                    return BuildList(element, target);
                case "dictionary":
                    return BuildDictionary(element, target);
                default:
                    throw new NotSupportedException("<" + element.Name.LocalName + "> is not a value this context reads");
            }
        }

        private object BuildList(XElement element, Type target)
        {
            var elementTypeName = (string)element.Attribute("element-type");
            var elementType = elementTypeName != null ? ResolveType(elementTypeName)
                : target.IsArray ? target.GetElementType()
                : GenericArguments(target, typeof(IEnumerable<>))?[0] ?? typeof(object);
            var items = element.Elements().Select(e => ResolveElement(e, elementType)).ToList();

            if (target.IsArray || target == typeof(Array))
            {
                var array = Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            var list = Instantiate(target, typeof(List<>).MakeGenericType(elementType));
            var add = list.GetType().GetMethod("Add", new[] { elementType }) ?? list.GetType().GetMethod("Add", new[] { typeof(object) });
            foreach (var item in items) add.Invoke(list, new[] { item });
            return list;
        }

        private object BuildDictionary(XElement element, Type target)
        {
            var generic = GenericArguments(target, typeof(IDictionary<,>));
            var keyTypeName = (string)element.Attribute("key-type");
            var valueTypeName = (string)element.Attribute("value-type");
            var keyType = keyTypeName != null ? ResolveType(keyTypeName) : generic?[0] ?? typeof(object);
            var valueType = valueTypeName != null ? ResolveType(valueTypeName) : generic?[1] ?? typeof(object);

            var dictionary = Instantiate(target, typeof(Dictionary<,>).MakeGenericType(keyType, valueType));
            var add = dictionary.GetType().GetMethod("Add", new[] { keyType, valueType }) ?? dictionary.GetType().GetMethod("Add", new[] { typeof(object), typeof(object) });
            foreach (var entry in element.Elements().Where(e => e.Name.LocalName == "entry"))
            {
                var keyRef = (string)entry.Attribute("key-ref");
                var key = keyRef != null ? Convert(GetObject(keyRef), keyType) : Convert((string)entry.Attribute("key"), keyType);
                var valueRef = (string)entry.Attribute("value-ref");
                var value = valueRef != null ? Convert(GetObject(valueRef), valueType) : Resolve(entry, valueType);
                add.Invoke(dictionary, new[] { key, value });
            }
            return dictionary;
        }

        /// <summary>A new instance of the target type when it is a concrete class, else of the
        /// fallback type.</summary>
        private static object Instantiate(Type target, Type fallback)
        {
            bool concrete = !target.IsInterface && !target.IsAbstract && target != typeof(object)
                && target.GetConstructor(Type.EmptyTypes) != null;
            return Activator.CreateInstance(concrete ? target : fallback);
        }

        private static Type[] GenericArguments(Type type, Type genericInterface)
        {
            var match = (type.IsInterface ? new[] { type } : new Type[0]).Concat(type.GetInterfaces())
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == genericInterface);
            return match == null ? null : match.GetGenericArguments();
        }

        /// <summary>Turns a value into the target type: as it is when it fits, else from its text
        /// (enum names, types, numbers and others in the invariant culture).</summary>
        private object Convert(object value, Type target)
        {
            if (value == null || target.IsInstanceOfType(value))
                return value;
            var text = value as string;
            if (text == null)
                throw new InvalidCastException(string.Format("a {0} is no {1}", value.GetType().FullName, target.FullName));

            var underlying = Nullable.GetUnderlyingType(target);
            if (underlying != null)
                return text.Length == 0 ? null : Convert(text, underlying);
            if (target.IsEnum)
                return Enum.Parse(target, text, true);
            if (target == typeof(Type))
                return ResolveType(text);
            if (typeof(IConvertible).IsAssignableFrom(target))
                return System.Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
            var converter = TypeDescriptor.GetConverter(target);
            if (converter.CanConvertFrom(typeof(string)))
                return converter.ConvertFromInvariantString(text);
            throw new InvalidCastException(string.Format("'{0}' cannot be made a {1}", text, target.FullName));
        }

        #endregion

        #region Types

        private static readonly Dictionary<string, Type> Aliases = new Dictionary<string, Type>
        {
            { "object", typeof(object) }, { "string", typeof(string) }, { "bool", typeof(bool) },
            { "char", typeof(char) }, { "byte", typeof(byte) }, { "short", typeof(short) },
            { "ushort", typeof(ushort) }, { "int", typeof(int) }, { "uint", typeof(uint) },
            { "long", typeof(long) }, { "ulong", typeof(ulong) }, { "float", typeof(float) },
            { "double", typeof(double) }, { "decimal", typeof(decimal) }
        };

        /// <summary>Finds a C# type keyword, or "Full.Type.Name, Assembly" (or a name without
        /// assembly) by loading the assembly, else among the assemblies already loaded.</summary>
        private Type ResolveType(string typeName)
        {
            Type type;
            if (Aliases.TryGetValue(typeName, out type) || _types.TryGetValue(typeName, out type)) return type;

            type = Type.GetType(typeName, false);
            if (type == null)
            {
                int comma = TopLevelComma(typeName);
                string name = (comma < 0 ? typeName : typeName.Substring(0, comma)).Trim();
                if (comma >= 0)
                {
                    try { type = Assembly.Load(typeName.Substring(comma + 1).Trim()).GetType(name, false); }
                    catch (IOException) { }
                    catch (BadImageFormatException) { }
                }
                if (type == null)
                    type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null);
            }
            if (type == null)
                throw new TypeLoadException(string.Format("Could not load type '{0}'", typeName));
            _types[typeName] = type;
            return type;
        }

        /// <summary>Whether the named type is the type asked for or derives from it; a type that can't
        /// be loaded here is of no type asked for.</summary>
        private bool IsOfType(string typeName, Type type)
        {
            try { return type.IsAssignableFrom(ResolveType(typeName)); }
            catch (TypeLoadException) { return false; }
            catch (IOException) { return false; }
        }

        private static int TopLevelComma(string typeName)
        {
            int depth = 0;
            for (int i = 0; i < typeName.Length; i++)
            {
                if (typeName[i] == '[') depth++;
                else if (typeName[i] == ']') depth--;
                else if (typeName[i] == ',' && depth == 0) return i;
            }
            return -1;
        }

        #endregion

        private static IEnumerable<XElement> Children(XElement element, string localName)
        {
            return element.Elements().Where(e => e.Name.LocalName == localName);
        }
    }
}
