/*
 * Edits the upload array filter settings through two child filter view models, one for SimpleIQ
 * arrays and one for Gold arrays, and writes the edits back. The constructor takes the settings
 * model from the application context and lets it seed its filter lists when any of the three lists
 * is null or empty. It then calls InitializeData, which copies each stored filter into its child,
 * updates range ends from the default device personalities, and restores each child's radio state
 * by running the matching command. SaveData does the reverse: it reads each child's radio state
 * and filters and writes them into the shared settings model.
 */
using System.Linq;
using log4net;
using SyreLio.Settings.Model;
using SyreLio.Core.UI.WPF.UploadTxtParametersFilter;
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.Common.EASComponents.Personality;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Core.Model;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    public class UploadArrayFilterPanelViewModel
    {
        #region Fields

        /// <summary>
        /// Readonly and created together with the panel, so UploadArrayFilterSimpleIQViewModel
        /// never returns null, even when the settings model is missing and nothing is loaded into
        /// it.
        /// </summary>
        private readonly SyreLio.Core.UI.WPF.UploadTxtParametersFilter.UploadTxtParametersFilterViewModel uploadArrayFilterSimpleIQViewModel = new UploadTxtParametersFilterViewModel();
        /// <summary>
        /// Gold counterpart of the SimpleIQ child; it is filled and read back the same way.
        /// </summary>
        private readonly SyreLio.Core.UI.WPF.UploadTxtParametersFilter.UploadTxtParametersFilterViewModel uploadArrayFilterGoldViewModel = new UploadTxtParametersFilterViewModel();

        #endregion
        #region Logging

        private static readonly ILog log = LogManager.GetLogger(typeof(UploadArrayFilterPanelViewModel));

        #endregion

        #region C'Tor and Init

        /// <summary>
        /// When the settings model is null, only a fatal log entry is written and both children
        /// stay empty.
        /// </summary>
        public UploadArrayFilterPanelViewModel()
        {
            this.Model = EASApplicationContext.Instance.CurrentSettingsModel.UploadArrayFilterToolSettingsModel;
                        
            if(Model != null)
            {
                // Any of the three lists being null or empty triggers OnFirstSetting. This runs
                // before InitializeData, so the loading loops iterate over whatever OnFirstSetting
                // sets up.
                if (Model.ArrayFiltersSimpleIQ == null || Model.ArrayFiltersGold == null || Model.ArrayFiltersTitan == null || Model.ArrayFiltersSimpleIQ.Count == 0 ||
                    Model.ArrayFiltersGold.Count == 0 || Model.ArrayFiltersTitan.Count == 0)
                {
                    Model.OnFirstSetting();
                }
                InitializeData();
            }
            else
            {
                log.Fatal("EASApplicationContext.Instance.CurrentSettingsModel.UploadArrayFilterToolSettingsModel is null");
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The model of the upload array filter settings.
        /// </summary>
        public UploadArrayFilterToolSettingsModel Model { get; set; }        

        public UploadTxtParametersFilterViewModel UploadArrayFilterSimpleIQViewModel
        {
            get { return uploadArrayFilterSimpleIQViewModel; }
        }

        public UploadTxtParametersFilterViewModel UploadArrayFilterGoldViewModel
        {
            get { return uploadArrayFilterGoldViewModel; }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this display name is read from
        /// the up-and-down array filter settings before Model is assigned.
        /// </summary>
        private string name = EASApplicationContext.Instance.CurrentSettingsModel.UpAndDownArrayFilterSettings.DisplayName;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Pushes the children's current state into Model, handling SimpleIQ first and then Gold.
        /// "Upload all" and "ignore all" overwrite the state of every stored filter and leave its
        /// indices unchanged. A radio state matching none of the three branches changes nothing for
        /// that device kind.
        /// </summary>
        public void SaveData()
        {
            if (uploadArrayFilterSimpleIQViewModel.RadioButtonsState == ArrayCurrentState.UploadAllArrays)
            {
                Model.ArrayStateSimpleIQ = ArrayState.UploadAll;
                // Each stored filter gets the same state as the device-level ArrayStateSimpleIQ,
                // so the per-filter states agree with the overall choice.
                foreach (var filter in Model.ArrayFiltersSimpleIQ)
                {
                    filter.ArrayState = ArrayState.UploadAll;
                }
            }
            else if (uploadArrayFilterSimpleIQViewModel.RadioButtonsState == ArrayCurrentState.IgnoreAllArrays)
            {
                Model.ArrayStateSimpleIQ = ArrayState.UploadNone;
                foreach (var filter in Model.ArrayFiltersSimpleIQ)
                {
                    filter.ArrayState = ArrayState.UploadNone;
                }
            }
            else if(uploadArrayFilterSimpleIQViewModel.RadioButtonsState == ArrayCurrentState.CustomeizedFilter)
            {
                Model.ArrayStateSimpleIQ = ArrayState.CustomizedUpload;

                // Only stored filters are updated. A child filter whose name matches no stored
                // filter is not added, and a stored filter with no matching child filter keeps its
                // old values.
                foreach (ArrayFiltersWrapper settingsFilter in Model.ArrayFiltersSimpleIQ)
                {
                    // Filters are matched by ArrayName. If two child filters share a name, the
                    // first one wins.
                    ArrayFilter viewModelFilter = this.uploadArrayFilterSimpleIQViewModel.ArrayFilters.Where(x => x.ArrayName == settingsFilter.ArrayFilter.ArrayName).FirstOrDefault();

                    if (viewModelFilter != null)
                    {
                        // RangeStart and RangeStop go to MinIndex and MaxIndex, so a RangeStop
                        // raised from the personality is stored back as the new MaxIndex.
                        settingsFilter.MinIndex = viewModelFilter.RangeStart;
                        settingsFilter.MaxIndex = viewModelFilter.RangeStop;
                        settingsFilter.CustomFirstIndex = viewModelFilter.RangeStartSelected;
                        settingsFilter.CustomLastIndex = viewModelFilter.RangeStopSelected;
                        // ToUpload true maps to CustomizedUpload. False or null maps to
                        // UploadNone.
                        settingsFilter.ArrayState = viewModelFilter.ToUpload == true ? ArrayState.CustomizedUpload : ArrayState.UploadNone;            
                    }
                }
            }

            // Same three-way mapping as for SimpleIQ, applied to the Gold child and
            // ArrayFiltersGold.
            if (uploadArrayFilterGoldViewModel.RadioButtonsState == ArrayCurrentState.UploadAllArrays)
            {
                Model.ArrayStateGold = ArrayState.UploadAll;
                foreach (var filter in Model.ArrayFiltersGold)
                {
                    filter.ArrayState = ArrayState.UploadAll;
                }
            }
            else if (uploadArrayFilterGoldViewModel.RadioButtonsState == ArrayCurrentState.IgnoreAllArrays)
            {
                Model.ArrayStateGold = ArrayState.UploadNone;
                foreach (var filter in Model.ArrayFiltersGold)
                {
                    filter.ArrayState = ArrayState.UploadNone;
                }
            }
            else if (uploadArrayFilterGoldViewModel.RadioButtonsState == ArrayCurrentState.CustomeizedFilter)
            {
                Model.ArrayStateGold = ArrayState.CustomizedUpload;
                foreach (ArrayFiltersWrapper settingsFilter in Model.ArrayFiltersGold)
                {
                    ArrayFilter viewModelFilter = this.uploadArrayFilterGoldViewModel.ArrayFilters.Where(x => x.ArrayName == settingsFilter.ArrayFilter.ArrayName).FirstOrDefault();

                    if (viewModelFilter != null)
                    {
                        settingsFilter.MinIndex = viewModelFilter.RangeStart;
                        settingsFilter.MaxIndex = viewModelFilter.RangeStop;
                        settingsFilter.CustomFirstIndex = viewModelFilter.RangeStartSelected;
                        settingsFilter.CustomLastIndex = viewModelFilter.RangeStopSelected;
                        settingsFilter.ArrayState = viewModelFilter.ToUpload == true ? ArrayState.CustomizedUpload : ArrayState.UploadNone;
                    }
                }
            }
        }

        /// <summary>
        /// The order matters. Filters are added first, then their range ends are taken from the
        /// personalities, and only then are the commands run, so the commands act on the fully
        /// loaded list.
        /// </summary>
        private void InitializeData()
        {
            foreach (ArrayFiltersWrapper filter in this.Model.ArrayFiltersSimpleIQ)
            {
                // Arguments are name, MinIndex, CustomFirstIndex, MaxIndex, CustomLastIndex, and a
                // flag that is true only when the stored state is UploadNone.
                this.uploadArrayFilterSimpleIQViewModel.AddArrayFilter(new ArrayFilter(filter.ArrayFilter.ArrayName, filter.MinIndex, filter.CustomFirstIndex, filter.MaxIndex, filter.CustomLastIndex, filter.ArrayState == ArrayState.UploadNone));
            }
            foreach (ArrayFiltersWrapper filter in this.Model.ArrayFiltersGold)
            {
                this.uploadArrayFilterGoldViewModel.AddArrayFilter(new ArrayFilter(filter.ArrayFilter.ArrayName, filter.MinIndex, filter.CustomFirstIndex, filter.MaxIndex, filter.CustomLastIndex, filter.ArrayState == ArrayState.UploadNone));
            }

            //get the arrays size from the personalities
            ValidateParametersRangeFromPersonality();

            ArrayState arrayStateSimpleIQ = Model.ArrayStateSimpleIQ;
            // Setting RadioButtonsState alone does not apply the choice, so the matching command
            // is executed as well. An ArrayState outside the three cases leaves the child's radio
            // state and filters as loaded.
            switch (arrayStateSimpleIQ)
            {
                case ArrayState.UploadAll:
                    uploadArrayFilterSimpleIQViewModel.RadioButtonsState = ArrayCurrentState.UploadAllArrays;
                    uploadArrayFilterSimpleIQViewModel.UploadAllArraysCommand.Execute(this);
                    break;
                case ArrayState.UploadNone:
                    uploadArrayFilterSimpleIQViewModel.RadioButtonsState = ArrayCurrentState.IgnoreAllArrays;
                    uploadArrayFilterSimpleIQViewModel.IgnoreAllArraysCommand.Execute(this);
                    break;
                case ArrayState.CustomizedUpload:
                    uploadArrayFilterSimpleIQViewModel.RadioButtonsState = ArrayCurrentState.CustomeizedFilter;
                    // The custom command receives true, while the other two commands receive this
                    // panel as their parameter.
                    uploadArrayFilterSimpleIQViewModel.CustomFilterArraysCommand.Execute(true);
                    break;
            }

            ArrayState arrayStateGold = Model.ArrayStateGold;
            // Same restoration as for SimpleIQ, driven by ArrayStateGold.
            switch (arrayStateGold)
            {
                case ArrayState.UploadAll:
                    uploadArrayFilterGoldViewModel.RadioButtonsState = ArrayCurrentState.UploadAllArrays;
                    uploadArrayFilterGoldViewModel.UploadAllArraysCommand.Execute(this);
                    break;
                case ArrayState.UploadNone:
                    uploadArrayFilterGoldViewModel.RadioButtonsState = ArrayCurrentState.IgnoreAllArrays;
                    uploadArrayFilterGoldViewModel.IgnoreAllArraysCommand.Execute(this);
                    break;
                case ArrayState.CustomizedUpload:
                    uploadArrayFilterGoldViewModel.RadioButtonsState = ArrayCurrentState.CustomeizedFilter;
                    uploadArrayFilterGoldViewModel.CustomFilterArraysCommand.Execute(true);
                    break;
            }
        }

        /// <summary>
        /// Public, so it can be called again to refresh range ends after the children change. Each
        /// device kind uses its "Default" personality. When that personality is absent or is not a
        /// DrivePersonalityModel, that kind's ranges stay as they are.
        /// </summary>
        public void ValidateParametersRangeFromPersonality()
        {
            //get the arrays size from the personalities
            DrivePersonalityModel personalitySimpleIQ = PersonalitiesRepository.Instance.GetPersonality(DraleLix.Common.EASComponents.Personality.DeviceType.SimpleIQ, "Default") as DrivePersonalityModel;
            if (personalitySimpleIQ != null)
            {
                foreach (ArrayFilter filter in this.UploadArrayFilterSimpleIQViewModel.ArrayFilters)
                {
                    ParameterBase parameter;
                    // Arrays not found by name in the personality's ParametersDictionary keep
                    // their current RangeStop.
                    if (personalitySimpleIQ.ParametersDictionary.TryGetValue(filter.ArrayName, out parameter))
                    {
                        // Only RangeStop changes. RangeStart and the selected sub-range keep their
                        // loaded values.
                        filter.RangeStop = ((DriveParameterBase)parameter).ActualSize;
                    }
                }
            }

            // Gold pass, identical to the SimpleIQ pass but using the Gold default personality and
            // the Gold child's filters.
            DrivePersonalityModel personalityGold = PersonalitiesRepository.Instance.GetPersonality(DraleLix.Common.EASComponents.Personality.DeviceType.Gold, "Default") as DrivePersonalityModel;
            if (personalityGold != null)
            {
                foreach (ArrayFilter filter in this.UploadArrayFilterGoldViewModel.ArrayFilters)
                {
                    ParameterBase parameter;
                    if (personalityGold.ParametersDictionary.TryGetValue(filter.ArrayName, out parameter))
                    {
                        filter.RangeStop = ((DriveParameterBase)parameter).ActualSize;
                    }
                }
            }
        }
        #endregion
    }
}
