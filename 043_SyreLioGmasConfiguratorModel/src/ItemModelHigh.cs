/*
 * A parameter row whose high value raises both a change notice and ParameterChanged on every set.
 */
namespace SyreLio.GmasConfigurator.Model
{
    public class ItemModelHigh : ItemModel
    {
        private double _value;


        public double ValueHigh
        {
            get { return _value; }
            set
            {
                _value = value;
                RaisePropertyChanged("ValueHigh");
                OnParameterChanged();
            }
        }
    }
}
