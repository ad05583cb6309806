using System;
using System.ComponentModel;
using SyreLio.ErrorMapping.Model.Properties;

namespace SyreLio.ErrorMapping.Model
{
    /// <summary>
    /// A socket in the GMAS module which is connected to max/min positions or auxiliary feedbacks
    /// </summary>
    public class SocketToCorrect : INotifyPropertyChanged
    {
        /// <summary>Raises when a property changed</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private int _socketNum;
        private bool _isPosition;
        private bool _isAuxiliary;

        /// <summary>
        /// Initializes a new instance of the SocketToCorrect class.
        /// </summary>
        /// <param name="socketNum">The number of the socket in the GMAS module </param>
        public SocketToCorrect(int socketNum)
        {
            // The field starts at 0, so socket number 0 raises no notification here. No handler is
            // attached yet anyway.
            SocketNum = socketNum;
        }

        /// <summary>
        /// Gets or sets the number of the socket in the GMAS module
        /// </summary>
        public int SocketNum
        {
            get { return _socketNum; }
            set
            {
                if (_socketNum != value)
                {
                    _socketNum = value;
                    OnPropertyChanged("SocketNum");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this socket is connected to max/min positions
        /// </summary>
        public bool IsPosition
        {
            get { return _isPosition; }
            set
            {
                if (_isPosition != value)
                {
                    _isPosition = value;
                    // Description is computed from the flags, so bindings to it are told to
                    // refresh as well.
                    OnPropertyChanged("IsPosition");
                    OnPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this socket is connected to auxiliary feedback
        /// </summary>
        public bool IsAuxiliary
        {
            get { return _isAuxiliary; }
            set
            {
                if (_isAuxiliary != value)
                {
                    _isAuxiliary = value;
                    OnPropertyChanged("IsAuxiliary");
                    OnPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Gets a String description of the socket
        /// </summary>
        public String Description
        {
            get
            {
                // Resources.Socket is used as a format string with the socket number as {0}.
                // Malformed braces in it throw FormatException.
                var text = String.Format(Resources.Socket, SocketNum);
                // Position wins over auxiliary: with both flags set only " (Pos.)" is appended.
                // With neither flag set, the text is the bare formatted socket.
                if (IsPosition)
                {
                    text += " (Pos.)";
                }
                else if (IsAuxiliary)
                {
                    text += " (Aux.)";
                }
                return text;
            }
        }

        /// <summary>
        /// Called when a property changed
        /// </summary>
        /// <param name="propertyName">The name of the changed property</param>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Item controls without a template show this text, so they display the same value as
            // Description.
            return Description;
        }
    }
}
