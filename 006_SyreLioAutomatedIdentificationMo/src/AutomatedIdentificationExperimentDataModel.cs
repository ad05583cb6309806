/*
 * Extends the base experiment data model with one bindable view over the flattened base targets.
 * Its setter raises a change notice on every assignment, even when the same view is set again.
 */
using System.ComponentModel;
using SyreLio.ExperimentBaseTool.Model;

namespace SyreLio.AutomatedIdentification.Model
{
    public class AutomatedIdentificationExperimentDataModel : ExperimentDataModel
    {
        ICollectionView _flatBaseTargetsView;
        public ICollectionView FlatBaseTargetsView
        {
            get { return _flatBaseTargetsView; }
            set
            {
                _flatBaseTargetsView = value;
                OnPropertyChanged("FlatBaseTargetsView");
            }
        }

        #region ctor!
        public AutomatedIdentificationExperimentDataModel() { }
        #endregion
    }
}
