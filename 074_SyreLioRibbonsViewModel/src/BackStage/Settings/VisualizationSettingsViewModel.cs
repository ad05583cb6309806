/*
 * Edits the color scheme of the visualization settings. The constructor copies the current scheme
 * from the application context's current settings model into ColorSchemeSelected, and SaveData
 * writes it back. Until SaveData runs, a changed selection stays in this view model only.
 */
using System.ComponentModel;
using SyreLio.Settings.Model;
using SyreLio.Core.Model;


namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    public class VisualizationSettingsViewModel :  INotifyPropertyChanged
    {
        /// <summary>
        /// Read once when the instance is created, so later changes to DisplayName are not picked
        /// up. The Name setter raises no PropertyChanged.
        /// </summary>
        private string name = EASApplicationContext.Instance.CurrentSettingsModel.VisualizationSettings.DisplayName;
        

        private ColorSchemeEnum colorSchemeSelected;

        //--------------------------

        /// <summary>
        /// Constructor
        /// 
        /// </summary>
        public VisualizationSettingsViewModel()
        {
            FileLocationsSettings fileLocSettings = EASApplicationContext.Instance.CurrentSettingsModel.FileLocationsSettings;
            // Assigned through the property, so a PropertyChanged is raised during construction,
            // before any handler can be attached.
            ColorSchemeSelected = EASApplicationContext.Instance.CurrentSettingsModel.VisualizationSettings.ColorScheme;
        }

        //--------------------------

        public ColorSchemeEnum ColorSchemeSelected
        {
            get { return colorSchemeSelected; }
            set
            {
                colorSchemeSelected = value;
                OnPropertyChanged("ColorSchemeSelected");
            }
        }


        //--------------------------

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        //--------------------------        

        public void SaveData()
        {
            // Writes back only the color scheme; Name is never written to the settings model.
            EASApplicationContext.Instance.CurrentSettingsModel.VisualizationSettings.ColorScheme = ColorSchemeSelected;
        }

        //---------------------

        # region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        # endregion        
    }
}
