/*
 * Holds the Maestro event logger settings: a clamped event table size, a list of event filters, a
 * tracing switch, a trace file path and a settings folder. The constructor sets the default table
 * size and a default trace path under the user's Personal folder. Setting TraceFilePath touches
 * the disk: it creates the file when its directory exists, and falls back to the default path when
 * the file still does not exist. CreateEventFilters replaces the filter list with a fixed default
 * set. OnSettingsSaved raises SettingsSavedEvent for listeners.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using SyreLio.Settings.Model.Properties;

namespace SyreLio.Settings.Model.ToolSettings
{
    [Serializable]
    public class MaestroEventLoggerToolSettingsModel : ToolSettingsModel, ICloneable,INotifyPropertyChanged
    {
        #region Constructors & Destructors
        public MaestroEventLoggerToolSettingsModel()
        {
            // The field is set directly, which skips the clamp and the notification. 50000 is
            // already below the 100000 limit.
            _eventTableSize = 50000;
            // This only computes the path. No file is created and no notification is raised.
            CreateTraceFilePath();
        }

        private void CreateTraceFilePath()
        {
            // The Personal folder and the utility's subfolder are joined with a literal backslash.
            // Path.Combine then appends the log folder and the file name.
            var path = string.Format("{0}\\{1}",
                Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                FileSystemUtility.Instance.FilePathInMyDocumentsFolder);

            path = Path.Combine(path, "Maestro Event Log");
            _traceFilePath = Path.Combine(path, "Maestro Events.mev");
        }

        #endregion

        #region PROPERTY

        [XmlAttribute]
        public UInt32 EventTableSize
        {
            get { return _eventTableSize; }
            set
            {
                // Example: assigning 150000 stores 100000, while assigning 30000 stores 30000. The
                // notification fires in both cases.
                _eventTableSize = value;

                // Make sure that the value does not exceed the limit of 100,000
                if (_eventTableSize > 100000)
                {
                    _eventTableSize = 100000;
                }

                OnPropertyChanged("EventTableSize");
            }
        }

        [XmlElement]
        public List<EventFiltersData> EventFiltersLineList
        {
            get { return _eventFiltersLineList; }
            set
            {
                // The list reference is replaced as a whole. Changes made inside the list raise no
                // notification.
                _eventFiltersLineList = value;
                OnPropertyChanged("EventFiltersLineList");
            }
        }

        [XmlAttribute]
        public bool IsTraceMaestroEvents
        {
            get { return _isTraceMaestroEvents; }
            set
            {
                _isTraceMaestroEvents = value;
                OnPropertyChanged("IsTraceMaestroEvents");
            }
        }

        [XmlAttribute]
        public string TraceFilePath
        {
            get { return _traceFilePath; }
            set
            {
                // Creates an empty file and closes its handle right away, but only when the parent
                // directory exists. A null value fails both checks.
                if (Directory.Exists(Path.GetDirectoryName(value)) && (!File.Exists(value)))
                {
                    File.Create(value).Dispose();
                }

                // After the optional create, a path whose file still does not exist is rejected in
                // favour of the default path. This also happens while XML is being deserialized.
                if (File.Exists(value))
                {
                    _traceFilePath = value;
                }
                else
                {
                    CreateTraceFilePath();
                }

                // Raised even when the value was replaced by the default path.
                OnPropertyChanged("TraceFilePath");
            }
        }

        [XmlElement]
        public string MaestroEventLoggerSettingsFolder
        {
            get { return _maestroEventLoggerSettingsFolder; }
            // No notification is raised. ResetFolders assigns this from the user files model.
            set { _maestroEventLoggerSettingsFolder = value; }
        }

        #endregion

        #region PUBLIC EVENT HANDLERS
        /// <summary>
        /// Raised only through OnSettingsSaved.
        /// </summary>
        public event EventHandler SettingsSavedEvent;
        #endregion

        #region Private Fields
        private UInt32 _eventTableSize;
        private string _traceFilePath;
        private string _maestroEventLoggerSettingsFolder;
        /// <summary>
        /// Starts empty, so no filters exist until XML supplies them or CreateEventFilters runs.
        /// </summary>
        private List<EventFiltersData> _eventFiltersLineList = new List<EventFiltersData>();
        private bool _isTraceMaestroEvents = true;
        #endregion

        #region PUBLIC METHODS

        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            MaestroEventLoggerSettingsFolder = userFilesModel.MaestroEventLoggerSettingsFolder;
        }

        public object Clone()
        {
            // The copy is shallow. The clone shares the same filter list, its entries, and the
            // event subscribers with the original.
            return MemberwiseClone();
        }
        #endregion

        public void CreateEventFilters()
        {
            // Nineteen default entries are created. The entries with codes 6 and 11 pass false as
            // the third argument; all the others pass true.
            EventFiltersLineList = new List<EventFiltersData>
            {
                new EventFiltersData(0, SettingsModelResources.Async__Event , true),
                new EventFiltersData(5, SettingsModelResources.Emergency_Event, true),
                new EventFiltersData(6, SettingsModelResources.Motion_Ended, false),
                new EventFiltersData(7, SettingsModelResources.Heartbeat_Event, true),
                new EventFiltersData(8, SettingsModelResources.PDO_Received, true),
                new EventFiltersData(11, SettingsModelResources.Home_Ended, false),
                new EventFiltersData(14, SettingsModelResources.Touch_Probe_Ended, true),
                new EventFiltersData(15, SettingsModelResources.Node_Error, true),
                new EventFiltersData(16, SettingsModelResources.Stop_on_Limit, true),
                new EventFiltersData(17, SettingsModelResources.Table_Underflow, true),
                new EventFiltersData(18, SettingsModelResources.Node_Connected, true),
                new EventFiltersData(19, SettingsModelResources.Global_Async__Reply, true),
                new EventFiltersData(20, SettingsModelResources.Node_Init_Finished, true),
                new EventFiltersData(21, SettingsModelResources.Notification_Event, true),
                new EventFiltersData(22, SettingsModelResources.Error_Policy_Event, true),
                new EventFiltersData(51, SettingsModelResources.Maestro_Connected, true),
                new EventFiltersData(52, SettingsModelResources.Maestro_Disconnected, true),
                new EventFiltersData(53, SettingsModelResources.Maestro_Moved_to_OP, true),
                new EventFiltersData(54, SettingsModelResources.Maestro_Moved_to_Pre_OP, true)
            };
        }

        public void OnSettingsSaved()
        {
            // Listeners are notified only when a caller invokes this method; nothing in these
            // settings calls it.
            if (SettingsSavedEvent != null)
                SettingsSavedEvent(this, EventArgs.Empty);
        }

        #region PUBLIC EVENT HANDLERS
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Shared by every notifying setter above.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion
   }
}
