/*
 * Wraps one AutoTuningStageEnum value for display and binding. Stage raises a change notification
 * only when its value really changes, and ToString returns the enum name so the stage shows by
 * name.
 */
using SyreLio.Tools.Model;

namespace SyreLio.Tuner.Model.AutoTuning
{
    public class StageModel : StageModelBase
    {
        #region Fileds

        private AutoTuningStageEnum _stage;

        #endregion Fileds

        #region Properties

        public AutoTuningStageEnum Stage
        {
            get { return _stage; }
            set
            {
                if (_stage != value)
                {
                    _stage = value;
                    // The string must match the property name exactly, or bound views will not
                    // refresh.
                    OnPropertyChanged("Stage");
                }
            }
        }

        #endregion Properties

        #region C'tors

        public StageModel()
        {
        }

        /// <summary>
        /// The parameterless constructor leaves Stage at the enum's zero value.
        /// </summary>
        public StageModel(AutoTuningStageEnum stage)
        {
            Stage = stage;
        }
        #endregion C'tors

        #region Methods

        public override string ToString()
        {
            return Stage.ToString();
        }

        #endregion Methods
    }
}
