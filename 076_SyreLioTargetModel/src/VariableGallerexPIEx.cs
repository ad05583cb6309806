/*
 * Extends a recorded variable description with display fields and change notification for data
 * binding. The alias is derived from Index, SubIndex and the input/output direction until a caller
 * assigns it directly. After that, the Index and SubIndex setters leave it alone. Value and
 * NewValue raise PropertyChanged, and setting Value also resets the pending NewValue to it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using DraleLix.GMAS.MMCLibDotNET.Recording;
using DraleLix.GMAS.MMCLibDotNET;


namespace SyreLio.Target.Model
{
    [Serializable]
    [DebuggerDisplay("VariableGallerexPIEx - Alias={Alias},Index={Index}")]
    public class VariableGallerexPIEx : VariableGallerexPI, INotifyPropertyChanged
    {
        private int _index;
        private int _subIndex;
        private string _alias;

        public string DisplayType { get; set; }
        public VAR_TYPE VarType { get; set; }
        public LARGE_VAR_TYPE LargeVarType { get; set; }

        public int Index { get { return _index; } set { _index = value; SetDedaultAlias(); } }
        public int SubIndex { get { return _subIndex; } set { _subIndex = value; SetDedaultAlias(); } }
        public int Type { get; set; }
        public string Name { get; set; }
        public string BitSize { get; set; }
        /// <summary>
        /// Any assignment, even an empty string, freezes the alias against later automatic updates.
        /// </summary>
        public string Alias { get { return _alias; } set { _alias = value; _editAlias = true; } }
        private bool _editAlias = false;


        public string Value
        {
            get { return _value; }
            set
            {
                // Only a real change is stored and announced; NewValue is overwritten silently
                // here, with no NewValue notification.
                if (_value != value)
                {
                    _value = value;
                    newValue = value;
                    OnPropertyChanged("Value");
                }
            }
        }
        private String _value = "";

        public String NewValue
        {
            get { return newValue; }
            set
            {
                newValue = value;
                OnPropertyChanged("NewValue");
            }
        }

        public VariableGallerexPIEx()
        {
            VarOffset = 0;
            _alias = string.Empty;
            _editAlias = false;
        }

        private void SetDedaultAlias()
        {
            if (_editAlias)
            {
                return;
            }

            // The alias is recomputed only when Index or SubIndex is set, so a later change to
            // InOutType alone keeps the old prefix.
            _alias = GetDefaultAlias();
        }

        public string GetDefaultAlias()
        {
            // For example, Index 6656 and SubIndex 3 give "0x1A00.3", which becomes "I0x1A00.3"
            // for an input and "O0x1A00.3" for any other direction.
            var secondPart = ToStringHex(_index, 4) + "." + SubIndex;

            if (InOutType == InOutputTypeEnum.Input)
            {
                return "I" + secondPart;
            }
            else
            {
                return "O" + secondPart;
            }
        }

        /// <summary>
        /// size is the minimum digit count: 255 with size 4 gives "0x00FF", while wider values such
        /// as 0x12345 are not cut off.
        /// </summary>
        public static string ToStringHex(long value, int size)
        {
            var s = "{0:X" + size + "}";
            return "0x" + string.Format(s, value);
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        private string newValue;

        /// <summary>
        /// Compares alias, bit size, index, name, subindex and current value on top of the base
        /// comparison; NewValue, Type, VarType and the other added fields are ignored.
        /// </summary>
        public bool Equals(VariableGallerexPIEx other)
        {
            return other != null
                && base.Equals(other)
                && Alias == other.Alias
                && BitSize == other.BitSize
                && Index == other.Index
                && Name == other.Name
                && SubIndex == other.SubIndex
                && Value == other.Value;
        }
    }
}
