/*
 * Models one row of a watch list. Each row wraps a WatchPair and delegates adding, renaming,
 * symbol lookup, value writes and refreshes to the owning WatchViewModel. A row built with only
 * the owner is an empty placeholder (IsEmptyVar true). Committing a name through VarName creates
 * the pair and registers it with the owner, and the Variable setter then subscribes both the owner
 * and this row to the pair's change event. OnWatchVariableChanged copies validity, type and error
 * text from the pair and re-raises VarValue, which formats the value for display. Dispose removes
 * the two subscriptions added by the Variable setter.
 */
using System;
using System.Linq;

using Common.Logging;

using SyreLio.Core.Base;
using SyreLio.DriveProgramming.Debugger.SimpleIQDebugger;
using SyreLio.DriveProgramming.Model;
using SyreLio.Core.Programs;

using Microsoft.Practices.Prism.Commands;

namespace SyreLio.DriveProgramming.ViewModel
{
    public class WatchVariableViewModel : ObservableObject
    {
        #region managment

        //This  Ctor is Only for add New
        public WatchVariableViewModel(WatchViewModel  watchViewModel)
        {
            _variable = null;
            _InEditVarName = String.Empty;
            _watchViewModel = watchViewModel;
            
            // A row without a pair starts as the placeholder row and cannot be deleted.
            IsEmptyVar = true;
            UpdateVarNameCommand = new DelegateCommand<string>(OnUpdateVarName);
            CmdAutoCompleatEnterKey = new DelegateCommand(OnListboxEnterKey);
            CmdAcceptWatchValue = new DelegateCommand(OnAcceptWatchValue);
            CmdRefreshValue = new DelegateCommand(OnRefreshValue, canRefreshValue);
            // This starts true so values show as they are until a change reports the pair as
            // invalid.
            ValueRecivedOK = true;
        }


        /// <summary>
        /// This chains to the placeholder constructor first. The Variable assignment then
        /// subscribes to the pair and clears IsEmptyVar. The two name fields are set directly, so
        /// no change notifications are raised.
        /// </summary>
        public WatchVariableViewModel(WatchPair variable, WatchViewModel watchViewModel)
            : this(watchViewModel)
        {
            Variable = variable;
            _InEditVarName = variable.VariableName;
            _originalVarName = variable.VariableName;
            _watchViewModel = watchViewModel;
            ValueTooltip = null; ;
        }

        public DelegateCommand<string> UpdateVarNameCommand { get; set; }
        public DelegateCommand CmdAutoCompleatEnterKey { get; set; }
        public DelegateCommand CmdAcceptWatchValue { get; set; }
        public DelegateCommand CmdRefreshValue { get; set; }

        #endregion

        #region Fields

        private readonly ILog log = LogManager.GetLogger(typeof(WatchVariableViewModel));

        private WatchViewModel _watchViewModel;
        private WatchPair _variable;
        private string _InEditVarName;

        //Value Related Fields
        private string _ValueTooltip;
        private string _varNameTooltip;
        private bool _isUpdated;
        private bool _isEditing;

        private SymbolInfo _SelectedVariable;
        private bool _isEmptyVar;
        private string _originalVarName;

        private bool _ValueRecivedOK;

        #endregion

        #region Props

        public WatchPair Variable
        {
            get { return _variable; }
            private set
            {
                // The old pair is unsubscribed before the swap, so it no longer notifies this row
                // or the owner.
                if (_variable != null)
                {
                    _variable.OnWatchPairChanged -= _watchViewModel.OnWatchVariableChanged;
                    _variable.OnWatchPairChanged -= OnWatchVariableChanged;
                }
                _variable = value;
                if (_variable != null)
                {
                    _variable.OnWatchPairChanged += _watchViewModel.OnWatchVariableChanged;
                    _variable.OnWatchPairChanged += OnWatchVariableChanged;
                    IsEmptyVar = false;
                }
            }
        }

