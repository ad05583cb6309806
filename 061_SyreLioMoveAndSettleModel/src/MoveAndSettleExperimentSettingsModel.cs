/*
 * Settings for a move-and-settle experiment: the targets to test, the list of single-test models,
 * and whether tests are recorded. Both collections start empty and non-null. Replacing a whole
 * collection raises a property change on this model, while adding or removing items raises only
 * the collection's own change events.
 */
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.Target.Model;
using System.Collections.ObjectModel;

namespace SyreLio.MoveAndSettle.Model
{
    public class MoveAndSettleExperimentSettingsModel : ExperimentSettingsModel
    {
        private ObservableCollection<ITargetModel> testedTargets = new ObservableCollection<ITargetModel>();
        private ObservableCollection<ISingleTestModel> testModelsList = new ObservableCollection<ISingleTestModel>();

        public MoveAndSettleExperimentSettingsModel()
        {
        }

        public ObservableCollection<ITargetModel> TestedTargets
        {
            get { return testedTargets; }
            set
            {
                // Compares by reference, so assigning the same instance does not notify. Null is
                // accepted and replaces the collection.
                if (testedTargets != value)
                {
                    testedTargets = value;
                    OnPropertyChanged(nameof(TestedTargets));
                }
            }
        }

        public ObservableCollection<ISingleTestModel> TestModelsList
        {
            get
            {
                return testModelsList;
            }

            set
            {
                if (testModelsList != value)
                {
                    testModelsList = value;
                    OnPropertyChanged(nameof(TestModelsList));
                }
            }
        }

        /// <summary>
        /// Recording is on unless it is turned off.
        /// </summary>
        private bool _recordTests = true;
        public bool RecordTests
        {
            get
            {
                return _recordTests;
            }

            set
            {
                if (_recordTests != value)
                {
                    _recordTests = value;
                    OnPropertyChanged(nameof(RecordTests));
                }
            }
        }

    }
}
