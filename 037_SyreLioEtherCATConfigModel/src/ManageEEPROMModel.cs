/*
 * Shows a slave's EEPROM header as a table of named hex fields. The constructor fixes a layout of
 * EepromRow entries, each a name, a byte offset and a byte size. UpdateEepromVData reads the first
 * 512 bytes of the selected slave's EEPROM through the master handle held by EtherCATToolModel.
 * SetGrid then decodes each layout entry from that buffer into a TableEepromLine added to
 * TablEeepromLineList. EtherCATToolModel must be set, with a slave selected, before an update is
 * requested.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Core.Base.Collections;
using Common.Logging;
using SyreLio.EtherCAT.Slave_XML;
using  SyreLio.EtherCATConfig.Model.Properties;


namespace SyreLio.EtherCATConfig.Model
{
    public class EepromPageModel : INotifyPropertyChanged
    {
        #region Definitions

        /// <summary>
        /// Holds the displayed rows. Each update clears and refills it in place, so bindings see
        /// the changes through the collection's own notifications rather than a property change.
        /// </summary>
        private ObservableCollection<TableEepromLine> tablEeepromLineList = new AsyncObservableCollection<TableEepromLine>();
        /// <summary>
        /// Supplies the selected slave, the master handle and the error display used by
        /// UpdateEepromVData, which dereferences it without a null check.
        /// </summary>
        private EtherCATConfigToolModel etherCATToolModel;

 

        private static readonly ILog Log = LogManager.GetLogger(typeof(EepromPageModel));

        private int err;

        public EtherCATConfigToolModel EtherCATToolModel
        {
            get { return etherCATToolModel; }
            set { etherCATToolModel = value; }
        }

        /// <summary>
        /// contains the EEPROM header fields read from the selected slave
        /// </summary>
        public ObservableCollection<TableEepromLine> TablEeepromLineList
        {
            get { return tablEeepromLineList; }
            set
            {
                tablEeepromLineList = value;
                OnPropertyChanged("TablEeepromLineList");
            }
        }

        #endregion
        /// <summary>
        /// Builds the fixed header layout once. Offsets and sizes are in bytes, and the entries run
        /// back to back with no gaps, covering bytes 0 to 127.
        /// </summary>
        public EepromPageModel()
        {
            //for reading data from eeprom per row:
            List<EepromRow> list = new List<EepromRow>();
            list.Add(new EepromRow(Resource.PDI_Control, 0, 2));
            list.Add(new EepromRow(Resource.PDI_Configuration, 2, 2));
            list.Add(new EepromRow(Resource.Pulse_Length_of_SYNC_Signals, 4, 2));
            list.Add(new EepromRow(Resource.Extended_PDI_Configuration, 6, 2));
            list.Add(new EepromRow(Resource.Configured_Station_Alias, 8, 2));
            list.Add(new EepromRow(Resource.Reserved, 10, 4));
            list.Add(new EepromRow(Resource.Checksum, 14, 2));
            list.Add(new EepromRow(Resource.Vendor_ID, 16, 4));
            list.Add(new EepromRow(Resource.Product_Code, 20, 4));
            list.Add(new EepromRow(Resource.Revision_Number, 24, 4));
            list.Add(new EepromRow(Resource.Serial_Number, 28, 4));
            list.Add(new EepromRow(Resource.Execution_Delay, 32, 2));
            list.Add(new EepromRow(Resource.Port0_Delay, 34, 2));
            list.Add(new EepromRow(Resource.Port1_Delay, 36, 2));
            list.Add(new EepromRow(Resource.Reserved, 38, 2));
            list.Add(new EepromRow(Resource.Bootstrap_RReceive_Mailbox_Offset, 40, 2));
            list.Add(new EepromRow(Resource.Bootstrap_Receive_Mailbox_Size, 42, 2));
            list.Add(new EepromRow(Resource.Bootstrap_Send_Mailbox_Offset, 44, 2));
            list.Add(new EepromRow(Resource.Bootstrap_Send_Mailbox_Size, 46, 2));
            list.Add(new EepromRow(Resource.Standard_Receive_Mailbox_Offset, 48, 2));
            list.Add(new EepromRow(Resource.Standard_Receive_Mailbox_Size, 50, 2));
            list.Add(new EepromRow(Resource.Standard_Send_Mailbox_Offset, 52, 2));
            list.Add(new EepromRow(Resource.Standard_Send_Mailbox_Size, 54, 2));
            list.Add(new EepromRow(Resource.Mailbox_Protocol, 56, 2));
            list.Add(new EepromRow(Resource.Reserved, 58, 6));
            list.Add(new EepromRow(Resource.Port0_Tx_Delay, 64, 2));
            list.Add(new EepromRow(Resource.Port1_Tx_Delay, 66, 2));
            list.Add(new EepromRow(Resource.Port2_Tx_Delay, 68, 2));
            list.Add(new EepromRow(Resource.Port3_Tx_Delay, 70, 2));
            list.Add(new EepromRow(Resource.Port0_Rx_Delay, 72, 2));
            list.Add(new EepromRow(Resource.Port1_Rx_Delay, 74, 2));
            list.Add(new EepromRow(Resource.Port2_Rx_Delay, 76, 2));
            list.Add(new EepromRow(Resource.Port3_Rx_Delay, 78, 2));
            list.Add(new EepromRow(Resource.Forward_Port0_to_next_Port, 80, 2));
            list.Add(new EepromRow(Resource.Forward_non_Port0_to_next_Port, 82, 2));
            list.Add(new EepromRow(Resource.Additive_forward_time_closed_Port, 84, 2));
            list.Add(new EepromRow(Resource.Reserved, 86, 38));
            list.Add(new EepromRow(Resource.EEPROM_size, 124, 2));
            list.Add(new EepromRow(Resource.Version, 126, 2));
            this.list = list;

        }

        private readonly List<EepromRow> list;
        /// <summary>
        /// Replaces the table contents with freshly read values. The table is cleared before the
        /// master-handle check and before the read, so a missing handle or a failed read leaves the
        /// table empty rather than showing stale values.
        /// </summary>
        public void UpdateEepromVData()
        {
            if (TablEeepromLineList.Count > 0)
            {
                TablEeepromLineList.Clear();
            }
           
            // The stored position is negated and narrowed to short, so a stored 3 is passed as -3.
            short autoincAddr = (short)-etherCATToolModel.SelectedSlaveConfig.SlaveMain.AutoIncAddr;//sample slave Position
            // Requests one slave, starting at EEPROM offset 0, for 512 bytes. The buffer is sized
            // to that length and covers the whole layout, which ends at byte 127.
            short nslave = 1; 
            short offset = 0;
            short length = 512;
            Byte[] ReadData= new byte[length];
            // A handle of 0 means there is no open master, so nothing is read and the table stays
            // empty.
            if (etherCATToolModel.MasterHandle == 0)
            {
                return;
            }
            // The call takes autoincAddr and ReadData by ref, but only ReadData is used
            // afterwards.
            err = EtherCAT_Utils.ReadEEPROMByPosIndex(etherCATToolModel.MasterHandle, nslave, ref autoincAddr, offset, length, ref ReadData);
            // A non-zero code is shown through the tool model's error display with the call name,
            // and the grid is not filled.
            if (err != 0)
            {
                etherCATToolModel.EtherCATErrors. ShowErrorTextMessage("ReadEEPROMByPosIndex", err, "");
                return;
            }
           
            SetGrid(ReadData);
            
           
        }


        /// <summary>
        /// Appends one line per layout entry, in layout order. It does not clear the table itself
        /// and relies on UpdateEepromVData having done so. The offset, size and decoded value are
        /// each passed to ToStringHex with width argument 4.
        /// </summary>
        private void SetGrid(Byte[] readData)
        {
            foreach (EepromRow eepromRow in list)
            {
                var line = new TableEepromLine();
                line.CmdName = eepromRow.NameParameter;
                line.Address = EtherCATDriveXmlWrapper.ToStringHex(eepromRow.AddresParameter, 4);
                line.Size = EtherCATDriveXmlWrapper.ToStringHex(eepromRow.SizeParameter, 4);
                TableEepromLine tableLine = line;
                int valueEeprom;
                // 2-byte fields are read as unsigned 16-bit and 4-byte fields as unsigned 32-bit,
                // in BitConverter's platform byte order, starting at the entry's offset; for
                // example, Vendor_ID takes bytes 16 to 19.
                if (eepromRow.SizeParameter == 2)
                {
                    valueEeprom = BitConverter.ToUInt16(readData, eepromRow.AddresParameter);
                }
                else if (eepromRow.SizeParameter == 4)
                {
                    // The cast keeps the bits, so a value at or above 0x80000000 becomes a
                    // negative int before formatting.
                    valueEeprom = (int)BitConverter.ToUInt32(readData, eepromRow.AddresParameter);
                }
                else
                {
                    // Any other size, such as the 6- and 38-byte reserved areas, is shown as 0
                    // instead of its bytes.
                    valueEeprom = 0;
                }

                tableLine.EepromValue = EtherCATDriveXmlWrapper.ToStringHex(valueEeprom, 4);
                TablEeepromLineList.Add(tableLine);
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// An exception thrown by a handler is logged and swallowed, so the setter that called this
        /// still completes.
        /// </summary>
        private void OnPropertyChanged(string name)
        {

            try
            {
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            catch (Exception e)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), e);
            }
        }
    }

    /// <summary>
    /// One bindable table row whose four columns are preformatted strings. Each setter raises
    /// PropertyChanged only when the new string differs from the stored one.
    /// </summary>
    public class TableEepromLine : INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(TableEepromLine));
        #region Props bind
        private string cmdName;

        public string CmdName
        {
            get { return cmdName; }
            set
            {
                if (cmdName != value)
                {
                    this.cmdName = value;
                    this.OnPropertyChanged("CmdName");
                }
            }
        }

        private string address;

        public string Address
        {
            get { return address; }
            set
            {
                if (address != value)
                {
                    this.address = value;
                    this.OnPropertyChanged("Address");
                }
            }
        }

        private string size;

        public string Size
        {
            get { return size; }
            set
            {
                if (size != value)
                {
                    this.size = value;
                    this.OnPropertyChanged("Size");
                }
            }
        }

        private string eepromValue;

        public string EepromValue
        {
            get { return eepromValue; }
            set
            {
                if (eepromValue != value)
                {
                    this.eepromValue = value; this.OnPropertyChanged("EepromValue");
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Declaring the event that will be raised when the property was changed
        /// Part of the INotifyPropertyChanged framework
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {

            try
            {
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            catch (Exception e)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), e);
            }
        }

        #endregion
    }

    /// <summary>
    /// Describes one header field by display name, byte offset into the EEPROM and size in bytes;
    /// SetGrid decodes only sizes 2 and 4.
    /// </summary>
    public class EepromRow
    {
        public string NameParameter { get; set; }

        public int AddresParameter { get; set; }

        public int SizeParameter { get; set; }

        public EepromRow(string name, int address, int size)
        {
            this.NameParameter = name;
            this.AddresParameter = address;
            this.SizeParameter = size;


        }
    }
}
