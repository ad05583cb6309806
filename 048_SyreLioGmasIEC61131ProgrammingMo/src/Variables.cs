using SyreLio.GmasIEC61131Programming.Helper;
using SyreLio.GmasIEC61131Programming.Helper.XML;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
 
namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// And implementation of serializable dictionary.
    /// </summary>
    public class Variables : SerializableDictionary<string, VariableModel>
    {
        /// <summary>
        /// Linear scan over all values, so lookup by ID costs O(n) and returns the first match;
        /// null when no variable has that ID.
        /// </summary>
        public VariableModel this[uint id]
        {
            get
            {
                return this.Values.FirstOrDefault(model => model.VariableID == id);
            }
        }

        /// <summary>
        /// Add new VariableModel to Variables dictionary.
        /// If model == null do nothing.
        /// If Dictionary contains model with same name  do nothing.
        /// </summary>
        /// <param name="model"></param>
        public void Add(VariableModel model)
        {
            // The name is the dictionary key, so a second model with an existing name is silently
            // ignored rather than replacing the first.
            if (null == model || ContainsKey(model.Name))
            {
                return;
            }

            Add(model.Name, model);
        }

        /// <summary>
        /// Remove VariableMode from Variables dictionary.
        /// If model == null do nothing.
        /// If Dictionary does not contains model do nothing.
        /// </summary>
        /// <param name="model"></param>
        public void Remove(VariableModel model)
        {
            // Removal is by name only, so any model sharing the name is removed, not necessarily
            // this instance.
            if (null == model || !ContainsKey(model.Name))
            {
                return;
            }

            Remove(model.Name);
        }
    }
}
