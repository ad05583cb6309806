using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.Core.PropertyGrid.Utils
{
    public static class PropertyGridUtils
    {
        /// <summary>
        /// returns the property or null if not found
        /// </summary>
        public static IPropItem GetProperty(this Collection<IPropItem> propertyList, string name)
        {
            // The first item with a matching name wins when names repeat.
            return propertyList.FirstOrDefault(x => x.Name == name);
        }

        /// <summary>
        /// returns the property value or null if not found or value isnt with same type
        /// </summary>
        public static T GetPropertyValue<T>(this Collection<IPropItem> propertyList, string name)
        {
            var pro = propertyList.GetProperty(name);
            T val = default(T);
            if (pro != null)
            {
                var value = pro.GetValue();
                if (value is T)
                    val = (T)value;
            }
            return val;
        }

        /// <summary>
        /// set the second description of the property in the collection
        /// </summary>
        public static void SetSecondDescription(Collection<IPropItem> propertyList, string secondDescription, string PropertyName, bool isSecondDescOnRight = true)
        {
            // Throws NullReferenceException when no property has that name.
            var prop = propertyList.FirstOrDefault(x => x.Name == PropertyName);
            prop.SecondDescription = secondDescription;
            prop.IsSecondDescOnRight = isSecondDescOnRight;
        }
    }
}
