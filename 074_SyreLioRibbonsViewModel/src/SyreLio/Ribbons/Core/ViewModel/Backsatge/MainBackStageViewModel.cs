/*
 * A backstage view model that reports IsRDVBackstage as false and adds a settings-opening flag
 * with its own change notification, driven by an open-settings command set up in the constructor.
 */
using SyreLio.Ribbons.Core.ViewModel.Backstage;
using SyreLio.Ribbons.ViewModel.Properties;
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;

namespace SyreLio.Ribbons.Core.ViewModel.Backsatge
{
    public class MainBackStageViewModel : BackStageViewModel, INotifyPropertyChanged
    {
        private bool _isSettingsOpening;
       
        public bool IsSettingsOpening
        {
            get { return _isSettingsOpening; }
            set
            {
                _isSettingsOpening = value;
                OnPropertyChanged("IsSettingsOpening");
            }
        }

        public override bool IsRDVBackstage { get { return false; } }

        public MainBackStageViewModel()
            : base()
        {
            OpenSettingsCommand = new RelayCommand(OpenSettingsExec);
        }

        private void OpenSettingsExec()
        {
            // Setting the flag to true and straight back to false raises two notifications, so a
            // listener sees a short pulse each time the command runs, not a flag that stays set.
            IsSettingsOpening = true;
            IsSettingsOpening = false;
        }

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
