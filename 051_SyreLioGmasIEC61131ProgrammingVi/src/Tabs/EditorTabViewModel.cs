using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel
{
    /// <summary>
    /// A tab hosting a program or graphic editor; its header follows the editor's title.
    /// </summary>
    public class EditorTabViewModel : ComponentTabViewModel
    {
        public EditorTabViewModel(ComponentModel component)
            : base(component)
        {
            Editor = new EditorViewModel(component);
            Editor.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "Header")
                {
                    OnPropertyChanged("Header");
                }
            };
        }

        public EditorViewModel Editor { get; private set; }

        /// <summary>
        /// The editor's title once it has one, the component's tab header before.
        /// </summary>
        public override string Header
        {
            get { return string.IsNullOrEmpty(Editor.Header) ? base.Header : Editor.Header; }
        }
    }
}
