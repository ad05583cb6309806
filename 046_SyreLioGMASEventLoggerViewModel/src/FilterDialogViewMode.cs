/*
 * Lets a dialog edit a private copy of the receiver's event filter settings. The constructor
 * clones EventFiltersModel and exposes its category and event filter values as two collections. It
 * also installs a filter on the default view of the event collection, so bound views show only
 * events enabled in the current tool settings. SaveCommand hands the copy back to the receiver and
 * saves it; unlike the color dialog, it raises no update event.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Common.Logging;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Model;
using SyreLio.GMASEventLogger.Model;
using SyreLio.Settings.Model.ToolSettings;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.GMASEventLogger.ViewModel
{


    public class FilterDialogViewMode:INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(FilterDialogViewMode));

        #region Parameters

        private EventFiltersModel _model;
        /// <summary>
        /// These starting collections are replaced in the constructor with plain
        /// ObservableCollection instances built from the model.
        /// </summary>
        private ObservableCollection<CategoryFiltersData> _categoryEventFiltersParams = new AsyncObservableCollection<CategoryFiltersData>();
        private ObservableCollection<EventFiltersData> _eventFiltersParams = new AsyncObservableCollection<EventFiltersData>();

        public EventFiltersModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
                OnPropertyChanged("Model");
            }
        }

        public ObservableCollection<CategoryFiltersData> CategoryEventFiltersParams
        {
            get { return _categoryEventFiltersParams; }
            set
            {
                _categoryEventFiltersParams = value;
                OnPropertyChanged("CategoryEventFiltersParams");
            }
        }

        public ObservableCollection<EventFiltersData> EventFiltersParams
        {
            get { return _eventFiltersParams; }
            set
            {
                _eventFiltersParams = value;
                OnPropertyChanged("EventFiltersParams");
            }
        }

        public RelayCommand SaveCommand { get; set; }

        #endregion

        public FilterDialogViewMode()
        {
            Model = MaestroEventLoggerToolModel.EventReceiver.EventFiltersModel.Clone() as EventFiltersModel;
            CategoryEventFiltersParams = new ObservableCollection<CategoryFiltersData>(Model.CategoryFilters.Values);
            EventFiltersParams = new ObservableCollection<EventFiltersData>(Model.EventFilters.Values);
            // The filter is set on the shared default view of this particular collection, so
            // assigning a new collection to EventFiltersParams later leaves the new one
            // unfiltered; CategoryEventFiltersParams gets no filter.
            var cvUsers = CollectionViewSource.GetDefaultView(EventFiltersParams);
            cvUsers.Filter = GetEventState;

            SaveCommand = new RelayCommand(UpdateParametersInModel);
        }

        /// <summary>
        /// Any item that isn't EventFiltersData is hidden. Settings are read again on every
        /// evaluation, so refreshing the view picks up changed settings.
        /// </summary>
        private bool GetEventState(object obj)
        {
            var filter = obj as EventFiltersData;
            if (filter == null)
            {
                return false;
            }
            var toolSetting = EASApplicationContext.Instance.CurrentSettingsModel.MaestroEventLoggerToolSettings;
            // Matched by NumberEvent; when several lines share a number, the first one decides.
            var useFilter =
                toolSetting.EventFiltersLineList.FirstOrDefault(data => data.NumberEvent == filter.NumberEvent);
            
            // Event 12 is shown only if a settings line with NumberEvent 12 exists and has both
            // SelectEvent and EnabledChecked true; a missing line hides it.
            return useFilter!=null && useFilter.SelectEvent && useFilter.EnabledChecked; 
        }

        /// <summary>
        /// After this the receiver and the dialog share the same model object.
        /// </summary>
        private void UpdateParametersInModel()
        {
            MaestroEventLoggerToolModel.EventReceiver.EventFiltersModel = Model;
            MaestroEventLoggerToolModel.EventReceiver.SaveEventLoggerList();
        }
        #region INotify implement

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception exception)
            {
                Log.Error($"Exception in OnPropertyChanged({name})", exception);
            }
        }

        #endregion

    }
}
