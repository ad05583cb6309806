using SyreLio.Core.UI.WPF.ValidationRules;
using SyreLio.ErrorMapping.Model.Properties;
using SyreLio.Target.Model;

namespace SyreLio.ErrorMapping.Model.Editing
{
    /// <summary>
    /// Table model whose start and end positions are validated against a modulo range, and which
    /// holds the name of the selected target axis.
    /// </summary>
    public class GmasErrorDimensionTableModel : ErrorTableModel
    {
        /// <summary>
        /// Identifies whether the fields that govern the modulo attributes of the model are changed from within the class or from the outside.     
        /// <remarks>In case of error visualization only, the attributes will be read from the file so the changes will be allowed from the outside.</remarks>
        /// </summary>
        public bool IgnoreChanges;

        private double _moduloLow = double.MinValue;
        private double _moduloHigh = double.MaxValue;
        private string _targetAxisName;

        /// <summary>
        /// StartPosition must be at least ModuloLow; the bound is read from that property by name.
        /// </summary>
        [DynamicRange("ModuloLow", double.MaxValue, CustomErrorMessageSet = true,
            ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "ModuloErrorMessage")]
        public override double StartPosition
        {
            get { return base.StartPosition; }
            set { base.StartPosition = value; }
        }

        /// <summary>
        /// EndPosition must be at most ModuloHigh; with the default MaxValue there is in effect no
        /// limit.
        /// </summary>
        [DynamicRange(double.MinValue, "ModuloHigh", CustomErrorMessageSet = true,
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = "ModuloErrorMessage")]
        public override double EndPosition
        {
            get { return base.EndPosition; }
            set { base.EndPosition = value; }
        }

        public double ModuloLow
        {
            get { return _moduloLow; }
            set
            {
                _moduloLow = value;
                OnPropertyChanged("ModuloLow");
                // StartPosition is notified again so its range rule is re-evaluated against the
                // new low bound.
                OnPropertyChanged("StartPosition");
            }
        }

        public double ModuloHigh
        {
            get { return _moduloHigh; }
            set
            {
                _moduloHigh = value;
                OnPropertyChanged("ModuloHigh");
                // EndPosition is notified so validation picks up the new high bound.
                OnPropertyChanged("EndPosition");
            }
        }

        /// <summary>
        /// Name of selected target axis.
        /// </summary>
        public string TargetAxisName
        {
            get
            {
                return _targetAxisName;
            }
            set
            {
                // While IgnoreChanges is set, assignments are dropped silently; equal names raise
                // no notification.
                if ((IgnoreChanges == false) && (_targetAxisName != value))
                {
                    _targetAxisName = value;
                    OnPropertyChanged("TargetAxisName");
                    OnParameterChanged("TargetAxisName", _targetAxisName);
                }
            }
        }

        /// <summary>
        /// Sets the selected target axis.
        /// </summary>
        /// <param name="SelectedAxis">Selected axis.</param>
        public void SetTargetAxis( TargetModel SelectedAxis)
        {
            // A null axis clears the name, which is still subject to IgnoreChanges.
            this.TargetAxisName = ( SelectedAxis == null) ? null : SelectedAxis.Name;
        }
    }
}
