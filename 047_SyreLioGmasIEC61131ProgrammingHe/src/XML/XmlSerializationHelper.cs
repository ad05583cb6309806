using SyreLio.Core.Base.Collections;

namespace SyreLio.GmasIEC61131Programming.Helper.XML
{
    /// <summary>
    /// Saves an object to an XML file and reads it back, through the core XmlSerializerEx. Reading
    /// a missing or unreadable file gives null; a failed write gives false.
    /// </summary>
    public static class XmlSerializationHelper<T> where T : class
    {
        public static T DeserializeObject(string path)
        {
            return XmlSerializerEx<T>.DeserializeObject(path);
        }

        public static bool SerializeObject(T obj, string path)
        {
            return XmlSerializerEx<T>.SerializeObject(obj, path);
        }
    }
}
