using System;
using SyreLio.Core.Base.EventsArgs;
using SyreLio.View.Model.TableEditor;

namespace SyreLio.PathEditor.Model
{
    public partial class TableEditingBaseModel
    {
        private const string GROUP_RECORDER_NAME = "Axis Collection";

        private GroupRecorderData _axisCollectionRecorderData;
        private BetterObservableCollection<AxisRecorderData> _axesRecorderTabs;
        private AxisRecorderData _selectedAxisRecorder;

        public event EventHandler<ValueChangedEventArgs<AxisRecorderData>> SelectedAxisRecorderChangedEvent;

        /// <summary>
        /// Name of the axis collection tab, which draws every selected axis of the table together.
        /// </summary>
        public string GroupRecorderName
        {
            get { return GROUP_RECORDER_NAME; }
        }

        public GroupRecorderData AxisCollectionRecorderData
        {
            get
            {
                if (_axisCollectionRecorderData == null)
                {
                    _axisCollectionRecorderData = new GroupRecorderData(new AxisElement { Name = GROUP_RECORDER_NAME, IsGroup = true }, null);
                }
                return _axisCollectionRecorderData;
            }
        }

        /// <summary>
        /// One tab per axis or group that was run, and the axis collection tab, which always stays
        /// the last one.
        /// </summary>
        public BetterObservableCollection<AxisRecorderData> AxesRecorderTabs
        {
            get
            {
                if (_axesRecorderTabs == null)
                {
                    _axesRecorderTabs = new BetterObservableCollection<AxisRecorderData> { AxisCollectionRecorderData };
                }
                return _axesRecorderTabs;
            }
        }

        /// <summary>
        /// The recorder tab shown; the change is raised with the tab shown before.
        /// </summary>
        public AxisRecorderData SelectedAxisRecorder
        {
            get
            {
                return _selectedAxisRecorder;
            }
            set
            {
                if (_selectedAxisRecorder != value)
                {
                    var oldValue = _selectedAxisRecorder;
                    _selectedAxisRecorder = value;
                    RaisePropertyChanged("SelectedAxisRecorder");
                    if (SelectedAxisRecorderChangedEvent != null)
                    {
                        SelectedAxisRecorderChangedEvent(this, new ValueChangedEventArgs<AxisRecorderData>(oldValue));
                    }
                }
            }
        }

        /// <summary>
        /// The charts of the tab shown, or of the axis collection tab while none is shown.
        /// </summary>
        public ChartsDataObject ChartsData
        {
            get
            {
                return SelectedAxisRecorder != null ? SelectedAxisRecorder.ChartData : AxisCollectionRecorderData.ChartData;
            }
        }
    }
}
