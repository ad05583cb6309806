/*
 * Describes one signal as drawn in a chart: its name, HTML color, line style, width, validity and
 * result vector length. One constructor copies these values from display data loaded from file and
 * keeps that object as OriginalSignal. The other takes the values directly and leaves
 * OriginalSignal null. Both write the fields directly, so construction raises no PropertyChanged
 * and leaves IsDirty false. Later changes go through the setters, which notify only on a real
 * change, and the four appearance setters also set IsDirty.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using SyreLio.Recorder.Model.Properties;
using DraleLix.Common.EASComponents.Recording;

namespace SyreLio.Recorder.Model.Setup
{
    /// <summary>
    /// decribes each instance of the signal displayed in the sgnal bar
    /// </summary>
    public class SignalDisplayDescriptor : IHierarchicalItem, INotifyPropertyChanged, ISignalDescriptor
    {
        private int _resultVectorLength;
        private string _name;
        private string _htmlColor;
        private LineStyleGallerex _lineStyle;
        private bool _isValid = true;
        /// <summary>
        /// Both constructors overwrite this initial value with the width they are given.
        /// </summary>
        private LineWidth _lineWidth = LineWidth.SuperThick;

        /// <summary>
        /// Constructor that gets line color and linle type from the signal display data - for displaying signals from file
        /// </summary>
        /// <param name="signalDisplayData"></param>
        public SignalDisplayDescriptor(SignalDisplayDataEx signalDisplayData)
        {
            if (signalDisplayData == null)
            {
                throw new ArgumentNullException("signalDisplayData");
            }

            // The name is chosen in this order: the display data's own Name when non-empty, else
            // the name from the signal's metadata when SignalData exists, else an empty string.
            _name = string.IsNullOrEmpty(signalDisplayData.Name) ? (signalDisplayData.SignalData != null ? signalDisplayData.SignalData.SignalMetaData.Name : string.Empty) : signalDisplayData.Name;
            // The Color is stored as an HTML string: a color built from RGB values such as 255, 0,
            // 0 becomes "#FF0000", while a known color such as Red becomes its name.
            _htmlColor = ColorTranslator.ToHtml(signalDisplayData.LineColor);
            _lineStyle = signalDisplayData.LineType;
            _lineWidth = signalDisplayData.LineSize;

            OriginalSignal = signalDisplayData;
        }

        /// <summary>
        /// Constructor to be used when editing signals offline
        /// </summary>
        /// <param name="name"></param>
        /// <param name="htmlColor"></param>
        /// <param name="lineStyle"></param>
        /// <param name="lineWidth"></param>
        public SignalDisplayDescriptor(String name, String htmlColor, LineStyleGallerex lineStyle, LineWidth lineWidth)
        {
            // The offline constructor checks none of its arguments, so each is stored as given,
            // including null strings.
            _name = name;
            _htmlColor = htmlColor;
            _lineStyle = lineStyle;
            OriginalSignal = null;
            _lineWidth = lineWidth;
        }

        public SignalDisplayDataEx OriginalSignal { get; private set; }

        #region Implementation of ISignalDescriptor

        /// <summary>
        /// Set to true by the Name, HtmlColor, LineStyle and LineWidth setters when their value
        /// changes; nothing in this class sets it back to false.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Changes to IsValid and ResultVectorLength are announced but, unlike the appearance
        /// properties, do not mark the descriptor dirty.
        /// </summary>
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

        public int ResultVectorLength
        {
            get
            {
                return _resultVectorLength;
            }
            set
            {
                if (_resultVectorLength != value)
                {
                    _resultVectorLength = value;

                    NotifyPropertyChanged("ResultVectorLength");
                }
            }
        }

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
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// HTML color code - does not store RGB values for portability between machines
        /// </summary>
        public String HtmlColor
        {
            get
            {
                return _htmlColor;
            }
            set
            {
                if (_htmlColor != value)
                {
                    _htmlColor = value;
                    NotifyPropertyChanged("HtmlColor");
                    IsDirty = true;
                }
            }
        }

        public LineStyleGallerex LineStyle
        {
            get
            {
                return _lineStyle;
            }
            set
            {
                if (_lineStyle != value)
                {
                    _lineStyle = value;
                    NotifyPropertyChanged("LineStyle");
                    IsDirty = true;
                }
            }
        }

        public LineWidth LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                if (_lineWidth != value)
                {
                    _lineWidth = value;
                    NotifyPropertyChanged("LineWidth");
                    IsDirty = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Plain settable properties that neither constructor assigns, so they stay null until a
        /// caller sets them, and setting them raises no notification.
        /// </summary>
        public SignalData SignalData { get; set; }
        public AnalysisModel AnalysisModel { get; set; }

        public ObservableCollection<IHierarchicalItem> Items { get; set; }

        /// <summary>
        /// Protected so derived classes can raise PropertyChanged for their own properties; with no
        /// subscribers nothing happens.
        /// </summary>
        protected void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
