using System;
using SyreLio.Core;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Fields and Variables stay null until assigned, since the constructor sets neither.
    /// </summary>
    public class AbstractProfile : ProjectContainer
    {
        public AbstractProfile(string name, ProjectModel project)
            : base(name, project)
        {
        }

        /// <summary>
        /// The profile ID among all the profile instances
        /// </summary>
        public UInt32 ProfileID { get; set; }
        /// <summary>
        /// Since the profile itself is only an instantiation of the provided templates, we need to keep in run time
        /// all the instance model field and their values.
        /// </summary>
        public ProfileFields Fields { get; set; }

        /// <summary>
        /// Profile's variable
        /// Not to be confused with the Program.Variables also provided.
        /// This is optional member, only defined in case the template is with variables (like in the GroupKinematic profile instance),
        /// but not in the cam profile, for example
        /// </summary>
        public Variables Variables { get; set; }

        /// <summary>
        /// False when the template defines no variables (Variables is null) or the collection is
        /// empty. The null check comes first so Count is never read on null.
        /// </summary>
        public bool ContainsVars => Variables != null && Variables.Count > 0;
    }
}
