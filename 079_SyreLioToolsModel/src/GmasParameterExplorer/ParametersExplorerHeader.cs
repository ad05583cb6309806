using SyreLio.Target.Model;

namespace SyreLio.Tools.Model.GmasParameterExplorer
{
    /// <summary>Summary description for ParametersExplorerHeader.</summary>
    public class ParametersExplorerHeader : HeaderDataUnit, IParentContainer
    {
        /// <summary>
        /// The loaded.
        /// </summary>
        private bool loaded;

        /// <summary>
        /// The parent.
        /// </summary>
        private IParentContainer parent;

        /// <summary>Gets or sets a value indicating whether is info.</summary>
        public bool IsInfo { get; set; }

        /// <summary>Gets or sets the group.</summary>
        public int Group { get; set; }

        /// <summary>Gets or sets a value indicating whether loaded.</summary>
        public bool Loaded 
        {
            get
            {
                return loaded;
            }

            set
            {
                loaded=value;
                // Raises a change notification so views bound to Loaded refresh. Parent, by
                // contrast, raises none.
                OnPropertyChanged("Loaded");
            }
        }

        /// <summary>Gets or sets the parent.</summary>
        public IParentContainer Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent=value;
            }
        }
    }
}
