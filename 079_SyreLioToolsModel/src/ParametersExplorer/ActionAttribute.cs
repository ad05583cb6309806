using System;

namespace SyreLio.Tools.Model.ParametersExplorer
{
    /// <summary>
    /// Describes an action of the parameter explorer: its id, name, description, the tool model
    /// type it works on, its category, order and image, and whether it is hidden.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ActionAttribute : Attribute
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public Type Type { get; set; }

        public ActionCategory Category { get; set; }

        public int Order { get; set; }

        public string ImagePath { get; set; }

        public bool IsHidden { get; set; }
    }

    /// <summary>
    /// Groups of actions.
    /// </summary>
    public enum ActionCategory
    {
        None,
        ParametersDifferences
    }

    public static class Constants
    {
        /// <summary>
        /// Folder of the actions' images; an action's ImagePath is this followed by the image name.
        /// </summary>
        public const string ACTIONS_IMAGES_FILE = "Resources/";
    }
}
