/*
 * Clones the general settings from the application context into Model for editing and, in
 * SaveData, puts that clone back as the context's general settings object.
 */
using SyreLio.Core.Model;
using SyreLio.Settings.Model.ToolSettings;
using GalaSoft.MvvmLight.Command;
using SyreLio.Settings.Model;

namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    public class GeneralSettingViewModel
    {
        public GeneralSettingViewModel()
        {
            GeneralSettings generalSettingsModel = EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings;
            Model = generalSettingsModel.Clone() as GeneralSettings;
        }

        public GeneralSettings Model { get; set; }

        /// <summary>
        /// Read from the same GeneralSettings object that Model is cloned from, but before the
        /// clone, since field initializers run first.
        /// </summary>
        private string name = EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings.DisplayName;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
            }
        }

        public void SaveData()
        {
            // Model is null if it was set to null or the cast failed; then the context keeps its
            // current settings rather than receiving null.
            if (Model != null)
            {
                EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings = Model;
            }
        }
    }
}
