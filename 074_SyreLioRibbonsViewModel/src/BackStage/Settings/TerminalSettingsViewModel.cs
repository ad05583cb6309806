/*
 * Holds an editable copy of the smart terminal settings from the shared application context and
 * writes it back over the shared model through SaveData.
 */
using System;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Tools.Model;
namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    public class TerminalSettingsViewModel
    {
        #region Data Members

        /// <summary>
        /// Set before the constructor body runs, from the display name at that moment; Name's
        /// setter does not update the settings.
        /// </summary>
        private string name = EASApplicationContext.Instance.CurrentSettingsModel.SmartTerminalSettings.DisplayName;

        #endregion //Data Members

        #region C'tor

        public TerminalSettingsViewModel()
        {
            SmartTerminalSettings smartTerminalSettings = EASApplicationContext.Instance.CurrentSettingsModel.SmartTerminalSettings;
            this.Model = smartTerminalSettings.Clone() as SmartTerminalSettings;
        }

        #endregion //C'tor

        #region Properties

        public SmartTerminalSettings Model { get; set; }

        public String Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
            }
        }

        #endregion //Properties

        #region Functions

        /// <summary>
        /// Saves the settings.
        /// </summary>
        public void SaveData()
        {
            if (this.Model != null)
            {
                // Stores this same object, not a copy, so edits to Model after saving reach the
                // shared settings directly.
                EASApplicationContext.Instance.CurrentSettingsModel.SmartTerminalSettings = Model;
            }
        }

        #endregion //Functions.
    }
}
