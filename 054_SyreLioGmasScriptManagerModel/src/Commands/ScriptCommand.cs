/*
 * Models one editable script command. It holds a comment flag, a cached display name, validity,
 * version text and support flags, and a list of property items. The command subscribes to each
 * item in that list and re-raises the items' value, array and validity changes as its own events,
 * passing itself as the source. UndoMode suppresses the comment-change and model-value
 * notifications that carry old values. Clone produces a detached copy with no subscribers and its
 * own re-registered copy of the property list.
 */
namespace SyreLio.GmasScriptManager.Model.Commands
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;

    using SyreLio.Communication.GMAS;
    using SyreLio.Communication.GMAS.GMASScriptManager;
    using SyreLio.Core.Base.Elements;
    using SyreLio.Core.Base.Prism;
    using SyreLio.Core.PropertyGrid.PropertyGridModels;
    using SyreLio.Core.UI.Selection;
    using SyreLio.Settings.Model;

    using Common.Logging;
    /// <summary>
    /// ScriptCommand is the base class for all other script commands
    /// </summary>
    [Serializable]
    public class ScriptCommand : NamedElement, IScriptCommandItem, ICloneable
    {
        /// <summary>
        /// Log this class
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(ScriptCommand));

        /// <summary>
        ///  Occurs when ScriptCommand_Changed 
        /// </summary>
        public  event EventHandler ScriptCommand_Changed;

        /// <summary>
        /// Internal handler for ScriptCommandUndoChanged 
        /// </summary>
        private ScriptCommandUndoChangedHandler _changedHandler;

        public event ScriptCommandUndoChangedHandler ScriptCommandUndoChanged
        {
            // The accessors keep the delegate in a private field rather than a field-like event,
            // so the class can test and invoke it directly and Clone can set it to null.
            add { this._changedHandler = (ScriptCommandUndoChangedHandler)Delegate.Combine(this._changedHandler, value); }
            remove { ScriptCommandUndoChangedHandler d = this._changedHandler; d = (ScriptCommandUndoChangedHandler)Delegate.Remove(d, value); this._changedHandler = d; }
        }

        private string _comment;
        /// <summary>
        /// The comment text; a change raises CommentChangeEvent before the new value is stored,
        /// then PropertyChanged.
        /// </summary>
        public string Comment
        {
            get { return _comment; }
            set
            {
                if (_comment != value)
                {
                    // The event fires while _comment still holds the old text, so handlers read
                    // the previous value. While UndoMode is true, the comment changes without
                    // raising CommentChangeEvent.
                    if (!UndoMode && _commentChange != null)
                        _commentChange(this);

                    _comment = value;
                    OnPropertyChanged("Comment");
                }
            }
        }
        /// <summary>
        /// When true, Comment changes and prop item model-value changes are applied without raising
        /// CommentChangeEvent or PropItemModelValueChangededEvent.
        /// </summary>
        private bool undoMode;
        public bool UndoMode
        {
            get { return undoMode; }
            set { undoMode = value; }
        }
        private  bool onLoad;
        public  bool OnLoad
        {
            get { return onLoad; }
            set { onLoad = value; }
        }

        /// <summary>
        /// Cached text built by RefreshDisplayName; null means it has not been built yet.
        /// </summary>
        protected string _displayName;

        public  string DisplayName
        {
            get { 
                // Lazy build on first read; afterwards the cache is only rebuilt when
                // RefreshDisplayName is called, for example from the IsCommented setter.
                if (_displayName == null)
                    RefreshDisplayName();
                return _displayName;
            }
        }

        
        /// <summary>
        /// Internal handler for IsCommentedChanged 
        /// </summary>
        private EventHandler _IsCommentedChangedHandler;
        public event EventHandler IsCommentedChangedEvent
        {
            add { this._IsCommentedChangedHandler = (EventHandler)Delegate.Combine(this._IsCommentedChangedHandler, value); }
            remove { EventHandler d = this._IsCommentedChangedHandler; d = (EventHandler)Delegate.Remove(d, value); this._IsCommentedChangedHandler = d; }
        }

        private bool _isCommented;
        /// <summary>
        /// Gets or sets the _isCommented
        /// </summary>
        public bool IsCommented
        {
            get
            {
                return _isCommented;
            }
            set
            {
                // Nothing happens when the value is unchanged. Otherwise the order is:
                // IsCommentedChangedEvent, PropertyChanged for IsCommented, then a display-name
                // rebuild, which raises PropertyChanged for DisplayName. For example, Name "Move"
                // becomes "//Move".
                if (this._isCommented != value)
                {
                    this._isCommented = value;

                    OnIsCommentedChangedEvent();
                    OnPropertyChanged("IsCommented");

                    RefreshDisplayName();
                }
            }
        }

        private  ObservableCollectionPropItem _propertyList = new ObservableCollectionPropItem();
        public  ObservableCollectionPropItem PropertyList
        {
            get { return _propertyList; }
            // The items of a property list are wired to this command's handlers.
            set
            {
                if (_propertyList != value)
                {
                    // Handlers are detached from the old list's items before the swap, so the old
                    // items no longer report to this command.
                    if (_propertyList != null)
                        UnregisterPropertyList();

                    _propertyList = value;
                    // Hooks the new list's items so their changes flow through this command's
                    // events.
                    RegisterPropertyList();
                    OnPropertyChanged("PropertyList");
                }
            }
        }

        /// <summary>
        /// EventHandler for ValidScriptCommandChanged 
        /// </summary>
        private EventHandler _ValidChangedHandler;
        public event EventHandler ValidScriptCommandChangedEvent
        {
            add { this._ValidChangedHandler = (EventHandler)Delegate.Combine(this._ValidChangedHandler, value); }
            remove { EventHandler d = this._ValidChangedHandler; d = (EventHandler)Delegate.Remove(d, value); this._ValidChangedHandler = d; }
        }

        /// <summary>
        /// Starts valid; it is recomputed from the property items whenever an AxisPropItem reports
        /// a validity change.
        /// </summary>
        private bool _isValid = true;
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsValid
        {
            get { return _isValid; }
            // Unlike the other setters, this raises ValidScriptCommandChangedEvent on every
            // assignment, even when the value does not change.
            set
            {
                _isValid = value;
                OnValidScriptCommandChanged();
            }
        }

        private string versionSupport;
        public string VersionSupport
        {
            get { return versionSupport; }
            set
            {
                 versionSupport = value;
                OnPropertyChanged("VersionSupport");
            }
        }
        private string versionName;
        public string VersionName
        {
            get { return versionName; }
            set
            {
                versionName = value;
                OnPropertyChanged("VersionName");
            }
        }

        
        /// <summary>
        /// The support flags default to true and raise PropertyChanged only when the value actually
        /// changes.
        /// </summary>
        private bool _supportCAN = true;
        public bool SupportCAN
        {
            get { return _supportCAN; }
            set { if (_supportCAN != value) { _supportCAN = value; OnPropertyChanged("SupportCAN"); } }
        }

        private bool _supportVirtual = true;
        public bool SupportVirtual
        {
            get { return _supportVirtual; }
            set { if (_supportVirtual != value) { _supportVirtual = value; OnPropertyChanged("SupportVirtual"); } }
        }
        private bool _supportNonGallerexDevice = true;
        public bool SupportNonGallerexDevice
        {
            get { return _supportNonGallerexDevice; }
            set { if (_supportNonGallerexDevice != value) { _supportNonGallerexDevice = value; OnPropertyChanged("SupportNonGallerexDevice"); } }
        }

        /// <summary>
        /// Subclasses may override this; the base version returns Name unchanged.
        /// </summary>
        public virtual string CommandTitle
        {
            get { return Name; }
        }
        private IScriptCommandHandler _createCommandHandler;
        public IScriptCommandHandler CreateCommandHandler
        {
            get { return _createCommandHandler; }
            set { _createCommandHandler = value; }
        }
        /// <summary>
        /// The base implementation only logs the display name; derived commands override it to do
        /// the real work against the runtime model.
        /// </summary>
        public virtual void Execute(GmasScriptRuntimeModel runtimeModel)
        {
            log.Debug(string.Format("Script command {0} Execute",this.DisplayName));
        }


        private CommentChange _commentChange;
        public event CommentChange CommentChangeEvent
        {
            add { this._commentChange = (CommentChange)Delegate.Combine(this._commentChange, value); }
            remove { CommentChange d = this._commentChange; d = (CommentChange)Delegate.Remove(d, value); this._commentChange = d; }
        }

        /// <summary>
        /// Carries the old value and the property name. It is raised from an item's
        /// PropItemModelValueChangedEvent and suppressed in UndoMode.
        /// </summary>
        private PropItemModelValueChanged _modelValueChanged;
        public event PropItemModelValueChanged PropItemModelValueChangededEvent
        {
            add { this._modelValueChanged = (PropItemModelValueChanged)Delegate.Combine(this._modelValueChanged, value); }
            remove { PropItemModelValueChanged d = this._modelValueChanged; d = (PropItemModelValueChanged)Delegate.Remove(d, value); this._modelValueChanged = d; }
        }

        /// <summary>
        /// Carries the new value and the property name. It is raised from an item's
        /// ValueChangedEvent and is not affected by UndoMode.
        /// </summary>
        private PropItemModelValueChanged _propItemModelValueChangedEvent;
        public event PropItemModelValueChanged PropItemModelValueChangedEvent
        {
            add { this._propItemModelValueChangedEvent = (PropItemModelValueChanged)Delegate.Combine(this._propItemModelValueChangedEvent, value); }
            remove { PropItemModelValueChanged d = this._propItemModelValueChangedEvent; d = (PropItemModelValueChanged)Delegate.Remove(d, value); this._propItemModelValueChangedEvent = d; }
        }

        private ArrayListPropItemChanged _arrayListPropItemChanged;
        public event ArrayListPropItemChanged ArrayListPropItemChangedHandler
        {
            add { this._arrayListPropItemChanged = (ArrayListPropItemChanged)Delegate.Combine(this._arrayListPropItemChanged, value); }
            remove { ArrayListPropItemChanged d = this._arrayListPropItemChanged; d = (ArrayListPropItemChanged)Delegate.Remove(d, value); this._arrayListPropItemChanged = d; }
        }

        /// <summary>
        /// Forwards an ArrayListPropItem change to this command's subscribers with the arguments
        /// unchanged.
        /// </summary>
        private void ScriptCommand_ArrayListPropItemChangedHandler(int index, ListItemModel oldListItemModel, Array Value, bool isBoolValue)
        {
            if (this._arrayListPropItemChanged != null)
            {
                _arrayListPropItemChanged(index, oldListItemModel, Value, isBoolValue);
            }
        }

        private ScriptArrayPropItemChanged _scriptArrayPropItemChangedHandler;
        public event ScriptArrayPropItemChanged ScriptArrayPropItemChangedHandler
        {
            add { this._scriptArrayPropItemChangedHandler = (ScriptArrayPropItemChanged)Delegate.Combine(this._scriptArrayPropItemChangedHandler, value); }
            remove { ScriptArrayPropItemChanged d = this._scriptArrayPropItemChangedHandler; d = (ScriptArrayPropItemChanged)Delegate.Remove(d, value); this._scriptArrayPropItemChangedHandler = d; }
        }

        /// <summary>
        /// Forwards an array item change and appends this command, so listeners know which command
        /// owns the item.
        /// </summary>
        private void ScriptCommand_ArrayPropItemChangedHandler(IPropItem propItem, int index, object oldValue, Array array)
        {
            if (this._scriptArrayPropItemChangedHandler != null)
            {
                _scriptArrayPropItemChangedHandler(propItem, index, oldValue, array, this);
            }
        }
        /// <summary>
        /// The undo-oriented notification is gated by UndoMode. The axis publication below is not
        /// gated, so it still happens during undo.
        /// </summary>
        private void property_PropItemModelValueChangededEvent(object sender, object oldValue, object newValue, string name)
        {
            if (!UndoMode && _modelValueChanged != null)
                _modelValueChanged(oldValue, name, this);

            //update axis changes
            if (this is IDependentCommand && sender is AxisPropItem && !((AxisPropItem)sender).IsAdditional)
            {
                // This is published only for dependent commands and non-additional axis items. It
                // goes through the global Messenger, so any subscriber in the application sees
                // which command's axis changed.
                Messenger.Instance.GetEvent<AxisPropItemChangedEvent>().Publish(new AxisPropItemChangedEventData(this, sender as AxisPropItem));
            }            
        }

        /// <summary>
        /// Called from each registered item's ValueChangedEvent; derived commands can override this
        /// to react to specific properties.
        /// </summary>
        protected virtual void PropertyValueChanged(object sender, EventArgs e)
        {
            if (this is IDependentCommand && sender is AxisPropItem && !((AxisPropItem)sender).IsAdditional)
            {
                var target = sender as AxisPropItem;
                (this as IDependentCommand).AxisTarget = (ScriptTargetModel)target.GetValue();
            }
            PropItemValueChangedEventArgs valueChangedEventArgs = e as PropItemValueChangedEventArgs;
            // Only PropItemValueChangedEventArgs carry a name and a new value; other event args
            // are ignored for forwarding.
            if (valueChangedEventArgs != null && _propItemModelValueChangedEvent != null)
            {
                _propItemModelValueChangedEvent((valueChangedEventArgs).NewValue, (valueChangedEventArgs).PropItemName, this);
            }
        }

        private void OnIsCommentedChangedEvent()
        {
            if (_IsCommentedChangedHandler != null)
                _IsCommentedChangedHandler(this, EventArgs.Empty);
        }

        private void ScriptCommand_IsValidChangedEvent(object sender, EventArgs e)
        {
            // One item's validity change triggers a full recheck of every item in the list.
            IsValid = SetIsValid();
        }

        /// <summary>
        /// Returns false at the first invalid item. An empty list yields true.
        /// </summary>
        private bool SetIsValid()
        {
            foreach (var item in PropertyList)
            {
                if (!item.IsValid)
                    return false;
            }
            return true; 
        }

        /// <summary>
        /// Mirror of RegisterPropertyList. Removing a handler that was never added leaves the
        /// delegate unchanged, so this is harmless on fresh items.
        /// </summary>
        private void UnregisterPropertyList()
        {
            foreach (var item in _propertyList)
            {
                item.ValueChangedEvent -= PropertyValueChanged;
                item.PropItemModelValueChangedEvent -= property_PropItemModelValueChangededEvent;

                // Only AxisPropItem validity is watched; other items' validity is read only when
                // SetIsValid runs.
                if (item is AxisPropItem)
                {
                    (item as AxisPropItem).IsValidChangedEvent -= ScriptCommand_IsValidChangedEvent;
                }
                // The else-if means an ArrayListPropItem gets only the list handler, even if it
                // also implements IArrayPropItem.
                if (item is ArrayListPropItem)
                    (item as ArrayListPropItem).ArrayListPropItemChangedHandler -= ScriptCommand_ArrayListPropItemChangedHandler;
                else if (item is IArrayPropItem)
                    ((item as IArrayPropItem)).ArrayPropItemChangedHandler -= ScriptCommand_ArrayPropItemChangedHandler;
            }
        }

        public void RegisterPropertyList()
        {
            // Detaching first keeps repeated calls from subscribing the same handler twice, which
            // would raise each event twice.
            UnregisterPropertyList();

            foreach (var item in _propertyList)
            {
                item.ValueChangedEvent += PropertyValueChanged;
                item.PropItemModelValueChangedEvent += property_PropItemModelValueChangededEvent;

                if (item is AxisPropItem)
                {
                    (item as AxisPropItem).IsValidChangedEvent += ScriptCommand_IsValidChangedEvent;
                }
                if (item is ArrayListPropItem)
                    (item as ArrayListPropItem).ArrayListPropItemChangedHandler += ScriptCommand_ArrayListPropItemChangedHandler;
                else if (item is IArrayPropItem)
                    ((item as IArrayPropItem)).ArrayPropItemChangedHandler += ScriptCommand_ArrayPropItemChangedHandler;
            }
        }

        /// <summary>
        /// Rebuilds the label in this order: "//" if commented, then the axis target name and a
        /// dot, then the type text or Name, then the junction counter. For example, a commented
        /// dependent command targeting "X" and named "Move" gives "//X.Move".
        /// </summary>
        protected void RefreshDisplayName()
        {
            _displayName = "";
            if (_isCommented)
                _displayName += "//";
            if (this is IDependentCommand && (this as IDependentCommand).AxisTarget != null)
                _displayName += ((this as IDependentCommand).AxisTarget).Name + ".";

            // LoopOnAxesCommand is tested before LoopCommand, so it gets its own resource text
            // even if it is also a LoopCommand.
            if (this is LoopOnAxesCommand)
            {
                _displayName += SyreLio.GmasScriptManager.Model.Properties.Resources.GmasCommand_LoopOnAxes_DisplayName;
            }
            else if (this is LoopCommand)
            {
                _displayName += SyreLio.GmasScriptManager.Model.Properties.Resources.GmasCommand_Loop_DisplayName;
            }
            else if (this is LabelCommand && ((LabelCommand)this).IsCounterInitialized)
            {
                ((LabelCommand)this).RefreshName();
                // RefreshName runs before Name is read, so an initialized label shows its
                // refreshed name.
                _displayName += Name;
            }
            else
            {
                _displayName += Name;
            }

            // The counter goes after a space, so Name "Junction" with counter 3 gives "Junction
            // 3".
            if (this is JunctionCommand)
                _displayName += " " + (this as JunctionCommand).CommandCounter;

            // Listeners bound to DisplayName are told every time, even if the rebuilt text equals
            // the old one.
            OnPropertyChanged("DisplayName");

        }

        public virtual object Clone()
        {
            // MemberwiseClone copies the delegate fields too. Without the nulling below, the clone
            // would notify the original's subscribers. Other reference fields, such as
            // CreateCommandHandler, still point to the same objects as the original.
            ScriptCommand clone = (ScriptCommand)this.MemberwiseClone();
            clone.propertyChanged = null;
            clone._modelValueChanged = null;
            clone._propItemModelValueChangedEvent = null;
            clone._arrayListPropItemChanged = null;
            clone._scriptArrayPropItemChangedHandler = null;
            clone._changedHandler = null;
            clone._commentChange = null;
            clone._ValidChangedHandler = null;
            clone._IsCommentedChangedHandler = null;
            // At this point clone._propertyList is the original's list. The setter's unregister
            // step removes delegates bound to the clone, which those items never held, so the
            // original's subscriptions stay. The copied list is then registered to the clone.
            clone.PropertyList = new ObservableCollectionPropItem(_propertyList.Clone());
            return clone;
        }

        private void OnValidScriptCommandChanged()
        {
            if (_ValidChangedHandler != null)
                _ValidChangedHandler(this, EventArgs.Empty);
        }

        private PropertyChangedEventHandler propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this.propertyChanged = (PropertyChangedEventHandler)Delegate.Combine(this.propertyChanged, value); }
            remove { PropertyChangedEventHandler d = this.propertyChanged; d = (PropertyChangedEventHandler)Delegate.Remove(d, value); this.propertyChanged = d; }
        }
        protected void OnPropertyChanged(string name)
        {
            // An exception from a subscriber is logged and swallowed, so the calling setter
            // completes. Subscribers after the failing one in the invocation list are not called
            // for that notification.
            try
            {
                if (propertyChanged != null)
                    propertyChanged(this, new PropertyChangedEventArgs(name));
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Exception in OnPropertyChanged({0})", name), ex);
            }
        }


        public string ID { get; set; }
    }
}
