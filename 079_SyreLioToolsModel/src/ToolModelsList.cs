/*
 * Builds the list by adding each item of the given list in order; a null list adds nothing.
 * XmlInclude lets the XML serializer handle the two listed model types.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using SyreLio.Core.Base.Collections;
using SyreLio.Tools.Model.Drive;

namespace SyreLio.Tools.Model
{
    [XmlInclude(typeof(SingleAxisMotionToolModel))]
    [XmlInclude(typeof(ItemPropertiesToolModel))]
    [System.Serializable]
    public class ToolModelsList : ListWithEvents<IToolModel>
    {
        public ToolModelsList(IList<IToolModel> list)
        {
            if (list != null)
            {
                foreach (var model in list)
                {
                    Add(model);
                }
            }
        } 

    }
}
