using System.Collections.Generic;
using System.ComponentModel;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;

namespace SyreLio.Recorder.Model
{
    /// <summary>
    /// Model to bind the SignalSetup user control
    /// </summary>
    public class SignalsSetupEditorBaseModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Each dictionary stays null until it is assigned; nothing in this class creates them.
        /// </summary>
        private Dictionary<SignalKey, SignalSetup> _signalMetaDataList;
        private Dictionary<Target.Model.TargetModel, GmasNodeDescription> _gmasAxes;
        private Dictionary<string, int> _gmasCategoriesList;
        private Dictionary<int, string> _gmasRecOrderList;

        public SignalsSetupEditorBaseModel(RecorderToolModel toolModel)
        {
            this.ToolModel = toolModel;
        }

        /// <summary>
        /// Gets the main tool model
        /// </summary>
        public RecorderToolModel ToolModel { get; private set; }

        /// <summary>
        /// Gets or sets the signal meta data list. holds all known signal meta data.
        /// </summary>
        public Dictionary<SignalKey, SignalSetup> SignalMetaDataList
        {
            get { return _signalMetaDataList; }
            set
            {
                // Dictionary has no value equality, so this is a reference check. Adding or
                // removing entries in the current dictionary raises no PropertyChanged; only
                // assigning a different instance does.
                if (_signalMetaDataList != value)
                {
                    _signalMetaDataList = value;
                    NotifyPropertyChanged("SignalMetaDataList");
                }
            }
        }

        public Dictionary<Target.Model.TargetModel, GmasNodeDescription> GmasAxes
        {
            get { return _gmasAxes; }
            set
            {
                if (_gmasAxes != value)
                {
                    _gmasAxes = value;
                    NotifyPropertyChanged("GmasAxes");
                }
            }
        }

        /// <summary>
        /// Gets or sets the gmas categories contained in the loaded workspcae.
        /// </summary>
        public Dictionary<string, int> GmasCategoriesList
        {
            get { return _gmasCategoriesList; }
            set
            {
                if (_gmasCategoriesList != value)
                {
                    _gmasCategoriesList = value;
                    NotifyPropertyChanged("GmasCategoriesList");
                }
            }
        }

        /// <summary>
        /// Gets or sets the gmas record order list.
        /// </summary>
        public Dictionary<int, string> GmasRecOrderList
        {
            get { return _gmasRecOrderList; }
            set
            {
                if (_gmasRecOrderList != value)
                {
                    _gmasRecOrderList = value;
                    NotifyPropertyChanged("GmasRecOrderList");
                }
            }
        }

        /// <summary>
        /// Protected so derived models can raise change events for their own properties. The name
        /// passed must match the property name exactly, or bindings will not refresh.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
