/*
 * Builds text-upload settings for one device type from an array-filter panel, and keeps the
 * panel's choices in the session settings model. The constructor creates the filter view model,
 * and LoadEASSettings then fills it from the stored filters for Gold or for any other type. It
 * seeds defaults when nothing is stored, caps each array's range from the default personality and
 * replays the stored radio choice by running its command. SaveSettingsObject turns each on-screen
 * filter into a pull-out or range filter on a new UploadTxtSettings, gives it to the model, and
 * writes the panel state back through SaveEASSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using SyreLio.Core.UI.WPF.UploadTxtParametersFilter;
using SyreLio.Core.Model;
using SyreLio.Target.Model;
using DraleLix.Drive.EASComponents.Personality;
using SyreLio.Settings.Model.ToolSettings;

using Common.Logging;

namespace SyreLio.UploadsAndDownloads.ViewModel
{
    /// <summary>
    /// Handle the setting to upload parameters to txt format
    /// </summary>
    public class SingleActionUploadParametersTxtViewModel : SingleActionUploadParametersViewModel
    {
        /// <summary>
        /// Panel state filled by LoadEASSettings and read back by SaveSettingsObject and
        /// SaveEASSettings.
        /// </summary>
        public UploadTxtParametersFilterViewModel filtersViewModel;

        private static readonly ILog log = LogManager.GetLogger(typeof(SingleActionUploadParametersTxtViewModel));

        public SingleActionUploadParametersTxtViewModel(DeviceType type)
            : base(type)
        {
            // Must exist before LoadEASSettings runs, because loading adds filters to it and
            // executes its commands.
            filtersViewModel = new UploadTxtParametersFilterViewModel
            {
                DynamicFiltersVisibility = true
            };
            
            LoadEASSettings();
            // Raised after loading, so anything observing ArrayFilters re-reads the filled list.
            NotifyPropertyChanged("ArrayFilters");
        }

        public override void SaveSettingsObject()
        {
            // StopOnError is always false here; the XML and RAM options come from the base view
            // model.
            UploadTxtSettings settings = new UploadTxtSettings()
            {
                CreateFoEXml = base.GenerateXML,
                LoadToRAM = LoadParameters,
                StopOnError = false
            };

            // add pullout filters
            foreach (var item in filtersViewModel.ArrayFilters)
            {
                // Each on-screen filter yields exactly one settings filter; unchecked arrays
                // become pull-outs, which carry no range.
                if (item.ToUpload == false)  // pull outs
                {
                    settings.Filters.Add(new ParametersFilter(item.ArrayName, ArrayFilterType.PullOut));
                }
                else
                {
                    // Checked arrays send only the selected sub-range, e.g. RangeStartSelected 2
                    // and RangeStopSelected 9 become this filter's start and stop.
                    settings.Filters.Add(new ParametersFilter(item.ArrayName, ArrayFilterType.Range, item.RangeStartSelected, item.RangeStopSelected));
                }
            }

            // A new settings object is assigned on every save; nothing from an earlier save is
            // reused.
            this.Model.SettingsObject = settings;

            // Runs after the model is updated, so the next LoadEASSettings in the session starts
            // from these choices.
            SaveEASSettings();  // save settings locally - user session
        }

        /// <summary>
        /// Order matters: filters are added first, then ranges are capped, then the radio command
        /// runs on the filled list.
        /// </summary>
        private void LoadEASSettings()
        {
            UploadArrayFilterToolSettingsModel settingsModel = EASApplicationContext.Instance.CurrentSettingsModel.UploadArrayFilterToolSettingsModel;

            List<ArrayFiltersWrapper> arrayFAtStartup;

            // Any device type other than Gold uses the SimpleIQ lists and state.
            if (DeviceType == DeviceType.Gold)
            {
                arrayFAtStartup = settingsModel.ArrayFiltersGold;
            }
            else
            {
                arrayFAtStartup = settingsModel.ArrayFiltersSimpleIQ;
            }

            // A null or empty list triggers OnFirstSetting, and the list is then read again
            // because the local reference still holds the old value.
            if (arrayFAtStartup == null || arrayFAtStartup.Count == 0)
            {
                settingsModel.OnFirstSetting();
                arrayFAtStartup = (DeviceType == DeviceType.Gold)
                    ? settingsModel.ArrayFiltersGold
                    : settingsModel.ArrayFiltersSimpleIQ;
            }

            foreach (ArrayFiltersWrapper filter in arrayFAtStartup)
            {
                // The last argument is true only for arrays stored as IgnoreAllArrays; stored
                // ranges and custom indices carry over as saved.
                filtersViewModel.AddArrayFilter(
                    new ArrayFilter(filter.ArrayFilter.ArrayName,
                                filter.MinIndex,
                                filter.CustomFirstIndex,
                                filter.MaxIndex,
                                filter.CustomLastIndex,
                               ( filter.ArrayState == ArrayState.IgnoreAllArrays)
                              )
                    );
            }

            // Runs after every filter is added, so each loaded array gets its personality bound
            // before the radio command acts.
            ValidateParametersRangeFromPersonality();

            ArrayState currentArrayState;
            if (DeviceType == DeviceType.Gold)
            {
                currentArrayState = settingsModel.ArrayStateGold;
            }
            else
            {
                currentArrayState = settingsModel.ArrayStateSimpleIQ;
            }

            // A stored state outside these three cases leaves the radio state unchanged and runs
            // no command.
            switch (currentArrayState)
            {
                case ArrayState.UploadAllArrays:
                    // reset the radio buttons state
                    filtersViewModel.RadioButtonsState = ArrayCurrentState.UploadAllArrays;

                    // Execute the relevent radio button command
                    filtersViewModel.UploadAllArraysCommand.Execute(this);
                    break;
                case ArrayState.IgnoreAllArrays:
                    // reset the radio buttons state
                    filtersViewModel.RadioButtonsState = ArrayCurrentState.IgnoreAllArrays;

                    // Execute the relevent radio button command
                    filtersViewModel.IgnoreAllArraysCommand.Execute(this);
                    break;
                // Unlike the other two commands, this one is executed with true rather than with
                // the view model.
                case ArrayState.CustomArrayFilter:
                    // reset the radio buttons state
                    filtersViewModel.RadioButtonsState = ArrayCurrentState.CustomArrays;

                    // Execute the relevent radio button command
                    filtersViewModel.CustomFilterArraysCommand.Execute(true);
                    break;
            }
        }

        private void ValidateParametersRangeFromPersonality()
        {
            // Only the personality named Default is consulted; one that is not a
            // DrivePersonalityModel fails the cast and is treated as missing.
            DrivePersonalityModel personality = PersonalitiesRepository.Instance.GetPersonality(this.DeviceType, "Default") as DrivePersonalityModel;
            if (personality == null)
            {
                log.Error(String.Format("cant find default Personality for device type = {0}", this.DeviceType));
                // Without a personality, every range stays as loaded from settings.
                return;
            }

            ParameterBase parameter;
            foreach (var item in filtersViewModel.ArrayFilters)
            {
                // Arrays not found in the dictionary keep their stored RangeStop; a found
                // parameter with ActualSize 16 sets RangeStop to 16.
                if (personality.ParametersDictionary.TryGetValue(item.ArrayName, out parameter))
                {
                    item.RangeStop = ((DriveParameterBase)parameter).ActualSize;
                }
            }
        }

        /// <summary>
        /// Only the custom mode copies per-array ranges back; the all and ignore modes record just
        /// the mode, and for Gold they also stamp each stored filter.
        /// </summary>
        private void SaveEASSettings()
        {
            UploadArrayFilterToolSettingsModel settingsModel = EASApplicationContext.Instance.CurrentSettingsModel.UploadArrayFilterToolSettingsModel;

            if (DeviceType == DeviceType.Gold)
            {
                if (filtersViewModel.RadioButtonsState == ArrayCurrentState.UploadAllArrays)
                {
                    settingsModel.ArrayStateGold = ArrayState.UploadAllArrays;

                    foreach (var arrayFilter in settingsModel.ArrayFiltersGold)
                    {
                        arrayFilter.ArrayState = ArrayState.UploadAllArrays;
                    }
                }
                else if (filtersViewModel.RadioButtonsState == ArrayCurrentState.IgnoreAllArrays)
                {
                    settingsModel.ArrayStateGold = ArrayState.IgnoreAllArrays;

                    foreach (var arrayFilter in settingsModel.ArrayFiltersGold)
                    {
                        arrayFilter.ArrayState = ArrayState.IgnoreAllArrays;
                    }

                }
                else if (filtersViewModel.RadioButtonsState == ArrayCurrentState.CustomArrays)
                {
                    settingsModel.ArrayStateGold = ArrayState.CustomArrayFilter;

                    foreach (var settingsFilter in settingsModel.ArrayFiltersGold)
                    {
                        // Matched by array name; stored arrays with no on-screen filter keep their
                        // previous values.
                        var screenFilter = filtersViewModel.ArrayFilters.Where(x => x.ArrayName == settingsFilter.ArrayFilter.ArrayName).FirstOrDefault();

                        if (screenFilter != null)
                        {
                            settingsFilter.MinIndex = screenFilter.RangeStart;
                            settingsFilter.MaxIndex = screenFilter.RangeStop;
                            settingsFilter.CustomFirstIndex = screenFilter.RangeStartSelected;
                            settingsFilter.CustomLastIndex = screenFilter.RangeStopSelected;
                            // Unchecked arrays are stored as IgnoreAllArrays, which
                            // LoadEASSettings later reads back as the per-array flag.
                            settingsFilter.ArrayState = screenFilter.ToUpload ? ArrayState.CustomArrayFilter : ArrayState.IgnoreAllArrays;
                        }
                    }
                }
            }
            else
            {
                if (filtersViewModel.RadioButtonsState == ArrayCurrentState.UploadAllArrays)
                {
                    settingsModel.ArrayStateSimpleIQ = ArrayState.UploadAllArrays;
                }
                else if (filtersViewModel.RadioButtonsState == ArrayCurrentState.IgnoreAllArrays)
                {
                    settingsModel.ArrayStateSimpleIQ = ArrayState.IgnoreAllArrays;
                }
                else if (filtersViewModel.RadioButtonsState == ArrayCurrentState.CustomArrays)
                {
                    settingsModel.ArrayStateSimpleIQ = ArrayState.CustomArrayFilter;

                    // Copies the same ranges as the Gold branch, but leaves each filter's
                    // ArrayState as it was.
                    foreach (var settingsFilter in settingsModel.ArrayFiltersSimpleIQ)
                    {
                        var screenFilter = filtersViewModel.ArrayFilters.Where(x => x.ArrayName == settingsFilter.ArrayFilter.ArrayName).FirstOrDefault();

                        if (screenFilter != null)
                        {
                            settingsFilter.MinIndex = screenFilter.RangeStart;
                            settingsFilter.MaxIndex = screenFilter.RangeStop;
                            settingsFilter.CustomFirstIndex = screenFilter.RangeStartSelected;
                            settingsFilter.CustomLastIndex = screenFilter.RangeStopSelected;
                        }
                    }
                }
            }

            // Stored for every device type and radio choice, after the mode-specific updates.
            settingsModel.UploadXmlFoeFile = base.GenerateXML;
        }
    }
}
