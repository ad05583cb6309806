/*
 * Extends CursorData with a linked signal display entry and a cursor index. Setting the signal
 * copies its line color into the cursor's Color, and both properties notify only when their value
 * changes. Clone builds a new rider from the name, signal and cursor type, then copies the listed
 * display settings.
 */
using System.Windows;
using System.Xml.Serialization;
using DraleLix.Common.EASComponents.Recording;

namespace SyreLio.Recorder.Model
{
    public class RiderData : CursorData
    {
        private SignalDisplayDataEx _signalDisplayData;
        private int _cursorIndex;

        public SignalDisplayDataEx SignalDisplayData
        {
            get { return _signalDisplayData; }
            set
            {
                if (_signalDisplayData != value)
                {
                    _signalDisplayData = value;
                    // A null signal leaves Color as it was instead of clearing it.
                    if (_signalDisplayData != null)
                    {
                        Color = _signalDisplayData.LineColor;
                    }
                    NotifyPropertyChanged("SignalDisplayData");
                }
            }
        }

        public int CursorIndex
        {
            get { return _cursorIndex; }
            set
            {
                if (_cursorIndex != value)
                {
                    _cursorIndex = value;
                    NotifyPropertyChanged("CursorIndex");
                }
            }
        }

        public RiderData(string name, SignalDisplayDataEx signalDisplayData, CursorType cursorType)
            :base(name, cursorType)
        {
            SignalDisplayData = signalDisplayData;
            // The field defaults to 0, so starting at -1 raises a CursorIndex notification during
            // construction.
            CursorIndex = -1;
        }

        #region Overrides of CursorData

        public override object Clone()
        {
            // The constructor applies the signal's line color, and the initializer then overwrites
            // it with this cursor's Color. CursorIndex is not copied, so the clone starts at -1.
            var rider = new RiderData(Name, SignalDisplayData, CursorType)
            {
                ShowValuesAtCursor = ShowValuesAtCursor,
                Position = Position,
                Format = Format,
                Color = Color,
                LineStyle = LineStyle,
                LineWidth = LineWidth,
            };
            return rider;
        }

        #endregion
    }
}
