using System;

namespace SyreLio.Core.Base.Enums
{
    /// <summary>Enum item attribute for describing display properties</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class EnumItemAttribute : Attribute
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public EnumItemAttribute()
        {
            // Unset texts default to empty strings rather than null, and Browsable defaults to
            // true; each overload fills in only what it is not given.
            DisplayName = string.Empty;
            Description = string.Empty;
            Browsable = true;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="displayName"></param>
        public EnumItemAttribute(string displayName)
        {
            Description = string.Empty;
            Browsable = true;
            // A null displayName is kept as null and is not replaced with an empty string.
            DisplayName = displayName;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="displayName"></param>
        /// <param name="browsable"></param>
        public EnumItemAttribute(string displayName, bool browsable)
        {
            Description = string.Empty;
            DisplayName = displayName;
            Browsable = browsable;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="displayName"></param>
        /// <param name="description"></param>
        public EnumItemAttribute(string displayName, string description)
        {
            // Two strings always bind as display name then description, never the reverse.
            Browsable = true;
            DisplayName = displayName;
            Description = description;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="browsable"></param>
        /// <param name="description"></param>
        public EnumItemAttribute(bool browsable, string description)
        {
            // The flag comes first here and second in (string, bool); the order of argument types
            // alone picks the overload, so (true, "x") sets Description, not DisplayName.
            DisplayName = string.Empty;
            Browsable = browsable;
            Description = description;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="displayName"></param>
        /// <param name="browsable"></param>
        /// <param name="description"></param>
        public EnumItemAttribute(string displayName, bool browsable, string description)
        {
            DisplayName = displayName;
            Browsable = browsable;
            Description = description;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="browsable"></param>
        public EnumItemAttribute(bool browsable)
        {
            DisplayName = string.Empty;
            Description = string.Empty;
            Browsable = browsable;
        }

        /// <summary>Gets or sets display name</summary>
        public string DisplayName { get; set; }

        /// <summary>Gets or sets browsable</summary>
        public bool Browsable { get; set; }

        /// <summary>Gets or sets description</summary>
        public string Description { get; set; }
    }
}
