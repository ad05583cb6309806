/*
 * Describes one floating tool window: its minimum size and resize mode, the tool's model, a
 * floating model and a ribbon container built for the tool. The constructor sets Name from the
 * tool id and stores the floating model. It takes the given tool model or falls back to
 * ToolModelFactory, and only then builds FloatingRibbonContainerVM from the resolved model and the
 * id. Every property setter except Name raises PropertyChanged.
 */
using System.ComponentModel;
using SyreLio.Settings.Model;
using SyreLio.Tools.Model;

namespace SyreLio.Ribbons.ViewModel.FloatingTools
{
    public class FloatingToolVM : INotifyPropertyChanged
    {
        #region Input Properties

        /// <summary>
        /// With the height default below and CanResize, a new window starts with a 300 by 250
        /// minimum and can be resized.
        /// </summary>
        private double _minimumWidth = 300;

        public double MinimumWidth
        {
            get { return _minimumWidth; }
            set 
            { 
                _minimumWidth = value;
                OnPropertyChanged("MinimumWidth");
            }
        }

        private double _minimumHeight = 250;

        public double MinimumHeight
        {
            get { return _minimumHeight; }
            set
            {
                _minimumHeight = value;
                OnPropertyChanged("MinimumHeight");
            }
        }

        private System.Windows.ResizeMode _resizeMode = System.Windows.ResizeMode.CanResize;

        public System.Windows.ResizeMode ResizeMode
        {
            get { return _resizeMode; }
            set 
            { 
                _resizeMode = value;
                OnPropertyChanged("ResizeMode");
            }
        }
        #endregion

        #region Member Methods

        /// <summary>
        /// Called only from the constructor, where it copies the tool id into Name.
        /// </summary>
        private void InitializeFields(string toolName)
        {
            Name = toolName;
        }
        #endregion

        #region Member Proporties

        private IToolModel _toolModel;
        public IToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                _toolModel = value;
                OnPropertyChanged("ToolModel");
            }
        }

        private FloatingToolModel _floatingModel;
        public FloatingToolModel FloatingModel
        {
            get { return _floatingModel; }
            set
            {
                _floatingModel = value;
                OnPropertyChanged("FloatingModel");
            }
        }

        private string _text;

        public string Text
        {
            get { return _text; }
            set 
            { 
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        private FloatingRibbonContainerVM _ribbonContainer;

        public FloatingRibbonContainerVM RibbonContainer
        {
            get { return _ribbonContainer; }
            set
            {
                _ribbonContainer = value;
                OnPropertyChanged("RibbonContainer");
            }
        }

        /// <summary>
        /// An auto-property with no notification, so bindings do not see changes made after
        /// construction.
        /// </summary>
        public string Name { get; set; }
        
        #endregion

        #region Constructors

        public FloatingToolVM(string toolID, IToolModel toolModel, FloatingToolModel floatingModel)
        {
            InitializeFields(toolID);

            FloatingModel = floatingModel;
            // Passing null with an id makes the factory supply the model for that id. This must
            // run before the next statement, which hands ToolModel to the container.
            ToolModel = toolModel ?? ToolModelFactory.Instance.GetToolModel(toolID);

            // Built once here; assigning ToolModel later does not rebuild the container, which
            // keeps the model it was given.
            RibbonContainer = new FloatingRibbonContainerVM(ToolModel, toolID);
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The local copy keeps a handler removed between the null check and the call from
            // causing a null dereference.
            var propertyChanged = this.PropertyChanged;
            if (propertyChanged == null)
                return;
            propertyChanged(this, new PropertyChangedEventArgs(name));
        }
        # endregion
    }
}
