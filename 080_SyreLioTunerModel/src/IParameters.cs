/*
 * Contract for a tuning-parameter model. It holds filter lists for scheduling, velocity and
 * position, and the selected scheduling both as a VelocityDesignScheduling and as a ComboBoxItem.
 * It also holds the velocity and position controller gains, FF1 and FF2, and flags for loading and
 * filter-type updates.
 */
using System;
using System.Collections.ObjectModel;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.Model.AdvancedFilters;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.Tuner.Model
{
    public interface IParameters
    {
        ObservableCollection<IPropItem> SchedulingFiltersList { get; set; }
        ObservableCollection<IPropItem> VelocityFiltersList { get; set; }
        ObservableCollection<IPropItem> PositionFiltersList { get; set; }
        VelocityDesignScheduling  SelectedScheduling {get;set;}
        ComboBoxItem SelectedScheduling2 { get; set; }

        bool ParamChangingByLoading { get; set; }

        double VelocityControllerGain { get; set; }
        double VelocityControllerZero { get; set; }
        double PositionControllerGain { get; set; }
        float FF1 { get; set; }
        float FF2 { get; set; }

        bool UpdatingFilterType { get; set; }
        /// <summary>
        /// Receives a property name and a separate parameter name, with the new value passed as
        /// object.
        /// </summary>
        void OnModelPropertyChanged(String propName, String ParameterName, object value);
    }
}
