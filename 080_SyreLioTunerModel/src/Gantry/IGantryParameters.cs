/*
 * Extends IParameters with a gantry filter list and the gantry velocity gain, position gain and
 * velocity zero.
 */
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using System.Collections.ObjectModel;

namespace SyreLio.Tuner.Model
{
    public interface IGantryParameters : IParameters
    {
        ObservableCollection<IPropItem> GantryFiltersList { get; set; }

        double GantryVelocityControllerGain { get; set; }

        double GantryPositionControllerGain { get; set; }

        double GantryVelocityControllerZero { get; set; }       
    }
}
