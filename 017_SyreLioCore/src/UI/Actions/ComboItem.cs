/*
 * Pairs a display name with a value of any type, both fixed at construction.
 */
namespace SyreLio.Core.UI.Actions
{
    public class ComboItem<T>
    {
        public T Value { get; private set; }
        public string Name { get; private set; }

        public ComboItem(string name, T value)
        {
            Value = value;
            Name = name;
        }
    }
}
