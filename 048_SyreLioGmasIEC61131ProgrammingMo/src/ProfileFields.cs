/*
 * Dictionary of profile fields keyed by field name, where Add skips null and names already
 * present, keeping the first, and Remove skips null and absent names.
 */
using System.Xml.Serialization;
using SyreLio.GmasIEC61131Programming.Helper.XML;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public class ProfileFields : SerializableDictionary<string, ProfileField>
    {
        public void Add(ProfileField model)
        {
            if (model == null || ContainsKey(model.Name)) return;
            Add(model.Name, model);
        }

        public void Remove(ProfileField model)
        {
            if (model == null || !ContainsKey(model.Name)) return;
            Remove(model.Name);
        }
    }
}
