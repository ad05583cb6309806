using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Interfaces;
using SyreLio.Core.UI.WPF;
using SyreLio.Controller.Command;

namespace SyreLio.View.Model.Toolbar
{
    /// <summary>
    /// Base view model for toolbar items, holding the text, tooltip, icon, visibility and UI
    /// contexts that the view binds to. Its setters raise PropertyChanged through ObservableObject,
    /// so bound controls update. Text, ToolTip, UseResources and IsVisible notify only when the
    /// value really changes. IconPath and UiContexts notify on every assignment. UseResources and
    /// IsVisible start as true, and the constructor gives UiContexts an empty list.
    /// </summary>
    public class ToolbarItemVM : ObservableObject
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ToolbarItemVM));

        private string _text;
        private string _tooltip;
        private bool _useResources = true;
        private string _iconPath;
        private bool _isVisible = true;
        private List<string> _UiContexts;
        /// <summary>
        /// Protected so subclasses can set it; SubToolModelID only exposes it read-only and raises
        /// no notification.
        /// </summary>
        protected string _subToolModelID;
        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    RaisePropertyChanged("Text");
                }
            }
        }

        /// <summary>
        /// Virtual so ToolbarButtonVM can route it through a dynamic tooltip provider.
        /// </summary>
        public virtual string ToolTip
        {
            get { return _tooltip; }
            set
            {
                if (_tooltip != value)
                {
                    _tooltip = value;
                    RaisePropertyChanged("ToolTip");
                }
            }
        }

        public bool UseResources
        {
            get { return _useResources; }
            set
            {
                if (_useResources != value)
                {
                    _useResources = value;
                    RaisePropertyChanged("UseResources");
                }
            }
        }

        public string IconPath
        {
            get { return _iconPath; }
            set
            {
                // No equality check here, so assigning the same path still raises IconPath.
                _iconPath = value;
                RaisePropertyChanged("IconPath");
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    RaisePropertyChanged("IsVisible");
                }
            }
        }

        /// <summary>
        /// Gets or sets the UiContexts - this is used for example in the designer or to acess different tools
        /// </summary>
        public List<string> UiContexts
        {
            get { return _UiContexts; }
            set
            {
                // The list is replaced by reference and notifies on every set; adding to or
                // removing from the existing list raises nothing.
                _UiContexts = value;
                RaisePropertyChanged("UiContexts");
            }
        }

        public string SubToolModelID { get { return _subToolModelID; } }

        public ToolbarItemVM()
        {
            // Goes through the setter, so a notification is raised during construction and the
            // list is never null unless a caller assigns null.
            UiContexts = new List<string>();
        }
    }
}
