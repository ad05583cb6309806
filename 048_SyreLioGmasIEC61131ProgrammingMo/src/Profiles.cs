/*
 * Builds a project's set of profiles from the database registry and keys them by name.
 * ParseProjectProfiles asks DBReg for the profile count, fills an id array of that size, wraps
 * each id in a Profile and drops two fixed names. The uint indexer finds a profile by its id
 * instead of its name.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using SyreLio.GmasIEC61131Programming.Helper.XML;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public class Profiles : SerializableDictionary<string, Profile>
    {
        public static Profiles ParseProjectProfiles(ProjectModel project)
        {
            var count = DBReg.GetNbProfile(null);
            var arrayProfiles = new uint[count];
            DBReg.GetProfiles(null, arrayProfiles);
            var ret = new Profiles();
            for (uint i = 0; i < count; i++)
            {
                var profile = new Profile(arrayProfiles[i], project);
                // Profiles with these two fixed names are left out; among the others, a repeated
                // name keeps only the first profile, since Add ignores existing keys.
                if (String.CompareOrdinal(profile.Name, "STRATON") != 0 &&
                    String.CompareOrdinal(profile.Name, "DNP3S") != 0)
                    ret.Add(profile);
            }
            return ret;
        }

        public bool ContainsVars
        {
            get
            {
                // True as soon as any one profile reports variables; false for an empty set.
                return Values.Any(value => value.ContainsVars);
            }
        }

        public Profile this[uint id]
        {
            get
            {
                // Linear search over the values that returns null when no profile has that id.
                return Values.FirstOrDefault(model => model.ProfileID == id);
            }
        }

        public void Add(Profile model)
        {
            if (model == null || ContainsKey(model.Name)) return;
            Add(model.Name, model);
        }

        public void Remove(Profile model)
        {
            if (model == null || !ContainsKey(model.Name)) return;
            Remove(model.Name);
        }
    }
}