        public string InEditVarName
        {
            get
            {
                return _InEditVarName;
            }
            set
            {
                // The raw value is compared, but GetWatchText's result is stored, so the stored
                // text can differ from what was set. The tooltip always keeps the full incoming
                // value.
                if (!string.Equals(_InEditVarName, value))
                {
                    _InEditVarName = GetWatchText(value) ;
                    if (string.IsNullOrEmpty(value))
                    {
                        VarNameTooltip = null;
                    }
                    else
                    {
                        VarNameTooltip = value;
                    }
                    RaisePropertyChanged("InEditVarName");
                }
               
            }
        }

        /// <summary>
        /// show variable name if in the complete list
        /// The complete varibale list is shared between trace and watch
        /// Get the variable name from the pacage if it is there (it is asnewed the _description in the compleat list)
        /// all the variable typed that are on the compleat list are displayed descriptive - from the dirve msg
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string GetWatchText(string value)
        {

            // The command reference list is fetched with a null argument on every call. A value
            // equal to an entry's Description, and at least two characters long, is cut to its
            // first two characters. Null or empty gives null, and anything else is returned
            // unchanged.
            var commandReferenceObjects = DriveProgrammingUtils.GetCommandReference(null);
            if (String.IsNullOrEmpty(value))
                return null;

            foreach (var col in commandReferenceObjects)
            {
                if (col.Description == value && value.Length >= 2)
                    return value.Substring(0, 2);
            }
            return value;
        }

        public string VarName
        {
            get
            {
                if (Variable == null) 
                    return null;

                return Variable.VariableName;
            }
            set
            {
                // Setting the same name does nothing. On a placeholder row, the first name builds
                // a new WatchPair and registers it with the owner through AddVariable. Otherwise
                // the rename goes through the owner. Every property derived from the name is then
                // re-raised.
                if (VarName != value)
                {
                    if (Variable == null)
                    {
                        Variable = new WatchPair { VariableName = value };
                        _watchViewModel.AddVariable(Variable);
                    }
                    else
                    {
                        _watchViewModel.RenameVariable(Variable, value);
                    }
                    RaisePropertyChanged("VarName");
                    RaisePropertyChanged("IsValidVariable");
                    RaisePropertyChanged("IndxOutOfRange");
                    RaisePropertyChanged("IsForbiddenCommand");
                    RaisePropertyChanged("SymbolType");
                    RaisePropertyChanged("IsReadOnly");
                }
            }
        }

        public string ValueTooltip
        {
            get { return _ValueTooltip; }
            set
            {
                _ValueTooltip = value;
                RaisePropertyChanged("ValueTooltip");
            }
        }

        public string VarNameTooltip
        {
            get { return _varNameTooltip; }
            set
            {
                _varNameTooltip = value;
                RaisePropertyChanged("VarNameTooltip");
            }
        }

        public SymbolType SymbolType
        {
            get
            {
                return _watchViewModel.GetSymbolType(VarName);
            }
        }

        public bool IsReadOnly
        {
            get { 
                // A value can be edited only when the owner is connected and the symbol is not
                // code.
                return (SymbolType == SymbolType.Code) || !_watchViewModel.IsConnected; 
            }
        }

        public bool IsValidVariable
        {
            get 
            {
                return _watchViewModel.IsValidVarName(VarName);
            }
        }

        public bool IndxOutOfRange
        {
            get
            {
                int indx;
                SymbolInfo symbol = _watchViewModel.GetSymbol(VarName, out indx);
                // This is true only for an array symbol whose index from GetSymbol exceeds
                // ArraySize. With ArraySize 4, index 5 is flagged and index 4 is not.
                if (symbol != null && symbol.ArraySize > 1 && indx > symbol.ArraySize)
                {
                   return true;
                }
                return false;
            }
        }

        public bool IsForbiddenCommand
        {
            get { return DriveProgrammingUtils.IsForbiddenCommand(VarName); }
        }

