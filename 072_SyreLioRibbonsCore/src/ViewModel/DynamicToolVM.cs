using System;
using System.ComponentModel;
using SyreLio.Core.Model;
using SyreLio.Tools.Model;

namespace SyreLio.Ribbons.Core.ViewModel
{
    /// <summary>
    /// View model of a tool's panel (a group box) inside a tools ribbon tab. The panel's view is
    /// created from ViewType; a target panel is added to it while ShowTargetPanel is set.
    /// </summary>
    public abstract class DynamicToolVM : INotifyPropertyChanged, IHelpService
    {
        #region Fields

        private IToolModel _toolModel;
        private bool _isInFloating;
        private bool _showTargetPanel;
        private TargetSelectionVM _targetSelection = new TargetSelectionVM();

        #endregion

        #region Properties

        /// <summary>
        /// Name of the panel.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Name of the tool the panel serves.
        /// </summary>
        public string ToolName { get; set; }

        /// <summary>
        /// Type of the view (a UserControl) that holds the panel's group box.
        /// </summary>
        public Type ViewType { get; set; }

        /// <summary>
        /// The tool the panel serves. A new model also goes to the target selection.
        /// </summary>
        public virtual IToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                OnToolModelChanging();
                _toolModel = value;
                if (TargetSelection != null)
                {
                    TargetSelection.ToolModel = value;
                }
                OnToolModelChanged();
                OnPropertyChanged("ToolModel");
            }
        }

        /// <summary>
        /// The panel is shown in a floating tool window.
        /// </summary>
        public bool IsInFloating
        {
            get { return _isInFloating; }
            set
            {
                _isInFloating = value;
                OnIsInFloatingSet();
                OnPropertyChanged("IsInFloating");
            }
        }

        public bool ShowTargetPanel
        {
            get { return _showTargetPanel; }
            set
            {
                _showTargetPanel = value;
                OnPropertyChanged("ShowTargetPanel");
            }
        }

        /// <summary>
        /// Target selection of the tool, shown in the target panel.
        /// </summary>
        public TargetSelectionVM TargetSelection
        {
            get { return _targetSelection; }
            set
            {
                _targetSelection = value;
                OnPropertyChanged("TargetSelection");
            }
        }

        /// <summary>
        /// Key for Help system; null where the panel has no help topic.
        /// </summary>
        public virtual string HelpKey
        {
            get { return null; }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Called before ToolModel takes a new model.
        /// </summary>
        protected virtual void OnToolModelChanging()
        {
        }

        /// <summary>
        /// Called after ToolModel took a new model.
        /// </summary>
        protected virtual void OnToolModelChanged()
        {
        }

        /// <summary>
        /// Called after IsInFloating is set.
        /// </summary>
        protected virtual void OnIsInFloatingSet()
        {
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
