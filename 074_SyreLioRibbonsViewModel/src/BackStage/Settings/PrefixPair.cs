/*
 * Holds one editable pair of a prefix string and a data type name for a settings grid, and
 * converts it to and from PrefixGdiParameter. Prefix validity is computed on each read, so the
 * Prefix setter also raises change notifications for the derived flags. The IDataErrorInfo members
 * turn those flags into the InvalidPrefix message for binding validation.
 */
using System;
using System.ComponentModel;
using System.Linq;
using SyreLio.Ribbons.ViewModel.Properties;

namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    public class PrefixPair : INotifyPropertyChanged, IDataErrorInfo
    {
        public PrefixPair(string prefix, string dataType)
        {
            Prefix = prefix;
            DataType = dataType;
        }
        public PrefixPair(SyreLio.Settings.Model.PrefixGdiParameter param)
            : this(param.Prefix, param.DataType)
        {

        }


        /// <summary>
        /// The id is not stored on this object; the caller supplies it when converting back.
        /// </summary>
        public SyreLio.Settings.Model.PrefixGdiParameter ToParam(int id)
        {
            return new SyreLio.Settings.Model.PrefixGdiParameter(id, Prefix, DataType);
        }
        
        private string _prefix;
        public string Prefix
        {
            get { return _prefix; }
            // IsValid, IsInvalid and IsUndefined are all derived from Prefix. Bound views only
            // refresh them if they are announced here as well.
            set
            {
                _prefix = value;
                OnPropertyChanged("Prefix");  
                OnPropertyChanged("IsValid");
                OnPropertyChanged("IsInvalid");
                OnPropertyChanged("IsUndefined");
            }
        }

        private string _dataType;
        public string DataType
        {
            get { return _dataType; }
            set
            {
                _dataType = value;
                OnPropertyChanged("DataType");
            }
        }

        public bool IsUndefined
        {
            get { return String.IsNullOrWhiteSpace(Prefix); }
        }

        public bool IsPrimitiveDataType
        {
            get 
            {
                // Null or empty is not primitive. Otherwise the comparison ignores case through
                // ToUpper, so 'dint' and 'DINT' both return true, and any other name returns
                // false.
                if (String.IsNullOrEmpty(DataType))
                {
                    return false;
                }

                switch (DataType.ToUpper())
                {
                    case "BOOL":
                    case "SINT":
                    case "USINT":
                    case "BYTE":
                    case "INT":
                    case "UINT":
                    case "WORD":
                    case "DINT":
                    case "UDINT":
                    case "DWORD":
                    case "LINT":
                    case "REAL":
                    case "LREAL":
                    case "TIME":
                    case "STRING":
                        return true;
                    default:
                        return false;
                }
            }
        }
        /// <summary>
        /// Rules: not blank, at most 8 characters after trimming, a letter first and only letters
        /// or digits after it. For example, ' ab12 ' trims to 'ab12' and passes. '1ab' and 'a_b'
        /// fail, and so does 'abcdefghi' (9 characters).
        /// </summary>
        public bool IsValid
        {
            get
            {
                string uuPre = Prefix;
                if (String.IsNullOrWhiteSpace(uuPre))
                {
                    return false;
                }

                uuPre = uuPre.Trim();
                if (uuPre.Length > 8)
                {
                    return false;
                }

                return Char.IsLetter(uuPre[0]) && uuPre.All(Char.IsLetterOrDigit);
            }
        }

        /// <summary>
        /// A blank prefix is undefined, not invalid, so an empty row shows no error. Only a
        /// non-blank prefix that fails IsValid counts as invalid.
        /// </summary>
        public bool IsInvalid { get { return !IsUndefined && !IsValid; } }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion //INotifyPropertyChanged Members


        #region IDataErrorInfo Members

        public string this[string columnName]
        {
            get
            {
                // Only the column whose name equals the resource string Prefix gets an error;
                // DataType is never validated here.
                if (columnName == SettingsDialogResources.Prefix)
                {
                    if (IsInvalid)
                    {
                        return SettingsDialogResources.InvalidPrefix;
                    }
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// The object-level error mirrors the Prefix column and is empty when the prefix is blank
        /// or valid.
        /// </summary>
        public string Error
        {
            get
            {
                if (IsInvalid)
                {
                    return SettingsDialogResources.InvalidPrefix;
                }

                return String.Empty;
            }
        }

        #endregion //IDataErrorInfo Members
    }
}
