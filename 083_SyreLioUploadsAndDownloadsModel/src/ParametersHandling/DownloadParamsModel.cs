/*
 * Holds the parameters of one download: the chosen source, a list of candidate sources, and the
 * target with its ID and device version. Setting Source raises PropertyChanged and then
 * DirtyChanged, but only when a different instance is assigned. The Target, TargetID and
 * DeviceVersion setters raise only PropertyChanged, and they do so on every assignment. Sources
 * and every member of SourceDownloadParamsModel are plain storage that raise no events.
 */
using System.Collections.Generic;
using System.ComponentModel;
using SyreLio.Core.UI.NotifyDirty;
using SyreLio.Target.Model;
using DraleLix.Common.EASComponents.Personality;

namespace SyreLio.UploadsAndDownloads.Model.ParametersHandling
{
    public class DownloadParamsModel : INotifyPropertyChanged, INotifyDirtyChanged
    {
        private SourceDownloadParamsModel _source;
        private List<SourceDownloadParamsModel> _sources;
        private TargetModel _target;
        private string _targetID;
        private string _deviceVersion;

        public SourceDownloadParamsModel Source
        {
            get
            {
                return _source;
            }
            set
            {
                // SourceDownloadParamsModel defines no equality operator, so this compares
                // references: assigning the same instance again raises nothing, while an
                // equal-looking copy counts as a change.
                if (_source != value)
                {
                    _source = value;
                    OnPropertyChanged("Source");
                    // Source is the only property here that reports dirtiness, so changes to the
                    // target fields or the list do not mark the parameters as modified.
                    OnDirtyChanged();
                }
            }
        }

        public List<SourceDownloadParamsModel> Sources
        {
            get
            {
                return _sources;
            }
            set
            {
                // Replacing the list raises neither event, so a listener must re-read Sources
                // itself after it is swapped.
                _sources = value;
            }
        }

        public TargetModel Target
        {
            get
            {
                return _target;
            }
            set
            {
                _target = value;
                OnPropertyChanged("Target");
            }
        }

        public string TargetID
        {
            get
            {
                return _targetID;
            }
            set
            {
                _targetID = value;
                OnPropertyChanged("TargetID");
            }
        }

        public string DeviceVersion
        {
            get
            {
                return _deviceVersion;
            }
            set
            {
                _deviceVersion = value;
                // The change is announced under the name DeviceNameAndVersion, so a listener
                // watching for DeviceVersion by name gets no notice of it.
                OnPropertyChanged("DeviceNameAndVersion");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            // With no subscribers the event is null and the call does nothing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// A parameterless Action that carries no sender or property name; subscribers learn only
        /// that something dirty-worthy changed.
        /// </summary>
        public event System.Action DirtyChanged;
        private void OnDirtyChanged()
        {
            if (DirtyChanged != null)
                DirtyChanged();
        }
    }

    /// <summary>
    /// Describes one download source by name, version, parent name, ID, device type and path; its
    /// properties are plain storage and raise no change events.
    /// </summary>
    public class SourceDownloadParamsModel : INotifyPropertyChanged
    {
        private string parentName;

        public string Name { get; set; }
        public string Version { get; set; }
        public string ParentName { get { return parentName; } set { parentName = value; } }
        public string ID { get; set; }
        public DeviceType Type { get; set; }
        public string Path { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
