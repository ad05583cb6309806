/*
 * A bindable table row that holds one numeric parameter. Setting RowIndex derives FieldAngle and
 * the command name. Changing Param raises a PropertyChanged notification and then ParameterChanged
 * with that name and the new value.
 */
using System.ComponentModel;
using SyreLio.Tuner.CurrentPageModel.Model;

namespace SyreLio.ApplicationTools.Model.CoggingCompensation
{
    public class TableRow:INotifyPropertyChanged
    {
        private int _rowIndex;

        public int RowIndex
        {
            get { return _rowIndex; }
            set
            {
                _rowIndex = value;
                // The angle grows by 2 per row from 0 at row 1, so row 4 gives (4 - 1) * 2 = 6.
                FieldAngle = (value - 1) * 2;
                OnPropertyChanged("RowIndex");
            }
        }
        private double _param;

        public double Param
        {
            get { return _param; }
            set
            {
                // Assigning an equal value raises neither event, so no duplicate command is sent.
                if (_param != value)
                {
                    _param = value;
                    OnPropertyChanged("Param");
                    // The name comes from the current RowIndex, so the index must be set first;
                    // row 3 sends "NT[3]".
                    OnParameterChanged(ParamCommand, _param);
                }
            }
        }

        public string ParamCommand
        {
            get { return string.Format("NT[{0}]", RowIndex); }
        }

        private int _fieldAngle;

        public int FieldAngle
        {
            get => _fieldAngle;
            set
            {
                _fieldAngle = value;
                OnPropertyChanged("FieldAngle");
            }
        }

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        public event ParameterChangedEventHandler ParameterChanged;
        /// <summary>
        /// The event passes only the command name and the value, not the row itself.
        /// </summary>
        protected void OnParameterChanged(string paramName,object value)
        {
            if (ParameterChanged != null)
            {
                ParameterChanged(paramName, value);
            }
        }
    }

}
