/*
 * Holds the inputs for loading parameters: a device type plus personality and parameters file
 * paths, each of which raises PropertyChanged after being set so bound views can follow. The three
 * default path properties are plain auto-properties that notify no one.
 */
using System.ComponentModel;
using DraleLix.Common.EASComponents;
using DraleLix.Common.EASComponents.Personality;

namespace SyreLio.Tools.Model.ParameterExplorer
{
    public class LoadParametersModel : INotifyPropertyChanged
    {
        private DeviceType _deviceType;
        private string _personalityPath;
        private string _parametersPath;

        public DeviceType DeviceType
        {
            get { return _deviceType; }
            set
            {
                // The field is stored before notifying, so handlers that read DeviceType see the
                // new value.
                _deviceType = value;
                OnPropertyChanged("DeviceType");
            }
        }

        public string PersonalityPath
        {
            get { return _personalityPath; }
            set
            {
                _personalityPath = value;
                OnPropertyChanged("PersonalityPath");
            }
        }

        public string ParametersPath
        {
            get { return _parametersPath; }
            set
            {
                _parametersPath = value;
                OnPropertyChanged("ParametersPath");
            }
        }

        public string DefaultDriveParametersPath { get; set; }
        public string DefaultDriveSimpliqParametersPath { get; set; }
        public string DefaultGmasParametersPath { get; set; }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Does nothing when no handler is attached; setters pass their own property name, which
        /// must match it for bindings to update.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
