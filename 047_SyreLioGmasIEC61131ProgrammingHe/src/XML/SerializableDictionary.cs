using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SyreLio.GmasIEC61131Programming.Helper.XML
{
    /// <summary>
    /// The IEC 61131 models' XML-serializable dictionary: the core one
    /// (SyreLio.Core.Base.Collections), written and read the same way, with a copy constructor and
    /// Clone.
    /// </summary>
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue>
        : global::SyreLio.Core.Base.Collections.SerializableDictionary<TKey, TValue>, ICloneable
    {
        public SerializableDictionary()
        {
        }

        /// <summary>
        /// A copy holding the same keys and the same value objects.
        /// </summary>
        public SerializableDictionary(IDictionary<TKey, TValue> dictionary)
        {
            if (dictionary == null)
            {
                return;
            }

            foreach (var pair in dictionary)
            {
                Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// A shallow copy: same keys, same value objects.
        /// </summary>
        public object Clone()
        {
            return new SerializableDictionary<TKey, TValue>(this);
        }
    }
}
