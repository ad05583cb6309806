using SyreLio.Tuner.A.AC;
using System.Collections.Generic;

namespace SyreLio.Tuner.Model.CurrentLoop
{
    /// <summary>
    /// Implements the data model for the Current loop tuner
    /// </summary>
    public abstract class CurrentPlantIdentModel : CurrentPlantBaseModel
    {
        #region Private fields and Properties 

        /// <summary>
        /// Stays null until a derived class assigns it through the protected setter.
        /// </summary>
        private CurrentIdentModel _identData = null;

        /// <summary>
        /// Null until assigned by a derived class or through CurrentPlantIdents; callers must
        /// handle the null case.
        /// </summary>
        protected List<CurrentPlantIdentClass> currentPlantIdents = null;

        public int[] CurrentExpExcitation;

        public bool[] IdentifiedPhases { get; set; }

        /// <summary>
        /// These bounds are set only by derived classes, and they stay at zero until Init or a
        /// derived constructor assigns them.
        /// </summary>
        public int FrequencyArrayCapacity { get; protected set; }

        public double MinFrequency { get; protected set; }

        public double MaxFrequency { get; protected set; }

        public int MainExperimentCapacity { get; protected set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Provides access to the Drive's class to be made by the current loop design
        /// </summary>
        public CurrentIdentModel IdentData
        {
            get
            {
                return _identData;
            }
            protected set
            {
                _identData = value;
            }
        }

        public List<CurrentPlantIdentClass> CurrentPlantIdents {get { return currentPlantIdents; } 
                                                                set { currentPlantIdents = value; } }

        #endregion

        /// <summary>
        /// Init procedure for new experiment
        /// </summary>
        public abstract bool Init(int expNumber, double currentMinLevel);
     
    }

}
