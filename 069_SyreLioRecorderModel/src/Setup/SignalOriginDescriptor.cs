/*
 * Describes where a signal comes from, for listing in the tree of available signals. The source is
 * either a recorded signal or an analysis model, in which case the model's result signal is used
 * as the signal. Both references are readonly and fixed at construction, so only Name can change
 * afterwards, raising PropertyChanged when it does.
 */
using System;
using System.ComponentModel;

namespace SyreLio.Recorder.Model.Setup
{
    /// <summary>
    /// describes the signal origin for the purpose display in the signal tree (the list of available signals)
    /// </summary>
    public class SignalOriginDescriptor : ISignalDescriptor, INotifyPropertyChanged
    {
        private readonly SignalData _signalData;
        private readonly AnalysisModel _analysisModel;
        private string _name;

        public SignalOriginDescriptor(SignalData signalData)
        {
            if (signalData == null)
            {
                throw new ArgumentNullException("signalData");
            }

            _signalData = signalData;

            // The display name is the signal's own Name when non-empty, otherwise the name from
            // its metadata.
            Name = string.IsNullOrEmpty(signalData.Name) ? signalData.SignalMetaData.Name : signalData.Name;
        }

        public SignalOriginDescriptor(AnalysisModel analysisModel)
        {
            if (analysisModel == null)
            {
                throw new ArgumentNullException("analysisModel");
            }

            _analysisModel = analysisModel;

            // An analysis-based origin exposes the analysis result as SignalData, so only this
            // constructor fills both properties; the signal constructor leaves AnalysisModel null.
            _signalData = analysisModel.ResultSignal;

            // Uses the same fallback as the signal constructor, applied to the analysis name and
            // to the metadata of its result signal.
            Name = string.IsNullOrEmpty(analysisModel.Name) ? analysisModel.ResultSignal.SignalMetaData.Name : analysisModel.Name;
        }

        public SignalData SignalData
        {
            get
            {
                return _signalData;
            }
        }

        public AnalysisModel AnalysisModel
        {
            get
            {
                return _analysisModel;
            }
        }

        /// <summary>
        /// Fill this name to display in the signal tree.
        /// </summary>
        public String Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
