namespace SyreLio.PathEditor.ViewModel.Commands
{
    using System;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using System.IO;
    using System.Text;
    using Common.Logging;

    /// <summary>
    /// Converts objects to and from XElement through XmlSerializer, so the rules of that serializer
    /// for public members and constructors apply.
    /// </summary>
    public static class XML_Ex
    {
        public static XElement ToXElement(this object obj, Type fromType)
        {
            using (var memoryStream = new MemoryStream())
            using (TextWriter streamWriter = new StreamWriter(memoryStream))
            {
                var xmlSerializer = new XmlSerializer(fromType);
                xmlSerializer.Serialize(streamWriter, obj);
                // StreamWriter defaults to UTF-8, so decoding the buffer as UTF-8 matches the
                // bytes written; the writer is flushed first so the array holds all of them.
                streamWriter.Flush();
                return XElement.Parse(Encoding.UTF8.GetString(memoryStream.ToArray()));
            }
        }

        public static object FromXElement(this XElement xElement, Type toType)
        {
            var xmlSerializer = new XmlSerializer(toType);
            // The element must carry the root name XmlSerializer expects for toType, or
            // Deserialize throws.
            return xmlSerializer.Deserialize(xElement.CreateReader());
        }
    }
}