        public int VarType
        {
            get
            {
                // A row with no pair, or a placeholder row, reports -1. For a drive command, the
                // upper-cased name is looked up in the personality's parameters, and a short type
                // gives 0 and a float type gives 1. Otherwise the pair's stored type is returned.
                // VarValue treats 1 as the type that skips hex display.
                if (Variable == null || IsEmptyVar)
                {
                    return -1; //This is unhendlled_case !!!
                }
                else 
                {
                    if (SymbolType == SymbolType.DriveCommand)
                    {
                        string paramName = Variable.VariableName.ToUpper();
                        if (_watchViewModel.Personality.ParametersDictionary.ContainsKey(paramName))
                        {
                            var paramret = _watchViewModel.Personality.ParametersDictionary[paramName];
                            if (paramret.ParamType == typeof (short))
                            {
                                return 0;
                            }
                            if (paramret.ParamType == typeof(float))
                            {
                                return 1;
                            }
                        }
                    }
                    return Variable.VariableType; 
                }
            }
            set
            {
                if (Variable != null)
                {
                    // The value is written into the pair. For a drive command found in the
                    // parameters dictionary, the getter still returns the dictionary-derived type
                    // instead.
                    Variable.VariableType = value;
                    RaisePropertyChanged("VarType");
                }
            }
        }

        public string VarValue
        {
            get
            {
                if (Variable == null)
                {
                    return "";
                }

                string val = Variable.StringValue;
                int ival;
                // Hex is used only when ShowHex is set, the type is not 1, and the text parses as
                // Int32. For example "255" becomes "0x000000FF" and "-1" becomes "0xFFFFFFFF",
                // while "1.5" stays as it is.
                if (ShowHex && VarType != 1 && Int32.TryParse(Variable.StringValue, out ival))
                {
                    val = "0x" + ival.ToString("X8");
                }
                // After a change reports the pair as invalid, the text is replaced by "N\A"
                // whatever the stored value.
                if (ValueRecivedOK)
                {
                    return val;
                }
                else
                {
                    return "N\\A";
                }
            }
            set 
            {
                // Writing a value refreshes IsReadOnly and VarType as well. Without a pair, it
                // only clears the updated highlight.
                if (Variable != null)
                {
                    Variable.StringValue = value;
                    RaisePropertyChanged("VarValue");
                    RaisePropertyChanged("IsReadOnly");
                    RaisePropertyChanged("VarType");
                }
                else
                {
                    IsUpdated = false;
                }
            }
        }

        public bool IsUpdated
        {
            get { return _isUpdated; }
            set 
            { 
                _isUpdated = value;
                RaisePropertyChanged("IsUpdated");
            }
        }

        public bool ShowHex
        {
            get
            {
                if (Variable == null)
                {
                    return false;
                }
                return Variable.ShowHex;
            }
            // The flag is stored on the pair, and VarValue is re-raised so the display switches
            // format at once.
            set
            {
                if (Variable == null)
                {
                    return;
                }
                Variable.ShowHex = value;
                RaisePropertyChanged("ShowHex");
                RaisePropertyChanged("VarValue");
            }
        }

        public bool IsEditing
        {
            get
            {
                return _isEditing;
            }
            set
            {
                _isEditing = value;
                RaisePropertyChanged("IsEditing");
            }
        }

        public SymbolInfo SelectedVariable
        {
            get
            {
                return _SelectedVariable;
            }
            set 
            {
                _SelectedVariable = value;
                // Picking an autocomplete entry commits its name through VarName, which can add or
                // rename the pair. A null selection keeps the current name.
                if (_SelectedVariable != null)
                {
                    VarName = SelectedVariable.Name;
                }
                RaisePropertyChanged("SelectedVariable");
            }
        }

        /// <summary>
        /// Is it empty variable, needed to be able to properly delete the last row
        /// </summary>
        public bool IsEmptyVar
        {
            get
            {
                return _isEmptyVar;
            }
            set
            {
                _isEmptyVar = value;
                RaisePropertyChanged("IsEmptyVar");
                // IsDeletedEnabled is derived from this flag, so it must be re-raised with it.
                RaisePropertyChanged("IsDeletedEnabled");
            }
        }

        public bool IsDeletedEnabled
        {
            get
            {
                return !_isEmptyVar;
            }
        }

