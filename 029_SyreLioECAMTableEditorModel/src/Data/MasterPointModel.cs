using System.ComponentModel;

namespace SyreLio.ECAMTableEditor.Model.Data
{
    /// <summary>
    /// One master position that several rows, of one table or of tables sharing their master
    /// points, can hold by reference. A change is announced to every holder.
    /// </summary>
    public class MasterPointModel : INotifyPropertyChanged
    {
        private double _position;

        public MasterPointModel(double position)
        {
            _position = position;
            OldPosition = position;
        }

        /// <summary>
        /// Setting the value it already holds announces nothing.
        /// </summary>
        public double Position
        {
            get { return _position; }
            set
            {
                if (_position != value)
                {
                    OldPosition = _position;
                    _position = value;
                    OnPropertyChanged("Position");
                }
            }
        }

        /// <summary>
        /// The position held before the last change, for holders that record an undo step when
        /// they hear of it.
        /// </summary>
        public double OldPosition { get; private set; }

        /// <summary>
        /// Set around changes made by the model itself, which holders do not record for undo.
        /// </summary>
        public bool IsInternalChange { get; set; }

        public override string ToString()
        {
            return _position.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
