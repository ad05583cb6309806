/*
 * Shares velocity identification state across the tuner: the list of identified plants, plus two
 * events. One event signals that a plant changed, the other that an experiment finished, carrying
 * its outcome and new plant. The plant-changed event is raised through DispatchService.Invoke,
 * while experiment completion is raised directly on the calling thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using SyreLio.Core.Base.Threading;
using SyreLio.Tuner.A.AG;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    public class VelocityGeneralDataModel : INotifyPropertyChanged
    {
        #region Events

        public event EventHandler VelocityPlantChangedEvent;
        public event EventHandler<VelocityExperimentCompletedEventArgs> ExperimentCompletedEvent;
        #endregion

        #region Properties

        /// <summary>
        /// Notification happens only when a different list instance is assigned. Adding or removing
        /// items in the current list raises nothing.
        /// </summary>
        public List<VelocityPlantIdentWrapper> VelocityPlantIdents
        {
            get
            {
                return _VelocityPlantIdents;
            }
            set
            {
                if (_VelocityPlantIdents != value)
                {
                    _VelocityPlantIdents = value;
                    OnPropertyChanged("VelocityPlantIdents");
                }
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Starts as an empty list, so readers need not null-check unless someone assigns null.
        /// </summary>
        private List<VelocityPlantIdentWrapper> _VelocityPlantIdents = new List<VelocityPlantIdentWrapper>();
        #endregion

        #region Methods
        public void OnVelocityPlantChanged()
        {
            // The null check runs inside the delegate, so it reads the handler list as it is when
            // DispatchService runs the delegate, not when this method was called.
            DispatchService.Invoke(() =>
            {
                if (VelocityPlantChangedEvent != null)
                {
                    VelocityPlantChangedEvent(this, EventArgs.Empty);
                }
            });
        }

        public void OnVelocityExperimentCompleted(bool completedSuccessfully, VelocityPlantIdentWrapper newPlant)
        {
            // Callers without warning information use this overload, which reports
            // CompletedWithWarnings as false.
            OnVelocityExperimentCompleted(false,completedSuccessfully, newPlant);
        } 

        /// <summary>
        /// Call this function once experiment completed.
        /// </summary>
        /// <param name="completedWithWarnings">Indicates whether warnings occurred in experiment</param>
        /// <param name="completedSuccessfully">indicates if experiment completed successfully</param>
        public void OnVelocityExperimentCompleted(bool completedWithWarnings, bool completedSuccessfully, VelocityPlantIdentWrapper newPlant)
        {
            // With no subscribers, the outcome and new plant are dropped. Nothing is stored on
            // this model, and VelocityPlantIdents is not updated here.
            if (ExperimentCompletedEvent != null)
            {
                ExperimentCompletedEvent(this, new VelocityExperimentCompletedEventArgs()
                {
                    NewPlant = newPlant,
                    CompletedSuccessfully = completedSuccessfully,
                    CompletedWithWarnings = completedWithWarnings
                });
            }
        }
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
