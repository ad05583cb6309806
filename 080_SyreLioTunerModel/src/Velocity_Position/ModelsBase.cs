/*
 * Declares event data that gives listeners the frequency list as it stood before a change, and a
 * model that maps filter types to their default float parameters.
 */
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.A.AB;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    public class FrequencyListChangedEventArgs : EventArgs
    {
        public ObservableCollection<FrequencyItem> OldList { get; private set; }
        public FrequencyListChangedEventArgs(ObservableCollection<FrequencyItem> oldList)
        {
            OldList = oldList;
        }
    }

    public class VelocityPositionModel
    {
        public Dictionary<FilterType, List<float>> DefaultParameters { get; private set; }

    }
}
