/*
 * Pairs an identified velocity plant with a list of frequency items; only replacing the list
 * instance raises PropertyChanged.
 */
using System.ComponentModel;
using SyreLio.Core.UI.NotifyDirty;
using SyreLio.Tuner.A.AG;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    public class VelocityPlantWithFrequencyList : INotifyPropertyChanged
    {

        #region Members
        private NotifyDirtyCollection<FrequencyItem> _frequencyList;
        #endregion
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// An auto-property: assigning a new plant raises no notification, so bound views do not
        /// refresh on this change.
        /// </summary>
        public VelocityPlantIdentWrapper Plant { get; set; }
        /// <summary>
        /// Starts null. The collection's own dirty events are not subscribed here, so edits inside
        /// the list do not surface through this object.
        /// </summary>
        public NotifyDirtyCollection<FrequencyItem> FrequencyList
        {
            get
            {
                return _frequencyList;
            }
            set
            {
                if (_frequencyList != value)
                {
                    _frequencyList = value;
                    OnPropertyChanged("FrequencyList");
                }
            }
        }
        #endregion

        #region Methods

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
