using System.ComponentModel;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel
{
    /// <summary>
    /// What an editor works on: its component and the programming model, and the title it shows.
    /// </summary>
    public class EditorViewModel : INotifyPropertyChanged
    {
        private string header;

        public EditorViewModel(ComponentModel component)
        {
            Component = component;
        }

        public ComponentModel Component { get; private set; }

        public ProgrammingModel ProgrammingModel { get; set; }

        public string Header
        {
            get { return header; }
            set
            {
                header = value;
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("Header"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
