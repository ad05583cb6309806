namespace SyreLio.Core.UI.WPF.UploadTxtParametersFilter
{
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using GalaSoft.MvvmLight.Command;
    using SyreLio.Core.Base;

    /// <summary>
    /// The array filters of a parameters upload and the three choices over them: upload every
    /// array whole, ignore every array, or a custom choice per array.
    /// </summary>
    public class UploadTxtParametersFilterViewModel : ObservableObject
    {
        private ArrayCurrentState _radioButtonsState = ArrayCurrentState.UploadAll;
        private bool _dynamicFiltersVisibility;

        public UploadTxtParametersFilterViewModel()
        {
            ArrayFilters = new ObservableCollection<ArrayFilter>();
            UploadAllArraysCommand = new RelayCommand<object>(p => SetState(ArrayCurrentState.UploadAll));
            IgnoreAllArraysCommand = new RelayCommand<object>(p => SetState(ArrayCurrentState.IgnoreAll));
            CustomFilterArraysCommand = new RelayCommand<object>(p => SetState(ArrayCurrentState.Custom));
        }

        public ObservableCollection<ArrayFilter> ArrayFilters { get; private set; }

        /// <summary>
        /// Which of the three choices is selected.
        /// </summary>
        public ArrayCurrentState RadioButtonsState
        {
            get { return _radioButtonsState; }
            set
            {
                _radioButtonsState = value;
                RaisePropertyChanged("RadioButtonsState");
                RaisePropertyChanged("IsCustom");
            }
        }

        /// <summary>
        /// True while the per-array choice is selected.
        /// </summary>
        public bool IsCustom
        {
            get { return _radioButtonsState == ArrayCurrentState.Custom; }
        }

        /// <summary>
        /// Whether the per-array filters are shown at all.
        /// </summary>
        public bool DynamicFiltersVisibility
        {
            get { return _dynamicFiltersVisibility; }
            set
            {
                _dynamicFiltersVisibility = value;
                RaisePropertyChanged("DynamicFiltersVisibility");
            }
        }

        public ICommand UploadAllArraysCommand { get; private set; }

        public ICommand IgnoreAllArraysCommand { get; private set; }

        public ICommand CustomFilterArraysCommand { get; private set; }

        /// <summary>
        /// Adds a filter, in the state the filters are in now.
        /// </summary>
        public void AddArrayFilter(ArrayFilter filter)
        {
            filter.SetArrayState(_radioButtonsState);
            ArrayFilters.Add(filter);
        }

        private void SetState(ArrayCurrentState state)
        {
            RadioButtonsState = state;
            foreach (var filter in ArrayFilters)
            {
                filter.SetArrayState(state);
            }
        }
    }
}