        public string OriginalVarName
        {
            get 
            {
                return _originalVarName;
            }

            set
            {
                _originalVarName = value;
                RaisePropertyChanged("OriginalVarName");
            }
        }

        internal void InternalRename()
        {
            // The current committed name is recorded as the original one.
            OriginalVarName = VarName;
        }

        public string RowNum
        {
            get
            {
                // The row number is the 1-based position in the owner's Items, padded to two
                // digits. Index 0 gives "01" and index 99 gives "100", and a row not in the list
                // gives an empty string.
                int rowNumber = _watchViewModel.Items.IndexOf(this) + 1;
                if (rowNumber > 0)
                {
                    return rowNumber.ToString().PadLeft(2, '0');
                }
                else
                {
                    return string.Empty;
                }
            }

        }

        #endregion

        #region Bug_17914


        /// <summary>
        /// This exposes RaisePropertyChanged so code outside the row can refresh a single bound
        /// property, such as RowNum, whose value depends on the owner's list.
        /// </summary>
        public void NotifyPropertyChanged(string name)
        {
            RaisePropertyChanged(name);
        }

        #endregion

        #region Commands

        private void OnUpdateVarName(string text)
        {
            // The order is: leave edit mode, commit the name (which adds or renames), sync the
            // edit text, and clear the value. Then the owner is asked for an empty row, since this
            // row may just have stopped being the placeholder.
            IsEditing = false;
            VarName = text;
            InEditVarName = text; 
            VarValue = String.Empty;
            _watchViewModel.EnsureEmptyRow();
        }

        private void OnListboxEnterKey()
        {

            IsEditing = false;
            // This commits no name itself. Naming goes through SelectedVariable or
            // OnUpdateVarName.
            _watchViewModel.EnsureEmptyRow();
        }



        private void OnAcceptWatchValue()
        {
            // This passes the text from the VarValue getter, which is the "0x" form when hex
            // display applies.
            _watchViewModel.SetVariableValue(VarName, VarValue);
        }

        private void OnRefreshValue()
        {
            _watchViewModel.RefreshVariable(this);
        }

        private bool canRefreshValue()
        {
            // A refresh needs a connected, running target and a non-empty, valid name. None of
            // these setters re-query the command, so UpdateCommandsUI must be called when they
            // change.
            if (_watchViewModel.IsConnected && _watchViewModel.IsRunning && IsValidVariable && !String.IsNullOrEmpty(VarName))
            {
                return true;
            }
            return false;
        }

        #endregion

        public bool ValueRecivedOK
        {
            get
            {
                return _ValueRecivedOK;
            }
            set
            {
                _ValueRecivedOK = value;
                RaisePropertyChanged("ValueRecivedOK");
            }
        }

        public void UpdateCommandsUI()
        {
            // The command buttons re-evaluate their enabled state only when this is called.
            CmdAutoCompleatEnterKey.RaiseCanExecuteChanged();
            CmdAcceptWatchValue.RaiseCanExecuteChanged();
            CmdRefreshValue.RaiseCanExecuteChanged();
        }

        public void OnWatchVariableChanged(WatchPair wp, WatchPairChangeType change)
        {
            // This is a flag test. Only a change that includes the Value bit highlights the row,
            // and any other change clears the highlight.
            if ((change & WatchPairChangeType.Value) != 0)
            {
                IsUpdated = true;
            }
            else
            {
                IsUpdated = false;
            }
            ValueRecivedOK = wp.IsValid;
            // This writes the pair's type back into the pair through the VarType setter and raises
            // VarType.
            VarType = wp.VariableType;
            // Empty error text gives a null tooltip, so no tooltip is shown.
            ValueTooltip = (string.IsNullOrEmpty(wp.Error)) ? null: wp.Error;
            RaisePropertyChanged("VarValue");
        }


        public void Dispose()
        {
            // This mirrors the unsubscription in the Variable setter. _variable itself is left
            // set.
            if (_variable != null)
            {
                _variable.OnWatchPairChanged -= _watchViewModel.OnWatchVariableChanged;
                _variable.OnWatchPairChanged -= OnWatchVariableChanged;
            }
        }
    }
}
