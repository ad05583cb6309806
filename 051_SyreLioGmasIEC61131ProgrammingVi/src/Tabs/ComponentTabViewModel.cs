using System.ComponentModel;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel
{
    /// <summary>
    /// A tab of the programs editor; it shows one component (program, graphic or project tool).
    /// </summary>
    public class ComponentTabViewModel : INotifyPropertyChanged
    {
        private bool isModified;

        public ComponentTabViewModel(ComponentModel component)
        {
            Component = component;
        }

        public ComponentTabViewModel(string name, ProjectModel project, ComponentType componentType)
            : this(new ComponentModel(name, project, componentType))
        {
        }

        public ComponentModel Component { get; private set; }

        /// <summary>
        /// The text of the tab.
        /// </summary>
        public virtual string Header
        {
            get { return Component.TabHeader; }
        }

        /// <summary>
        /// Set by the hosted editor when its data changes.
        /// </summary>
        public bool IsModified
        {
            get { return isModified; }
            set
            {
                isModified = value;
                OnPropertyChanged("IsModified");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
