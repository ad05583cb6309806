/*
 * Code-behind for a view that shows an axis tool model's parameters in a grid, bound through an
 * explicitly set model.
 */
using System.Windows;

namespace SyreLio.View.Tools.Drive
{
    /// <summary>
    /// Interaction logic for AxisParametersToolView.xaml
    /// </summary>
    public partial class AxisParametersToolView
    {
        public AxisParametersToolView()
        {
            InitializeComponent();
        }

        private SyreLio.Tools.Model.MultiAxesMotion.AxisMotionBaseToolModel _innerToolModel;
        public SyreLio.Tools.Model.MultiAxesMotion.AxisMotionBaseToolModel InnerToolModel
        {
            get { return _innerToolModel; }
            // A null value falls back to the DataContext if it is an AxisMotionBaseToolModel,
            // otherwise null; either way the result becomes the parameter grid's DataContext.
            set { if (value == null)
                      _innerToolModel = DataContext as SyreLio.Tools.Model.MultiAxesMotion.AxisMotionBaseToolModel;
                  else _innerToolModel = value;
                  ParametersGrid.DataContext = _innerToolModel;
            }
        }
    }
}
