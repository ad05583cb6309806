using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SyreLio.GmasIEC61131Programming.ViewModel
{
    /// <summary>
    /// The open tabs of the programs editor and the selected one.
    /// </summary>
    public class TabsContainerViewModel : INotifyPropertyChanged
    {
        private ComponentTabViewModel selectedTab;

        public TabsContainerViewModel()
        {
            Tabs = new ObservableCollection<ComponentTabViewModel>();
        }

        public ObservableCollection<ComponentTabViewModel> Tabs { get; private set; }

        public ComponentTabViewModel SelectedTab
        {
            get { return selectedTab; }
            set
            {
                if (selectedTab == value)
                {
                    return;
                }
                selectedTab = value;
                var propertyHandler = PropertyChanged;
                if (propertyHandler != null)
                {
                    propertyHandler(this, new PropertyChangedEventArgs("SelectedTab"));
                }
                var handler = SelectedTabChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler SelectedTabChanged;

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
