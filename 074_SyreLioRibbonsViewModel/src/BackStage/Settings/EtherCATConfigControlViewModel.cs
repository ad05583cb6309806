/*
 * Holds an editable copy of the EtherCAT configuration tool settings, cloned from the application
 * context on construction, and hands it back only in SaveData; until then the context keeps its
 * original object.
 */
using SyreLio.Core.Model;
using SyreLio.Settings.Model.ToolSettings;
using GalaSoft.MvvmLight.Command;
using SyreLio.Settings.Model;

namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    public class EtherCATConfigControlViewModel
    {
        public EtherCATConfigControlViewModel()
        {
            EtherCATConfigToolSettingsModel etherCatConfigToolSettingsModel = EASApplicationContext.Instance.CurrentSettingsModel.EtherCATConfigToolSettings;
            // 'as' gives null if the clone is another type; SaveData then stores nothing.
            Model = etherCatConfigToolSettingsModel.Clone() as EtherCATConfigToolSettingsModel;
        }

        public EtherCATConfigToolSettingsModel Model { get; set; }

        /// <summary>
        /// Read once, when the instance is created; later changes to the context's display name are
        /// not seen.
        /// </summary>
        private string name = EASApplicationContext.Instance.CurrentSettingsModel.EtherCATConfigSettings.DisplayName;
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
            if (Model != null)
            {
                EASApplicationContext.Instance.CurrentSettingsModel.EtherCATConfigToolSettings = Model;
            }
        }
    }
}
