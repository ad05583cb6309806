using System;
using System.Xml.Serialization;

namespace SyreLio.Core.Programs
{
    /// <summary>
    /// A variable on the debugger's watch list and its last value read from the drive. Setting a
    /// property raises OnWatchPairChanged with what changed; only the name and the display
    /// settings are stored with the project.
    /// </summary>
    [Serializable]
    public class WatchPair
    {
        public delegate void WatchPairChanged(WatchPair pair, WatchPairChangeType change);

        private string variableName;
        private string stringValue;
        private int variableType;
        private bool showHex;
        private bool isValid = true;
        private string error;

        [field: NonSerialized]
        public event WatchPairChanged OnWatchPairChanged;

        public string VariableName
        {
            get { return variableName; }
            set
            {
                if (variableName != value)
                {
                    variableName = value;
                    Changed(WatchPairChangeType.Name);
                }
            }
        }

        /// <summary>
        /// Gets or sets the value as read from the drive.
        /// </summary>
        [XmlIgnore]
        public string StringValue
        {
            get { return stringValue; }
            set
            {
                if (stringValue != value)
                {
                    stringValue = value;
                    Changed(WatchPairChangeType.Value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the value type code: 0 integer, 1 floating point.
        /// </summary>
        public int VariableType
        {
            get { return variableType; }
            set
            {
                if (variableType != value)
                {
                    variableType = value;
                    Changed(WatchPairChangeType.Variable);
                }
            }
        }

        public bool ShowHex
        {
            get { return showHex; }
            set
            {
                if (showHex != value)
                {
                    showHex = value;
                    Changed(WatchPairChangeType.Variable);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the last read succeeded.
        /// </summary>
        [XmlIgnore]
        public bool IsValid
        {
            get { return isValid; }
            set
            {
                if (isValid != value)
                {
                    isValid = value;
                    Changed(WatchPairChangeType.Value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the reason the last read failed.
        /// </summary>
        [XmlIgnore]
        public string Error
        {
            get { return error; }
            set
            {
                if (error != value)
                {
                    error = value;
                    Changed(WatchPairChangeType.Value);
                }
            }
        }

        public override string ToString()
        {
            return string.Format("{0} = {1}", variableName, stringValue);
        }

        private void Changed(WatchPairChangeType change)
        {
            var handler = OnWatchPairChanged;
            if (handler != null)
            {
                handler(this, change);
            }
        }
    }
}
