/*
 * Holds two bindable display settings for gantry pages on top of the recorder page model. One is
 * whether a Bode chart is shown, which starts as true; the other is which velocity/position plot
 * type is selected.
 */
using SyreLio.Core.Model;
using SyreLio.Core.Base.Utils;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.Tuner.Model.Gantry
{
    public class GantryBaseModel : BaseWithRecorderPageModel
    {
        private VelocityPositionPlotType _plotType;
        private bool _bodeChart = true;

        public bool BodeChart
        {
            get
            {
                return _bodeChart;
            }
            set
            {
                // The notification is raised only when the value really changes, so bound views do
                // not refresh when the same value is written again; PlotType works the same way.
                if (_bodeChart != value)
                {
                    _bodeChart = value;
                    OnPropertyChanged("BodeChart");
                }
            }
        }

        public VelocityPositionPlotType PlotType
        {
            get
            {
                return _plotType;
            }

            set
            {
                if (_plotType != value)
                {
                    _plotType = value;
                    OnPropertyChanged("PlotType");
                }
            }
        }
    }
}
