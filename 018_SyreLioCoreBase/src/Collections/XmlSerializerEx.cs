/*
 * Round-trips objects of type T through XML text with XmlSerializer, either in memory or through a
 * file. The file methods are built on the string methods. Every method reports failure by
 * returning false, an empty string or null rather than throwing. Text is turned into bytes and
 * back with Encoding.Default.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SyreLio.Core.Base.Collections
{
    public static class XmlSerializerEx<T> where T : class
    {
        public static string SerializeObjectToString(T obj)
        {
            try
            {
                MemoryStream memoryStreamObj = new MemoryStream();
                XmlTextWriter xmlTextWriterObj = new XmlTextWriter(memoryStreamObj, Encoding.Default);
                // The serializer is built from the runtime type, so a subclass of T is written
                // with its own members, while reading always uses typeof(T).
                XmlSerializer xmlSerializerObj = new XmlSerializer(obj.GetType());
                xmlSerializerObj.Serialize(xmlTextWriterObj, obj);
                string strData = Encoding.Default.GetString(memoryStreamObj.ToArray());
                memoryStreamObj.Close();
                return strData;
            }
            catch
            {
                // Any failure, including a null obj, yields an empty string, which SerializeObject
                // treats as failure.
                return string.Empty;
            }
        }

        public static T DeserializeObjectFromString(string xmlBody)
        {
            try
            {
                byte[] byteArry = Encoding.Default.GetBytes(xmlBody);
                MemoryStream memoryStreamObj = new MemoryStream(byteArry);
                XmlSerializer xmlSerializerObj = new XmlSerializer(typeof(T));
                T ret = (T)xmlSerializerObj.Deserialize(memoryStreamObj);
                memoryStreamObj.Close();
                return ret;
            }
            catch
            {
                return null;
            }
        }

        public static bool SerializeObject(T obj, string path)
        {
            bool ret = true;
            TextWriter Writer = null;
            try
            {
                string data = SerializeObjectToString(obj);
                // An empty result means serialization failed; returning here leaves any existing
                // file untouched.
                if (string.IsNullOrEmpty(data))
                    return false;
                // Passing false for append overwrites an existing file instead of adding to it.
                Writer = new StreamWriter(path, false);
                Writer.Write(data);
                Writer.Flush();
            }
            catch
            {
                ret = false;
            }
            finally
            {
                if (Writer != null)
                    Writer.Close();
            }
            return ret;

        }

        public static T DeserializeObject(string path)
        {
            // A missing file returns null, the same result as a file that fails to parse.
            if (!File.Exists(path)) return null;

            T obj;
            TextReader Reader = null;
            try
            {
                Reader = File.OpenText(path);
                obj = DeserializeObjectFromString(Reader.ReadToEnd());
            }
            catch
            {
                obj = null;
            }
            finally
            {
                if (Reader != null)
                    Reader.Close();
            }
            return obj;
        }

    }

}
