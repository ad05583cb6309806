/*
 * Holds five boolean flags for data binding, four named for delete and move actions and one for
 * model assignment, each setter storing its value and then raising PropertyChanged with that
 * property's name so bound listeners re-read it.
 */
using System.ComponentModel;

namespace SyreLio.ExperimentBaseTool.ViewModel
{
    public class ExperimentRibbonMetadata : INotifyPropertyChanged
    {
        private bool _canExecDelete;
        private bool _canExecDeleteAll;
        private bool _canExecMoveUp;
        private bool _canExecMoveDown;
        private bool _isModelAssigned;

        public bool CanExecDelete
        {
            get { return _canExecDelete; }
            set 
            {
                // The field is written before the event fires, so a handler reading CanExecDelete
                // sees the new value; the other setters follow the same order, and none skips the
                // event when the value is unchanged.
                _canExecDelete = value;
                OnPropertyChanged(nameof(CanExecDelete));
            }
        }

        public bool CanExecDeleteAll
        {
            get { return _canExecDeleteAll; }
            set
            {
                _canExecDeleteAll = value;
                OnPropertyChanged(nameof(CanExecDeleteAll));
            }
        }

        public bool CanExecMoveUp
        {
            get { return _canExecMoveUp; }
            set 
            {
                _canExecMoveUp = value; 
                OnPropertyChanged(nameof(CanExecMoveUp));
            }
        }

        public bool CanExecMoveDown
        {
            get { return _canExecMoveDown; }
            set 
            {
                _canExecMoveDown = value;
                OnPropertyChanged(nameof(CanExecMoveDown));
            }
        }

        public bool IsModelAssigned
        {
            get { return _isModelAssigned; }
            set 
            {
                _isModelAssigned = value;
                OnPropertyChanged(nameof(IsModelAssigned));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so outside code can also raise the event for any name it passes.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed on another thread after the null
            // check cannot leave the call below invoking null.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
