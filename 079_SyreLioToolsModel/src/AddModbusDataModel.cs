/*
 * Holds the inputs for adding a block of Modbus data: how many items, the first address, an alias,
 * a swap flag and a data type. Each setter stores its value and then raises a property-change
 * notification for that property name, even when the value is unchanged. The constructor fills two
 * fixed option lists from resource strings. These are the raw Modbus kinds, and a wider set of
 * display formats that also includes Float, Long and Short. Nothing in the class checks ranges or
 * links DataType to either list.
 */
using System.Collections.Generic;
using SyreLio.Core.Base;
using SyreLio.Tools.Model.ModbusConfiguration;
using SyreLio.Tools.Model.Properties;


namespace SyreLio.Tools.Model
{
    public class AddModbusDataModel: ObservableObject
    { 
        /// <summary>
        /// Defaults: ten items starting at address 1. Any int is accepted later, including zero or
        /// negative values.
        /// </summary>
        private int count = 10;
        private int startAddress = 1;
        private string _alias;
        private bool _IsSwapped;
        /// <summary>
        /// Starts at the enum's default value. Neither list sets it.
        /// </summary>
        private GmasDataType _DataType;

        public AddModbusDataModel()
        {
            // Three entries: Coil, HoldingRegister and Input. Each one pairs a display name with
            // its default alias prefix.
            DataTypeList = new List<GmasType>();
            DataTypeList.Add(new GmasType() 
            { DataType = GmasDataType.Coil, DisplayName = Resources.Coil, DefaultAlias=Resources.DefaultBitPtrefix });
            DataTypeList.Add(new GmasType() 
            { DataType = GmasDataType.HoldingRegister, DisplayName = Resources.HoldingRegister, DefaultAlias=Resources.DefaultRegisterPrefix });
            DataTypeList.Add(new GmasType() 
            { DataType = GmasDataType.Input, DisplayName = Resources.Input, DefaultAlias=Resources.DefaultInputPrefix });

            // Five entries. The Short entry is backed by GmasDataType.HoldingRegister, so it
            // shares a DataType with the holding-register kind and differs only in display name
            // and alias prefix.
            DisplayTypeList = new List<GmasType>();
            DisplayTypeList.Add(new GmasType()
            { DataType = GmasDataType.Float, DisplayName = Resources.Float, DefaultAlias=Resources.DefaultFloatPrefix });
            DisplayTypeList.Add(new GmasType()
            { DataType = GmasDataType.Long, DisplayName = Resources.Long, DefaultAlias=Resources.DefaultLongPrefix });
            DisplayTypeList.Add(new GmasType()
            { DataType = GmasDataType.HoldingRegister, DisplayName = Resources.Short, DefaultAlias=Resources.DefaultShortPrefix });
            DisplayTypeList.Add(new GmasType()
            { DataType = GmasDataType.Coil, DisplayName = Resources.Coil, DefaultAlias=Resources.DefaultBitPtrefix });
            DisplayTypeList.Add(new GmasType()
            { DataType = GmasDataType.Input, DisplayName = Resources.Input, DefaultAlias=Resources.DefaultInputPrefix });
        }

        public int Count
        {
            get
            {
                return count;
            }
            set
            {
                count = value;
                base.RaisePropertyChanged("Count");
            }
        }

        public string Alias 
        {
            get
            {
                return _alias;
            }
            set
            {
                _alias = value;
                base.RaisePropertyChanged("Alias");
            }
        }

        public int StartAddress
        {
            get
            {
                return startAddress;
            }
            set
            {
                startAddress = value;
                base.RaisePropertyChanged("StartAddress");
            }
        }

        public bool IsSwapped
        {
            get { return _IsSwapped; }
            set
            {
                _IsSwapped = value;
                base.RaisePropertyChanged("IsSwapped");
            }
        }

        public GmasDataType DataType
        {
            get { return _DataType; }
            set
            {
               _DataType = value;
                base.RaisePropertyChanged("DataType");
            }
        }

        /// <summary>
        /// Both lists are built once in the constructor. The setters can replace them, and no
        /// notification is raised when that happens.
        /// </summary>
        public List<GmasType> DataTypeList { get; set; }

        public List<GmasType> DisplayTypeList { get; set; }
    }
}
