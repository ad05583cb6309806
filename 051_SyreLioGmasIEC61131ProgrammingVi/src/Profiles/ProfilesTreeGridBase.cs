/*
 * Forms the common base for profile tree rows: each row has a name, title, tool tip, string value,
 * description and read-only flag, and each of these raises a property change event when set. Three
 * commands are wired in the constructor to virtual Can and On methods whose defaults are disabled
 * and empty, so a subclass turns a command on by overriding both. Subclasses must also implement
 * Clear.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SyreLio.Core.Base.Elements;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Profiles
{
    public abstract class ProfilesTreeGridBase : NamedElement, IValueOwner, INotifyPropertyChanged
    {
        #region ctors & vars

        /// <summary>
        /// Protected so subclasses can set the value without raising a change event; the
        /// three-argument constructor writes it this way.
        /// </summary>
        protected string _value;

        private RelayCommand _addVariableCommand;
        private RelayCommand _removeVariableCommand;
        private RelayCommand _removeAllVariablesCommand;

        private bool _isReadOnly;
        private string _title;
        private string _description;
        private string _toolTip;

        /// <summary>
        /// CTOR.
        /// </summary>
        /// <param name="name">Element name</param>
        protected ProfilesTreeGridBase(string name)
        {
            // Title and ToolTip both start as the name, and rows start read-only, so a subclass
            // must clear IsReadOnly to allow editing. These setters already call the virtual
            // OnPropertyChanged before any subclass constructor body runs.
            this.Name = name;
            this.Title = name;
            this.ToolTip = name;
            this.IsReadOnly = true;

            // Delegates built from the virtual method groups call the most derived override, so
            // subclasses do not need to rebuild the commands.
            this.InitCommands();
        }

        /// <summary>
        /// CTOR.
        /// </summary>
        /// <param name="name">Element name</param>
        /// <param name="value">Element value as string</param>
        /// <param name="description">Element description</param>
        protected ProfilesTreeGridBase(string name, string value, string description)
            : this(name)
        {
            // Written to the field rather than through Value, so no change event is raised; no
            // handler can be attached to this object during construction anyway.
            this._value = value;
            this.Description = description;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets/sets Title.
        /// </summary>
        public string Title
        {
            get { return this._title; }
            set
            {
                this._title = value;
                this.OnPropertyChanged("Title");
            }
        }

        public string Value
        {
            get { return this._value; }
            set
            {
                this._value = value;
                this.OnPropertyChanged("Value");
            }
        }

        public string Description
        {
            get { return this._description; }
            set
            {
                this._description = value;
                this.OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Gets/sets Tooltip
        /// </summary>
        public string ToolTip
        {
            get { return this._toolTip; }
            set
            {
                this._toolTip = value;
                this.OnPropertyChanged("ToolTip");
            }
        }

        /// <summary>
        /// Gets/sets IsReadOnlY value
        /// </summary>
        public bool IsReadOnly
        {
            get { return this._isReadOnly; }
            set
            {
                this._isReadOnly = value;
                this.OnPropertyChanged("IsReadOnly");
            }
        }

        #endregion

        #region commands

        public GalaSoft.MvvmLight.Command.RelayCommand AddVariableCommand
        {
            get { return this._addVariableCommand; }
            set
            {
                this._addVariableCommand = value;
                this.OnPropertyChanged("AddVariableCommand");
            }
        }

        public RelayCommand RemoveVariableCommand
        {
            get { return this._removeVariableCommand; }
            set
            {
                this._removeVariableCommand = value;
                this.OnPropertyChanged("RemoveVariableCommand");
            }
        }

        public RelayCommand RemoveAllVariablesCommand
        {
            get { return this._removeAllVariablesCommand; }
            set
            {
                this._removeAllVariablesCommand = value;
                this.OnPropertyChanged("RemoveAllVariablesCommand");
            }
        }

        protected void InitCommands()
        {
            this.AddVariableCommand =
                new RelayCommand(this.OnAddVariable,
                                 this.CanAddVariable);
            this.RemoveVariableCommand =
                new RelayCommand(this.OnRemoveVariable,
                                 this.CanRemoveVariable);
            this.RemoveAllVariablesCommand =
                new RelayCommand(this.OnRemoveAllVariables,
                                 this.CanRemoveAllVariables);
        }

        protected virtual void OnAddVariable()
        {
        }

        /// <summary>
        /// Returning false keeps AddVariableCommand disabled on rows that do not override this; the
        /// other two Can methods default the same way.
        /// </summary>
        protected virtual bool CanAddVariable()
        {
            return false;
        }

        protected virtual void OnRemoveVariable()
        {
        }

        protected virtual bool CanRemoveVariable()
        {
            return false;
        }

        protected virtual void OnRemoveAllVariables()
        {
        }

        protected virtual bool CanRemoveAllVariables()
        {
            return false;
        }

        /// <summary>
        /// Throws if any command property has been set to null after construction, because each
        /// command is called without a check.
        /// </summary>
        public void RaiseCommandsCanExecute()
        {
            this.AddVariableCommand.RaiseCanExecuteChanged();
            this.RemoveVariableCommand.RaiseCanExecuteChanged();
            this.RemoveAllVariablesCommand.RaiseCanExecuteChanged();
        }


        #endregion

        #region HELPER METHODS

        /// <summary>
        /// Clear content.
        /// </summary>
        public abstract void Clear();
        
        #endregion

        #region Events

        /// <summary>
        /// The new modifier hides an inherited member named PropertyChanged. OnPropertyChanged
        /// raises only this event, and because the class lists INotifyPropertyChanged itself,
        /// interface subscribers such as WPF bindings attach to this event.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The local copy keeps a handler removed between the check and the call from causing a
            // null invocation.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
