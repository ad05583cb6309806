using SyreLio.View.Model.TableEditor;

namespace SyreLio.ECAMTableEditor.Model
{
    public partial class ECAMTableModel
    {
        private ChartsDataObject _chartsData = new ChartsDataObject(true);

        /// <summary>
        /// The table's profile points and the charts they are drawn in; the editor draws every
        /// table of a sheet into its first table's charts.
        /// </summary>
        public ChartsDataObject ChartsData
        {
            get { return _chartsData; }
            set
            {
                _chartsData = value;
                OnPropertyChanged("ChartsData");
            }
        }
    }
}
