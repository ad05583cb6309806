/*
 * Builds the display model for one chart: its index, name, scale, expansion and validity state,
 * and the signals shown in it. The constructor sets the index first and builds a default name from
 * it when no name is given. It then creates two axis entries: a horizontal one holding a single
 * time descriptor, and a vertical one whose Items is the same collection object as
 * SignalDescriptorsList and Signals. Every property setter raises PropertyChanged through
 * NotifyPropertyChanged only when the value actually changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Recorder.Model.Properties;
using DraleLix.Common.EASComponents.Recording;

namespace SyreLio.Recorder.Model.Setup
{
    /// <summary>
    /// describes a chart in the signal bar, for the purpose of display in the signal bar and operations on it.
    /// </summary>
    public class SignalDescriptorsListByChart : INotifyPropertyChanged
    {
        private string _chartName;
        /// <summary>
        /// The required scale mode in which the signals of this chart should be displayed
        /// </summary>
        private ScaleTypeGallerex _chartScale;
        private bool _isExpanded;
        /// <summary>
        /// Starts true, so a new chart counts as valid until something sets it otherwise.
        /// </summary>
        private bool _isValid = true;
        private ObservableCollection<IHierarchicalItem> _signals;
        private ObservableCollection<IHierarchicalItem> _signalDescriptorsList;

        public SignalDescriptorsListByChart(int index, string name)
        {
            // Must come before SetChartName, because the default name is built from Index.
            Index = index;
            SetChartName(name);

            SignalDescriptorsList = new ObservableCollection<IHierarchicalItem>();

            AxisDescriptorsList = new ObservableCollection<IHierarchicalItem>();
            // The horizontal axis entry is built with the offline SignalDisplayDescriptor
            // constructor, so its single item has no OriginalSignal.
            AxisDescriptorsList.Add(new AxisDisplayDescriptor()
            {
                Name = "Horizontal",
                Items = new ObservableCollection<IHierarchicalItem>()
                {
                    new SignalDisplayDescriptor(Resources.XAXIS_NAME_TIME, "black", LineStyleGallerex.Continues, DraleLix.Common.EASComponents.Recording.LineWidth.Wide)
                }
            });

            // Items, Signals and SignalDescriptorsList all refer to one collection instance, so a
            // signal added through any of them is visible through the others. Assigning a new
            // collection to one of these properties later does not update the other two.
            AxisDescriptorsList.Add(new AxisDisplayDescriptor()
            {
                Name = "Vertical",
                Items = SignalDescriptorsList
            });

            Signals = SignalDescriptorsList;
        }

        public ObservableCollection<IHierarchicalItem> AxisDescriptorsList { get; set; }

        /// <summary>
        /// Index (0 based) of the chart to whom these signals descriptors refer
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Name of chart to whom these signals descriptors refer
        /// </summary>
        public string ChartName
        {
            get
            {
                return _chartName;
            }
            set
            {
                if (_chartName != value)
                {
                    _chartName = value;
                    NotifyPropertyChanged("ChartName");
                }
            }
        }

        /// <summary>
        /// The required scale mode in which the signals of this chart should be displayed
        /// </summary>
        public ScaleTypeGallerex ChartScale
        {
            get
            {
                return _chartScale;
            }
            set
            {
                if (_chartScale != value)
                {
                    _chartScale = value;
                    NotifyPropertyChanged("ChartScale");
                }
            }
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    NotifyPropertyChanged("IsExpanded");
                }
            }
        }

        public bool IsValid
        {
            get
            {
                return _isValid;
            }
            set
            {
                if (_isValid != value)
                {
                    _isValid = value;
                    NotifyPropertyChanged("IsValid");
                }
            }
        }

        /// <summary>
        /// An ordered collection of signals that are shown in one chart in the signal bar.
        /// </summary>
        public ObservableCollection<IHierarchicalItem> Signals
        {
            get
            {
                return _signals;
            }
            set
            {
                if (_signals != value)
                {
                    _signals = value;
                    NotifyPropertyChanged("Signals");
                }
            }
        }

        public ObservableCollection<IHierarchicalItem> SignalDescriptorsList
        {
            get
            {
                return _signalDescriptorsList;
            }
            set
            {
                if (_signalDescriptorsList != value)
                {
                    _signalDescriptorsList = value;
                    NotifyPropertyChanged("SignalDescriptorsList");
                }
            }
        }

        /// <summary>
        /// A null or empty name falls back to the resource format string filled with the 1-based
        /// chart number; for example, Index 0 gives the default name formatted with 1. A non-empty
        /// name is used as given.
        /// </summary>
        public void SetChartName(String name)
        {
            if (string.IsNullOrEmpty(name))
            {
                ChartName = string.Format(Resources.ChartDefaultName, Index + 1);
            }
            else
            {
                ChartName = name;
            }
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Public, so outside code can raise PropertyChanged for any property name on this chart.
        /// Nothing is raised when no handler is attached.
        /// </summary>
        public void NotifyPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
