/*
 * Holds the collection of per-step results produced by an experiment run. Replacing the whole
 * collection raises PropertyChanged for ExperimentStepsResults, while adding or removing items
 * raises only the collection's own change events.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Recorder.Model;

namespace SyreLio.ExperimentBaseTool.Model
{
    public class ExperimentDataModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty collection, so readers get null only if null is assigned through the
        /// setter.
        /// </summary>
        private ObservableCollection<ExpStepResultModel> _experimentStepsResults = new ObservableCollection<ExpStepResultModel>();

        public ObservableCollection<ExpStepResultModel> ExperimentStepsResults
        {
            get
            {
                return _experimentStepsResults;
            }
            set
            {
                // A reference comparison: assigning the same collection instance again raises
                // nothing.
                if (_experimentStepsResults != value)
                {
                    _experimentStepsResults = value;
                    OnPropertyChanged("ExperimentStepsResults");
                }
            }
        }

        /// <summary>
        /// Occurs when the value of property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Trigger the property change event.
        /// </summary>
        /// <param name="name">The property name.</param>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

    }
}
