/*
 * Holds the common setup values of a signal: a name, a line color that is also exposed as an HTML
 * string for XML serialization, a validity flag and child items. Changing Name raises
 * PropertyChanged and then NameChanged, carrying the old and new names. Every set of HtmlColor
 * converts the string into LineColor.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Xml.Serialization;
using SyreLio.Core.Base.Elements;

namespace SyreLio.Recorder.Model.Setup
{
    /// <summary>
    /// Contains common properties for signal set up
    /// </summary>
    [Serializable]
    public class SignalSetupBase : IHierarchicalItem, INotifyPropertyChanged
    {
        public event EventHandler<NamedElementEventArgs> NameChanged;

        protected virtual void OnNameChanged(NamedElementEventArgs e)
        {
            // An exception thrown by a NameChanged subscriber is caught and discarded, so the Name
            // setter still completes. A throwing subscriber also stops later subscribers of the
            // same delegate from running.
            try
            {
                EventHandler<NamedElementEventArgs> handler = NameChanged;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
            catch
            {
                // ignored
            }
        }

        private string _name;
        [XmlAttribute]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    // The old value is captured before it is overwritten so that NameChanged can
                    // report it; OldName is a separate property that this setter does not touch.
                    var oldName = _name;
                    _name = value;
                    OnPropertyChanged("Name");
                    OnNameChanged(new NamedElementEventArgs(oldName, value));
                }
            }
        }

        [XmlIgnore]
        public string OldName { get; set; }

        [XmlIgnore]
        public Color LineColor { get; set; }

        private string _htmlColor;
        [XmlElement]
        public string HtmlColor
        {
            get
            {
                // The getter rebuilds the string from LineColor each time, so it can differ from
                // the text that was set.
                _htmlColor = ColorTranslator.ToHtml(LineColor);
                return _htmlColor;
            }
            set
            {
                _htmlColor = value;
                uint color;
                // Bare hex text is parsed as a number and forced opaque: "FF0000" becomes
                // 0xFFFF0000, which is opaque red, and "80FF0000" also becomes opaque red because
                // its alpha byte is overwritten. Any other text, such as "#FF0000" or a color
                // name, goes to ColorTranslator.FromHtml.
                if (uint.TryParse(value, NumberStyles.HexNumber, null, out color))
                {
                    color = color | 0xFF000000;
                    LineColor = Color.FromArgb((int)color);
                }
                else
                {
                    LineColor = ColorTranslator.FromHtml(_htmlColor);
                }
                OnPropertyChanged("HtmlColor");
            }
        }

        [XmlIgnore]
        public string OldHtmlColor { get; set; } // used to revert upon cancellation in signal setup editor

        private bool _isValid = true;

        /// <summary>
        /// Unlike Name, this setter raises PropertyChanged on every assignment, even when the value
        /// is unchanged.
        /// </summary>
        public virtual bool IsValid
        {
            get
            {
                return _isValid;
            }
            set
            {
                _isValid = value;
                OnPropertyChanged("IsValid");
            }
        }

        public void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        [XmlIgnore]
        public ObservableCollection<IHierarchicalItem> Items { get; set; }
    }
}
