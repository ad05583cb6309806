/*
 * Holds one symbol's name, kind and array size for suggestion lists; setting Name, SymbolType or
 * ArraySize stores the value and then raises a property-change notification carrying that
 * property's name.
 */
using System;
using System.Diagnostics;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Interfaces;


namespace SyreLio.DriveProgramming.Debugger.SimpleIQDebugger
{
    /// <summary>
    /// Debugger windows show an instance by its name, kind and array size.
    /// </summary>
    [DebuggerDisplay("SymbolInfo ('{Name}', {SymbolType}, {ArraySize})")]
    public class SymbolInfo : ObservableObject, ISuggestionInfo
    {
        #region Ctor

        public SymbolInfo() { }
        #endregion

        #region Properties

        #region Name
        private string _name;
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
                // The string must match the property name exactly or listeners miss the change;
                // the notification fires even when the value is unchanged.
                RaisePropertyChanged("Name");
            }
        }
        #endregion

        #region SymbolType
        private SymbolType _Symboltype;
        public SymbolType SymbolType
        {
            get
            {
                return this._Symboltype;
            }
            set
            {
                this._Symboltype = value;
                RaisePropertyChanged("SymbolType");
            }
        }
        #endregion

        /// <summary>
        /// Returns SymbolType as its number, e.g. LocalVariable gives 2; no notification is raised
        /// for Type when SymbolType changes.
        /// </summary>
        public int Type
        {
            get
            {
                return (int)SymbolType;
            }
        }
        #region ArraySize
        private int _arraySize;
        public int ArraySize
        {
            get
            {
                return this._arraySize;
            }
            set
            {
                this._arraySize = value;
                RaisePropertyChanged("ArraySize");
            }
        }
        #endregion
        #endregion

        #region ISuggestionInfo Members
        /// <summary>
        /// An auto-property, so unlike the other properties it raises no change notification.
        /// </summary>
        public string HelpKey
        {
            get;
            set;
        }

        #endregion

    }
}
