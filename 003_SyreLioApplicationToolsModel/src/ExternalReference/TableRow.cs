/*
 * Models one row of a position table whose master and slave positions are each written to a device
 * parameter named per row. Only the two position setters raise parameter changes; N raises only a
 * property change, and IsFirst is a plain flag with no notification.
 */
namespace SyreLio.ApplicationTools.Model.ExternalReference
{
    public class TableRow : ApplicationToolsBaseModel
    {
        private int _n;
        private int _masterPosition;
        private int _slavePosition;
        private string _paramNameMaster = "";
        private string _paramNameSlave = "";

        public bool IsFirst { get; set; }

        public int N
        {
            get { return _n; }
            set
            {
                if (_n != value)
                {
                    _n = value;
                    base.OnPropertyChanged("N");
                }
            }
        }

        public int MasterPosition
        {
            get { return _masterPosition; }
            set
            {
                if (_masterPosition != value)
                {
                    _masterPosition = value;
                    base.OnPropertyChanged("MasterPosition");
                    // The parameter code is read from ParamNameMaster when the change happens, so
                    // the name must be assigned before the position is edited, or the default
                    // empty name is sent; the same applies to the slave name.
                    base.OnParameterChanged(this.ParamNameMaster, _masterPosition);
                }
            }
        }

        public int SlavePosition
        {
            get { return _slavePosition; }
            set
            {
                if (_slavePosition != value)
                {
                    _slavePosition = value;
                    base.OnPropertyChanged("SlavePosition");
                    base.OnParameterChanged(this.ParamNameSlave, _slavePosition);
                }
            }
        }

        public string ParamNameMaster
        {
            get { return _paramNameMaster; }
            set { _paramNameMaster = value; }
        }

        public string ParamNameSlave
        {
            get { return _paramNameSlave; }
            set { _paramNameSlave = value; }
        }
    }
}
