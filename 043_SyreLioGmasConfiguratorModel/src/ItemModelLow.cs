/*
 * A parameter row whose low value raises both a change notice and ParameterChanged on every set.
 */
namespace SyreLio.GmasConfigurator.Model
{
    public class ItemModelLow : ItemModel
    {
        private double _value;

        public double ValueLow
        {
            get { return _value; }
            set
            {
                _value = value;
                RaisePropertyChanged("ValueLow");
                OnParameterChanged();
            }
        }
    }
}
