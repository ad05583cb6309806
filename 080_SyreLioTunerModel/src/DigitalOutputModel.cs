using System.ComponentModel;

namespace SyreLio.Tuner.Model
{
    /// <summary>
    /// One digital output row: its number, logic level and functional behavior.
    /// </summary>
    public class DigitalOutputModel : INotifyPropertyChanged
    {
        private IOEnums.LogicLevel _logicLevel;
        private OutputFunctionalBehavior _outputFunctionalBehavior;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The output's number, as the drive's OL[n] and GO[n] parameters index it.
        /// </summary>
        public int OutputNumber { get; set; }

        /// <summary>
        /// The combo items (levels, behaviors and their icons) the row offers.
        /// </summary>
        public IOComboItemsModel ComboItemsModel { get; set; }

        public IOEnums.LogicLevel LogicLevel
        {
            get { return _logicLevel; }
            set
            {
                _logicLevel = value;
                OnPropertyChanged("LogicLevel");
            }
        }

        public OutputFunctionalBehavior OutputFunctionalBehavior
        {
            get { return _outputFunctionalBehavior; }
            set
            {
                _outputFunctionalBehavior = value;
                OnPropertyChanged("OutputFunctionalBehavior");
            }
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
