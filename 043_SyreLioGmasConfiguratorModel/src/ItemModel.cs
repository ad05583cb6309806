/*
 * Holds the shared state of one parameter row: its label, the allowed minimum and maximum, and a
 * validity flag, each raising a change notice when set. Subclasses hold the actual value and call
 * OnParameterChanged whenever that value is set.
 */
using SyreLio.Core.Base;
namespace SyreLio.GmasConfigurator.Model
{
    public class ItemModel : ObservableObject
    {
        private string _label;
        private double _limitMinValue;
        private double _limitMaxValue;

        /// <summary>
        /// A row starts as valid until something sets it otherwise.
        /// </summary>
        private bool _isValid = true;

        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                RaisePropertyChanged("Label");
            }
        }

        public double LimitMinValue
        {
            get { return _limitMinValue; }
            set
            {
                _limitMinValue = value;
                RaisePropertyChanged("LimitMinValue");
            }
        }

        public double LimitMaxValue
        {
            get { return _limitMaxValue; }
            set
            {
                _limitMaxValue = value;
                RaisePropertyChanged("LimitMaxValue");
            }
        }

        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid = value;
                RaisePropertyChanged("IsValid");
            }
        }

        /// <summary>
        /// Raised when the row's value is set, so the page can send the whole array again.
        /// </summary>
        public event System.EventHandler ParameterChanged;

        /// <summary>
        /// The handler is copied to a local first, so a subscriber that detaches between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected void OnParameterChanged()
        {
            var handler = ParameterChanged;
            if (handler != null)
                handler(this, System.EventArgs.Empty);
        }

    }
}
