namespace SyreLio.Core.Base.Collections
{
    /// <summary>
    /// The dictionary kept beside a <see cref="ListWithEvents{T}"/> in the settings, written to
    /// and read from XML as a <see cref="SerializableDictionary{TKey, TValue}"/>.
    /// </summary>
    public class DictionaryWithEvents<TKey, TValue> : SerializableDictionary<TKey, TValue>
    {
    }
}
