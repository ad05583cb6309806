/*
 * Editor state for chart contents. It keeps the tool model it is given and two lists, the signals
 * to display and the signal descriptors grouped by chart, each exposed through PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using SyreLio.Recorder.Model.Setup;

namespace SyreLio.Recorder.Model
{
    public class ChartEditorModel : INotifyPropertyChanged
    {        
        #region Public Properties

        /// <summary>
        /// Return the tool Model
        /// </summary>
        public RecorderToolModel ToolModel { get; private set; }

        List<SignalDisplayDataEx> _signalDisplayDataList;
        /// <summary>
        /// Change notification fires only when the list instance is replaced; adding or removing
        /// items raises nothing.
        /// </summary>
        public List<SignalDisplayDataEx> SignalDisplayDataList
        {
            get { return _signalDisplayDataList; }
            set
            {
                if (_signalDisplayDataList != value)
                {
                    _signalDisplayDataList = value;
                    NotifyPropertyChanged("SignalDisplayDataList");
                }
            }
        }

        List<SignalDescriptorsListByChart> _signalsByChart;
        /// <summary>
        /// As with SignalDisplayDataList, only swapping the list instance notifies.
        /// </summary>
        public List<SignalDescriptorsListByChart> SignalsByChart
        {
            get { return _signalsByChart; }
            set
            {
                if (_signalsByChart != value)
                {
                    _signalsByChart = value;
                    NotifyPropertyChanged("SignalsByChart");
                }
            }
        }

        /// <summary>
        /// Starts both lists empty, so consumers can add to them without null checks.
        /// </summary>
        public ChartEditorModel(RecorderToolModel toolModel)
        {
            // Keep the Tool Model
            ToolModel = toolModel;
            SignalDisplayDataList = new List<SignalDisplayDataEx>();
            SignalsByChart = new List<SignalDescriptorsListByChart>();
        }

        #endregion Public Properties

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property when any handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged
    }
}
