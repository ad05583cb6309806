namespace SyreLio.Controls.ViewModel
{
    using GalaSoft.MvvmLight.Command;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using SyreLio.Settings.Model.ToolSettings;
    using SyreLio.Core.Model;
    using System.Xml.Serialization;
    using DraleLix.Common.EASComponents.Personality;
    using SyreLio.Target.Model;
    using DraleLix.Drive.EASComponents.Personality;
    using DraleLix.Drive.EASComponents;
    using SyreLio.Controller.Action;

    /// <summary>
    /// Represents UploadArrayFilterViewModel
    /// </summary>
    [Serializable]
    public class UploadArrayFilterViewModel : INotifyPropertyChanged
    {
        private ArrayState _arrayState = ArrayState.All;
        private List<ArrayFiltersWrapper> _arrayFilters;
        public bool IsManuallyUpdate = false;

        /// <summary>
        /// UploadArrayFilterViewModel Ctor
        /// </summary>
        public UploadArrayFilterViewModel()
        {
            RadioButtonClickCommand = new RelayCommand<ArrayState>(RadioButtonClickCommandExecute);
            SubRangeCommandLeft = new RelayCommand<ArrayFiltersWrapper>(SubRangeCommandLeftExecute);
            AddRangeCommandLeft = new RelayCommand<ArrayFiltersWrapper>(AddRangeCommandLeftExecute);
            SubRangeCommandRight = new RelayCommand<ArrayFiltersWrapper>(SubRangeCommandRightExecute);
            AddRangeCommandRight = new RelayCommand<ArrayFiltersWrapper>(AddRangeCommandRightExecute);
        }

        /// <summary>
        /// Gets or sets the state of the array.
        /// </summary>
        /// <value>
        /// The state of the array.
        /// </value>
        [XmlIgnore]
        public ArrayState ArrayState
        {
            get
            {
                return _arrayState;
            }
            set
            {
                // Assign the field first, because SetArrayFilters reads _arrayState. Observers are
                // notified only after every wrapper holds the new state. ArrayFilters must not be
                // null here, or the foreach throws.
                _arrayState = value;
                SetArrayFilters();
                OnPropertyChanged("ArrayState");
            }
        }

        /// <summary>
        /// Gets or sets the array filters for upload.
        /// </summary>
        /// <value>
        /// The array filters.
        /// </value>
        [XmlElement]
        public List<ArrayFiltersWrapper> ArrayFilters
        {
            get
            {
                return _arrayFilters;
            }
            set
            {
                _arrayFilters = value;
                // Each assignment subscribes the handler on every wrapper in the list. Assigning
                // wrappers that are already subscribed makes the handler run once per
                // subscription.
                AddCustomIndexEvent();
            }
        }        

        /// <summary>
        /// Gets or sets the type of the device.
        /// </summary>
        /// <value>
        /// The type of the device.
        /// </value>
        public DeviceType DeviceType { get; set; }

        /// <summary>
        /// Gets or sets the array state setting.
        /// </summary>
        /// <value>
        /// The array state setting.
        /// </value>
        public ArrayState ArrayStateSetting
        {
            get
            {
                return _arrayState;
            }
            set
            {
                // Shares _arrayState with ArrayState but neither updates the wrappers nor raises
                // "ArrayState". This is the serialized copy of the state, since ArrayState is
                // XmlIgnore.
                _arrayState = value;
                OnPropertyChanged("ArrayStateSetting");
            }
        }

        /// <summary>
        /// Sets the array filters.
        /// </summary>
        private void SetArrayFilters()
        {
            foreach (ArrayFiltersWrapper arrayFilter in ArrayFilters)
            {
                arrayFilter.SetState(_arrayState);
            }
        }

        /// <summary>
        /// Manually update first array index
        /// </summary>
        public void ManuallyUpdateRangeStart(ArrayFiltersWrapper filter, int value)
        {
            // While the flag is true, arrayFilter_CustomIndexChangedEvent returns early.
            // Radio-driven resets therefore do not flip the state to Custom.
            IsManuallyUpdate = true;
            filter.CustomFirstIndex = value;
            IsManuallyUpdate = false;
        }

        /// <summary>
        /// Manualy updates last array index
        /// </summary>
        public void ManuallyUpdateRangeStop(ArrayFiltersWrapper filter, int value)
        {
            IsManuallyUpdate = true;
            filter.CustomLastIndex = value;
            IsManuallyUpdate = false;
        }

        /// <summary>
        /// Executes the ignore all arrays command.
        /// </summary>
        private void IgnoreAllArraysCommandExecute()
        {
            foreach (ArrayFiltersWrapper filter in ArrayFilters)
            {                
                ManuallyUpdateRangeStart(filter, filter.MinIndex);
                // Both bounds go to MinIndex, so each range collapses to the single index
                // MinIndex.
                ManuallyUpdateRangeStop(filter, filter.MinIndex);
            }
        } 

        /// <summary>
        /// Executes the upload all arrays command.
        /// </summary>
        private void UploadAllArraysCommandExecute()
        {
            foreach (ArrayFiltersWrapper filter in ArrayFilters)
            {
                ManuallyUpdateRangeStart(filter, filter.MinIndex);
                ManuallyUpdateRangeStop(filter, filter.MaxIndex);
            }
        } 
    
        /// <summary>
        /// Executes the custom filter arrays command.
        /// </summary>
        private void CustomFilterArraysCommandExecute()
        {
            SyreLio.Settings.Model.ToolSettings.UploadArrayFilterToolSettingsModel uploadArrayFilterToolSettings = EASApplicationContext.Instance.CurrentSettingsModel.UploadArrayFilterToolSettingsModel;            

            List<ArrayFiltersWrapper> arrayFiltersFromSettings;
            // Only GOLD and SimpleIQ have saved filters. Any other device type leaves the current
            // ranges untouched.
            if(DeviceType == DeviceType.GOLD)
            {
                arrayFiltersFromSettings = uploadArrayFilterToolSettings.ArrayFiltersGold;                                
            }
            else if(DeviceType == DeviceType.SimpleIQ)
            {
                arrayFiltersFromSettings = uploadArrayFilterToolSettings.ArrayFiltersSimpleIQ;                
            }
            else
            {
                return;
            }


            foreach (ArrayFiltersWrapper filterFromSettings in arrayFiltersFromSettings)
            {
                // Saved entries are matched by array name, and the first match wins. Saved entries
                // with no matching filter are skipped.
                ArrayFiltersWrapper matchingFilter = ArrayFilters.Where(x => x.ArrayFilter.ArrayName == filterFromSettings.ArrayFilter.ArrayName).FirstOrDefault();

                if (matchingFilter != null)
                {
                    switch (filterFromSettings.ArrayState)
                    {
                        // The bounds come from the saved entry's MinIndex and MaxIndex. These can
                        // differ from the MaxIndex that InitArraySize set on the current filter.
                        case ArrayState.All:
                            matchingFilter.CustomFirstIndex = filterFromSettings.MinIndex;
                            matchingFilter.CustomLastIndex = filterFromSettings.MaxIndex;
                            break;
                        case ArrayState.Ignore:
                            matchingFilter.CustomFirstIndex = filterFromSettings.MinIndex;
                            matchingFilter.CustomLastIndex = filterFromSettings.MinIndex;
                            break;
                        case ArrayState.Custom:
                            matchingFilter.CustomFirstIndex = filterFromSettings.CustomFirstIndex;
                            matchingFilter.CustomLastIndex = filterFromSettings.CustomLastIndex;
                            break;
                    }

                }
            }
        } 
    
        /// <summary>
        /// Adds the arrayFilter custom index event.
        /// </summary>
        public void AddCustomIndexEvent()
        {
            if(ArrayFilters == null)
            {
                return;
            }
            foreach (ArrayFiltersWrapper arrayFilter in ArrayFilters)
            {
                arrayFilter.CustomIndexChangedEvent += arrayFilter_CustomIndexChangedEvent;
            }
        }

        /// <summary>
        /// Arrays filter custom index changed event.
        /// </summary>
        private void arrayFilter_CustomIndexChangedEvent()
        {
            // Edits made in Custom, or made through the ManuallyUpdate methods, never change the
            // state.
            if (ArrayState == ArrayState.Custom || IsManuallyUpdate)
            {
                return;
            }

            bool isChanged = true;

            // With All selected, stepping a last index below MaxIndex (10 to 9, say) or a first
            // index above MinIndex switches the state to Custom. With Ignore, only CustomLastIndex
            // is compared.
            foreach (ArrayFiltersWrapper arrayFilter in ArrayFilters)
            {
                if(ArrayState == ArrayState.All && (arrayFilter.MaxIndex != arrayFilter.CustomLastIndex || arrayFilter.MinIndex != arrayFilter.CustomFirstIndex))
                {
                    isChanged = false;
                }

                if (ArrayState == ArrayState.Ignore && arrayFilter.MinIndex != arrayFilter.CustomLastIndex)
                {
                    isChanged = false;
                }
            }

            if(!isChanged)
            {
                // Setting ArrayState also pushes Custom into every wrapper through
                // SetArrayFilters.
                ArrayState = ArrayState.Custom;
            }
        }

        /// <summary>
        /// Inits Array Sizes. (For correct RadioButtons initialization)
        /// </summary>        
        public void InitArraySize(DeviceType deviceType, bool isValuesLoadFromFile)
        {
            var defaultPersonality = PersonalitiesRepository.Instance.GetPersonality(deviceType, "Default");

            var model = PersonalitiesRepository.Instance.GetPersonality(deviceType, "Default") as DrivePersonalityModel;
            
            // A personality that is not a DrivePersonalityModel leaves every filter unchanged.
            // ArrayFilters must be non-null.
            if (model != null)
            {
                for (int i = 0; i < ArrayFilters.Count; i++)
                {
                    ParameterBase parameter;

                    // Filters whose array is absent from the personality keep their previous
                    // MaxIndex.
                    if (model.ParametersDictionary.TryGetValue(ArrayFilters[i].ArrayFilter.ArrayName, out parameter))
                    {
                        // Throws InvalidCastException if the parameter is not a
                        // DriveParameterBase.
                        DriveParameterBase driveParameter = (DriveParameterBase)parameter;

                        ArrayFilters[i].MaxIndex = driveParameter.ActualSize;

                        // Values loaded from a file keep their saved last indices. Otherwise the
                        // range is widened to the whole array.
                        if (!isValuesLoadFromFile)
                        {
                            ArrayFilters[i].CustomLastIndex = driveParameter.ActualSize; //for proper uploading from Gold or SimpleIq after mode switching
                            ArrayFilters[i].ArrayFilter.LastIndex = driveParameter.ActualSize;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the radio button click command.
        /// </summary>
        /// <value>
        /// The radio button click command.
        /// </value>
        public RelayCommand<ArrayState> RadioButtonClickCommand { get; set; }

        /// <summary>
        /// Executes the radio button click command.
        /// </summary>
        /// <param name="arrayState">State of the array.</param>
        private void RadioButtonClickCommandExecute(ArrayState arrayState)
        {
            // This only sets the indices. Any other state value does nothing.
            switch (arrayState)
            {
                case ArrayState.All:
                    UploadAllArraysCommandExecute();
                    break;
                case ArrayState.Ignore:
                    IgnoreAllArraysCommandExecute();
                    break;
                case ArrayState.Custom:       
                    CustomFilterArraysCommandExecute();                    
                    break;
            }
        }

        /// <summary>
        /// Gets the sub range command left.
        /// </summary>
        /// <value>
        /// The sub range command left.
        /// </value>
        public RelayCommand<ArrayFiltersWrapper> SubRangeCommandLeft { get; set; }

        /// <summary>
        /// Executes the sub range command left.
        /// </summary>
        /// <param name="arrayFilter">The array filter.</param>
        private void SubRangeCommandLeftExecute(ArrayFiltersWrapper arrayFilter)
        {
            // The command parameter can be null, for example before the binding resolves.
            if (arrayFilter == null)
            {
                return;
            }

            // Lowers the first index, stopping at MinIndex.
            if (arrayFilter.CustomFirstIndex > arrayFilter.MinIndex)
            {
                arrayFilter.CustomFirstIndex--;
            }
        }

        /// <summary>
        /// Gets the add range command left.
        /// </summary>
        /// <value>
        /// The add range command left.
        /// </value>
        public RelayCommand<ArrayFiltersWrapper> AddRangeCommandLeft { get; set; }

        /// <summary>
        /// Executes the add range command left.
        /// </summary>
        /// <param name="arrayFilter">The array filter.</param>
        private void AddRangeCommandLeftExecute(ArrayFiltersWrapper arrayFilter)
        {
            if (arrayFilter == null)
            {
                return;
            }

            // The first index stops at both MaxIndex and CustomLastIndex, so First <= Last holds.
            // With First 3 and Last 3, this does nothing.
            if (arrayFilter.CustomFirstIndex < arrayFilter.MaxIndex && arrayFilter.CustomFirstIndex < arrayFilter.CustomLastIndex)
            {
                arrayFilter.CustomFirstIndex++;
            }
        }

        /// <summary>
        /// Gets the sub range command right.
        /// </summary>
        /// <value>
        /// The sub range command right.
        /// </value>
        public RelayCommand<ArrayFiltersWrapper> SubRangeCommandRight { get; set; }

        /// <summary>
        /// Executes the sub range command right.
        /// </summary>
        /// <param name="arrayFilter">The array filter.</param>
        private void SubRangeCommandRightExecute(ArrayFiltersWrapper arrayFilter)
        {
            if (arrayFilter == null)
            {
                return;
            }

            // The last index stops at both MinIndex and CustomFirstIndex. With First 3 and Last 3,
            // this does nothing.
            if (arrayFilter.CustomLastIndex > arrayFilter.MinIndex && arrayFilter.CustomLastIndex > arrayFilter.CustomFirstIndex)
            {
                arrayFilter.CustomLastIndex--;
            }
        }

        /// <summary>
        /// Gets the add range command right.
        /// </summary>
        /// <value>
        /// The add range command right.
        /// </value>
        public RelayCommand<ArrayFiltersWrapper> AddRangeCommandRight { get; set; }

        /// <summary>
        /// Executes the add range command right.
        /// </summary>
        /// <param name="arrayFilter">The array filter.</param>
        private void AddRangeCommandRightExecute(ArrayFiltersWrapper arrayFilter)
        {
            if (arrayFilter == null)
            {
                return;
            }

            // Raising the last index cannot cross the first index, so only MaxIndex bounds it.
            if (arrayFilter.CustomLastIndex < arrayFilter.MaxIndex)
            {
                arrayFilter.CustomLastIndex++;
            }
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="name">The name.</param>
        private void OnPropertyChanged(string name)
        {
            // With no subscribers, nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
