/*
 * Writes and reads a single value as an element that wraps an item_type element holding a short
 * type name, followed by the value's XmlSerializer output. Writing records the runtime type, so a
 * subclass is read back as itself. Reading resolves that name first with Type.GetType and then by
 * searching loaded assemblies for types with the same simple name, caching each search in a static
 * map shared by all calls. Read failures are logged and return null; write failures are logged and
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using System.Xml;
using Common.Logging;
using System.Linq;

namespace SyreLio.Core.Base.Collections
{
    public class XmlSerializerHelper
    {
        public const string s_ItemType = "item_type";
        private static readonly ILog log = LogManager.GetLogger(typeof(XmlSerializerHelper));


        /// <summary>
        /// Maps a name that Type.GetType could not resolve to every loaded type sharing its simple
        /// name. An entry is stored even when its list is empty, so each name is scanned at most
        /// once.
        /// </summary>
        private static Dictionary<String, List<Type>> _typeCorrections = new Dictionary<string, List<Type>>();

        /// <summary>
        /// Keeps only the first two comma-separated parts of the assembly-qualified name, so 'A.B,
        /// Lib' plus its version, culture and key parts becomes 'A.B, Lib'. A null type gives an
        /// empty string.
        /// </summary>
        public static String GetTypeString(Type type)
        {
            if (type != null)
            {
                // A constructed generic type is rebuilt recursively. For example, List<A.B> gives
                // 'System.Collections.Generic.List`1[[A.B, Lib]], ' followed by the definition's
                // assembly name, so type arguments are shortened too.
                if (type.IsGenericType && !type.IsGenericTypeDefinition)
                {
                    return type.GetGenericTypeDefinition().FullName + "[" +
                        String.Join(",", type.GetGenericArguments().Select(a => "[" + GetTypeString(a) + "]").ToArray()) +
                        "], " + type.Assembly.GetName().Name;
                }
                string[] ar = type.AssemblyQualifiedName.Split(',');
                if (ar.Length > 1)
                {
                    // If the split cut inside a nested type argument, the closing brackets are
                    // restored.
                    return ar[0].Trim() + ", " + ar[1].Trim() +
                        (ar[0].Contains("[[") && !ar[1].Contains("]]") ? "]]" : "");
                }
                else if (ar.Length == 1)
                {
                    return ar[0];
                }
            }
            return String.Empty;
        }

        public static void WriteItemType(object item, XmlWriter writer)
        {
            WriteItemType(item.GetType(), writer);
        }

        public static void WriteItem(object item, string elementName, XmlWriter writer)
        {
            if (IsItemSerializable(item))
            {
                WriteItemCore(item, item.GetType(), elementName, writer);
            }
            else
            {
                throw new InvalidOperationException("Can't serialize object of Type = " + item.GetType().FullName);
            }
        }

        public static Type ReadItemType(XmlReader reader)
        {
            reader.ReadStartElement(s_ItemType);
            string name = reader.ReadString();
            Type t = null;
            try
            {
                t = Type.GetType(name);
                if (t == null)
                {

                    List<Type> typeCorrections = null;

                    t = GetTypeByName(name);
                    // Scans only when the cached lookup failed and this name has never been
                    // scanned.
                    if (t == null && !_typeCorrections.ContainsKey(name))
                    {
                        typeCorrections = new List<Type>();
                        _typeCorrections[name] = typeCorrections;
                        string[] ar = name.Split(',');
                        // A name with no comma throws here, and the catch turns that into a null
                        // result.
                        String assemblyPart = ar[1].Trim();
                        // Only the simple name is matched, so 'Old.Ns.Widget, OldLib' collects
                        // every loaded type named Widget, in any namespace or assembly.
                        String typeName = ar[0].Split('.').Last();
                        foreach (Assembly assem in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            foreach (Type ttt in assem.GetTypes())
                            {
                                if (ttt.Name == typeName)
                                    typeCorrections.Add(ttt);
                            }
                        }
                    }


                    t = GetTypeByName(name);
                }
            }
            catch
            {
                t = null;
            }
            finally
            {
                // Runs on failure too, so the item_type end tag is consumed in either case.
                reader.ReadEndElement();
            }
            if (t == null)
                log.Error(string.Format("Can not find type '{0}'", name));
            return t;
        }

        private static Type GetTypeByName(String name)
        {

            Type t = null;
            if (_typeCorrections.ContainsKey(name))
            {
                List<Type> typeCorrections = _typeCorrections[name];
                // A single candidate is used directly. With several candidates, or none, a type is
                // chosen only if exactly one of them carries SerializableAttribute; otherwise the
                // result is null.
                if (typeCorrections != null && typeCorrections.Count == 1)
                {
                    t = typeCorrections[0];
                }
                else
                {
                    IEnumerable<Type> serializableTypes = typeCorrections.Where(tt => tt.GetCustomAttributes(typeof(SerializableAttribute), true).Count() >= 1);
                    if (serializableTypes != null && serializableTypes.Count() == 1)
                    {
                        t = serializableTypes.FirstOrDefault();
                        log.Warn(string.Format("Using type [{0}] , insted of [{1}]", t.ToString(), name));
                    }
                }
            }

            return t;
        }
        /// <summary>
        /// Returns null with a warning when the type is unknown, is not assignable to expectedType,
        /// is not serializable, or its content fails to deserialize.
        /// </summary>
        public static object ReadItem(string elementName, XmlReader reader, Type expectedType)
        {
            try
            {
                reader.ReadStartElement(elementName);

                Type itemType = ReadItemType(reader);
                if (itemType != null && expectedType.IsAssignableFrom(itemType) && IsTypeSerializable(itemType))
                {
                    object item = ReadItemCore(itemType, reader);
                    // A failed read leaves the content unread; skip it to reach the end element.
                    while (!reader.EOF && reader.NodeType != XmlNodeType.EndElement)
                        reader.Skip();
                    reader.ReadEndElement();
                    return item;
                }
                else
                {
                    log.Warn(String.Format("Element Type Not found '{0}'", elementName));
                    while (!reader.EOF && reader.NodeType != XmlNodeType.EndElement)
                        reader.Skip();
                    reader.ReadEndElement();
                    return null;
                }
            }
            catch (Exception ex)
            {
                // An exception mid-element, such as the reader not being on elementName, falls
                // back to skipping the current element by depth.
                log.Warn(String.Format("Element Reading Failure: '{0}'", ex.Message));
                ReadDummyElement(reader);
                return null;
            }
        }
        /// <summary>
        /// Consumes the element at the reader's position, everything nested deeper, and then its
        /// end tag.
        /// </summary>
        private static void ReadDummyElement(XmlReader reader)
        {
            int depth = reader.Depth;
            reader.ReadStartElement();
            while (!reader.EOF && reader.Depth > depth)
                reader.Read();
            reader.ReadEndElement();
        }
        private static bool IsItemSerializable(object item)
        {
            if (item is IXmlSerializable) return true;
            if (item == null) return false;
            return (item.GetType().IsSerializable);
        }
        private static bool IsTypeSerializable(Type type)
        {
            // The interface is looked up by its simple name.
            if (type.IsSerializable) return true;
            Type reader = type.GetInterface("IXmlSerializable");
            return (reader != null);
        }

        private static void WriteItemType(Type type, XmlWriter writer)
        {
            writer.WriteStartElement(s_ItemType);
            writer.WriteString(GetTypeString(type));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Produces the elementName element containing the item_type element and then the
        /// serializer output, building a new XmlSerializer on each call. The finally closes
        /// elementName even when serialization throws.
        /// </summary>
        private static void WriteItemCore(object item, Type itemType, String elementName, XmlWriter writer)
        {
            writer.WriteStartElement(elementName);
            WriteItemType(itemType, writer);
            try
            {
                XmlSerializer ser = new XmlSerializer(itemType);
                ser.Serialize(writer, item);
            }
            catch (Exception ex)
            {
                log.Error(String.Format("Can't serialize object of Type = {0}", itemType.FullName), ex);
                throw;
            }
            finally
            {
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Any deserialization exception is swallowed and null is returned, and ReadItem then skips
        /// whatever was left unread.
        /// </summary>
        private static object ReadItemCore(Type itemType, XmlReader reader)
        {
            Object item = null;
            try
            {

                XmlSerializer serr = new XmlSerializer(itemType);
                item = serr.Deserialize(reader);
            }
            catch
            {
            }
            return item;
        }


    }
}
