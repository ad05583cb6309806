using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
namespace SyreLio.ExperimentBaseTool.Model
{
    /// <summary>
    /// Result of calculated experiment step
    /// </summary>
    public class ExpStepResultModel : INotifyPropertyChanged
    {
        #region Members
        /// <summary>
        /// Experiment step model
        /// </summary>
        private ExpStepModel _expStepModel;

        /// <summary>
        /// State of StepResult
        /// </summary>
        private TestProcessState _testProcessState;

        /// <summary>
        /// Pass percent from all compare Models while data is processing
        /// </summary>
        private double? _passPercent;
        #endregion

        #region Properties

        /// <summary>
        /// Experiment step model
        /// </summary>
        public ExpStepModel ExpStepModel
        {
            get { return _expStepModel; }
            set
            {
                if (_expStepModel != value)
                {
                    // Compared by reference, so assigning a clone with equal values still raises
                    // PropertyChanged.
                    _expStepModel = value;
                    this.OnPropertyChanged("ExpStepModel");
                }
            }
        }

        /// <summary>
        /// State of StepResult
        /// </summary>
        public TestProcessState TestProcessState
        {
            get { return _testProcessState; }
            set
            {
                if (_testProcessState != value)
                {
                    _testProcessState = value;
                    this.OnPropertyChanged("TestProcessState");
                }
            }
        }

        /// <summary>
        /// Pass percent from all compare Models while data is processing
        /// </summary>
        public double? PassPercent
        {
            get { return _passPercent; }
            set
            {
                // Lifted nullable comparison: null to null raises nothing, null to a number
                // raises, and NaN never equals itself, so assigning NaN always raises.
                if (_passPercent != value)
                {
                    _passPercent = value;
                    this.OnPropertyChanged("PassPercent");
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

    }
}
