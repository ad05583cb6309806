using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.EtherCAT.Slave_XML;

namespace SyreLio.EtherCATConfig.Model
{
    /// <summary>
    /// The rows of the slave memory page: the register fields read from the selected slave.
    /// </summary>
    public class TreeModelMemory
    {
        public ObservableCollection<BitsTable> Children { get; set; }
    }

    /// <summary>
    /// The slave memory page: the field descriptions of the register tables (ListBitsTable for
    /// the general registers, 06 for the FMMUs, 08 for the sync managers, 09 for the DC registers)
    /// and the rows shown, those whose offset lies between StartPosition and EndPosition.
    /// </summary>
    public class SlaveMemoryModel : INotifyPropertyChanged
    {
        private TreeModelMemory model;
        private int startPosition;
        private int endPosition = 0x1000;

        public event PropertyChangedEventHandler PropertyChanged;

        public EtherCATConfigToolModel EtherCATToolModel { get; set; }

        public List<BitsTable> ListBitsTable { get; set; }

        public List<BitsTable> ListBitsTable06 { get; set; }

        public List<BitsTable> ListBitsTable08 { get; set; }

        public List<BitsTable> ListBitsTable09 { get; set; }

        public TreeModelMemory Model
        {
            get { return model; }
            set
            {
                model = value;
                OnPropertyChanged("Model");
            }
        }

        /// <summary>First register offset shown.</summary>
        public int StartPosition
        {
            get { return startPosition; }
            set
            {
                startPosition = value;
                OnPropertyChanged("StartPosition");
            }
        }

        /// <summary>Register offset where the shown range ends; by default the end of the register area.</summary>
        public int EndPosition
        {
            get { return endPosition; }
            set
            {
                endPosition = value;
                OnPropertyChanged("EndPosition");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
