/*
 * Property-grid item wrapping a Button with caption text; the constructor marks it as a generic
 * property.
 */
using System.Windows.Controls;

namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{

    public class ButtonPropItem : PropItem<Button>
    {
        
        public string ButtonText {get; set;}


        public ButtonPropItem()
        {
            Type = EPropertyType.Generic;
        }

    }
}
