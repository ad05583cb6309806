using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.Main.Model;
using Microsoft.Practices.Prism.Logging;

namespace SyreLio.EtherCAT.StaticUtility
{
    public static class Utility
    {
        public const string NameString = "STRING";
        public static readonly string[] dataBaseTypes = new string[] {"BOOL",
                                                "SINT",
                                                "INT",
                                                "DINT",
                                                "USINT",
                                                "UINT",
                                                "UDINT",
                                                "UDINT48",
                                                "REAL",
                                                "INT24",
                                                "LREAL",
                                                "INT40",
                                                "INT48",
                                                "INT56",
                                                "LINT",
                                                "UINT24",
                                                "UINT40",
                                                "UINT48",
                                                "UINT56",                                                
                                                "ULINT",
                                                NameString};

        public static int DefaultAxes = 16;
        public static int ValidationAxes = 8;
        public static uint DefCycle = 1000;
        public static int MinCycle = 500;



        public static int Ethernet_Header_Size = 14;
        public static int EtherCAT_Header_Size = 2;
        public static int Datagram_Header_Size = 10;
        public static int Datagram_Working_Counter_Size = 2;

        //The first index of the first RxPDO assignment object
        public static int FirstRxPdoIndex = 0x1600;

        //The last index of the first RxPDO assignment object
        public static int LastRxPdoIndex = 0x17FF;

        //The first index of the first TxPDO assignment object
        public static int FirstTxPdoIndex = 0x1A00;

        //The last index of the first TxPDO assignment object
        public static int LastTxPdoIndex = 0x1BFF;
        public static int GallerexVendorID = 154;
        public static int[] GoldProductCodes = { 198948
                                               , 198948
                                               };
        /// <summary>
        /// This function return a char[] from an hex string
        /// </summary>
        /// <param name="str">hex string</param>
        /// <returns>char[]</returns>
        public static char[] GetText(string str)
        {
            // A trailing odd char makes Substring throw; a pair that does not parse becomes char
            // 0.
            char[] gnText = new char[str.Length/2];
            for (int i = 0; i < str.Length; i += 2)
            {
                byte val;
                StringHelper.TryParseHexByte(str.Substring(i, 2), out val);
                gnText[i/2] = (char) val;
            }
            return gnText;
        }

        /// <summary>
        /// This function return Normalize Value from string
        /// Exp. Value= "FF31" return Normalize Value "0x31FF"
        /// </summary>
        /// <param name="str">String to convert</param>
        /// <returns>Normalize string</returns>
        public static string NormalizeValue(this string str)
        {
            // Only lengths that are a multiple of four are byte-swapped; other strings come back
            // unchanged without the prefix.
            if (str.Length%4 != 0)
                return str;
            string normString = "0x";
            // Byte pairs are taken from the end, so "FF31" gives "0x31FF" and "12345678" gives
            // "0x78563412".
            for (int i = str.Length; i > 0; i -= 2)
            {
                normString += str.Substring(i - 2, 2);
            }
            return normString;
        }

        /// <summary>
        /// This function return NormalizeMappedPdo
        /// </summary>
        /// <param name="index">string to convert</param>
        public static string NormalizeIndex(this string index)
        {
            // Only the first character is replaced by "0", e.g. "#x1600" becomes "0x1600".
            return "0" + index.Substring(1);
        }

        /// <summary>
        /// This function return string with the type
        /// </summary>
        /// <param name="type">The type string to convert</param>
        /// <returns>The type string</returns>
        public static string NormalizeType(this string type)
        {
            if (!type.Contains(NameString))
                return type;
            return NameString;
        }

        /// <summary>
        /// This function return true if the type is a DataBase type else returns false
        /// </summary>
        /// <param name="type">String which contains the type</param>
        /// <returns>bool - true if the type is a DataBase type else returns false</returns>
        public static bool IsDataBaseTypes(string type)
        {
            foreach (string dataBaseType in dataBaseTypes)
            {
                // Any type name containing STRING counts as a base type, whatever its length
                // suffix.
                if (type.Equals(dataBaseType) || type.Contains(NameString))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// This function return the DataType object from dataType
        /// </summary>
        /// <param name="dataType">dataType</param>
        /// <param name="data">out data - Base type: Record - data is DataTypeElementList. else data is null</param>
        /// <param name="array">out array - Base type: ARRAY - array is ArrayInfoList. Base type: ENUM - array is DataTypeEnumerations. else array is null</param>
        public static DataType GetDataListFromDataType(DataTypeEtherCAT dataType,out object data ,out object array)
        {
            data = dataType.DataTypeElementList;
            array = dataType.ArrayInfoList;

            if (dataType.BaseType == "RECORD")
                return DataType.RECORD;

            if (dataType.BaseType == "ARRAY")
                return DataType.ARRAY;

            // Reached only when the base type is neither RECORD nor ARRAY; a null element list
            // throws in the loop.
            Dictionary<int, DataTypeElementEtherCAT> dataTypeElementEtherCats = data as Dictionary<int, DataTypeElementEtherCAT>;

            bool hasNonBaseElement = false;

            // Any element that is not a base type leads to ARRAY.
            foreach (KeyValuePair<int, DataTypeElementEtherCAT> pair in dataTypeElementEtherCats)
            {
                if (!IsDataBaseTypes(pair.Value.Type))
                    hasNonBaseElement = true;
            }

            if (!hasNonBaseElement)
                return DataType.RECORD;

            return DataType.ARRAY;
           
        }

        /// <summary>
        /// This function return the DataType object from type string
        /// </summary>
        /// <param name="device">Device of the slave</param>
        /// <param name="type">type string</param>
        /// <param name="data">data - Base type: Record - data is DataTypeElementList. else data is null</param>
        /// <param name="array">array - Base type: ARRAY - array is ArrayInfoList. Base type: ENUM - array is DataTypeEnumerations. else array is null</param>
        public static DataType GetDataList(DeviceEtherCAT device,string type, out object data, out object array)
        {
            if (device.Profile.DataTypesList.ContainsKey(type))
            {
                DataTypeEtherCAT dataType = device.Profile.DataTypesList[type];
                    data = dataType.DataTypeElementList;
                    array = dataType.ArrayInfoList;
                    Dictionary<int, DataTypeElementEtherCAT> dataTypeElementEtherCats = data as Dictionary<int, DataTypeElementEtherCAT>;
                    bool hasNonBaseElement = false;
                    foreach (KeyValuePair<int, DataTypeElementEtherCAT> pair in dataTypeElementEtherCats)
                    {
                        // For a non-base element, array is replaced by that element's own data
                        // type; if several such elements exist the last one wins, and a missing
                        // key throws.
                        if (!IsDataBaseTypes(pair.Value.Type))
                        {
                            hasNonBaseElement = true;
                            array = device.Profile.DataTypesList[pair.Value.Type];
                        }
                    }

                    if (!hasNonBaseElement)
                        return DataType.RECORD;

                    return DataType.ARRAY;
            }

            data = null;
            array = null;
            return DataType.NONE;
        }



        /// <summary>
        /// This function return the DataType object from ObjectEtherCAT
        /// </summary>
        /// <param name="device">device</param>
        /// <param name="obj">obj</param>
        /// <param name="data">out data - Base type: Record - data is DataTypeElementList. else data is null</param>
        /// <param name="array">out array - Base type: ARRAY - array is ArrayInfoList. Base type: ENUM - array is DataTypeEnumerations. else array is null</param>
        public static DataType GetAllData(DeviceEtherCAT device,ObjectEtherCAT obj, out object data, out object array)
        {
            // A plain base type is reported as ENUM with its default data and no array info.
            if (IsDataBaseTypes(obj.Type))
            {
                array = null;
                data = obj.DefaultData;
                return DataType.ENUM;
            }
            if(obj.DataType == null)
                return GetDataList(device, obj.Type, out data, out array);
            
            return GetDataListFromDataType(obj.DataType,out data,out array);
        }

        /// <summary>
        /// Prompt a dialog with the caption and text as params
        /// </summary>
        public static void ErrorParameterList(string caption, string text,ref ReturnedAnError returnedAnError)
        {
            // Once the user chose Yes to All, later calls show no dialog and keep that answer.
            if (returnedAnError != ReturnedAnError.YesAll)
            {
                var result = MessagePanel.ShowQuestionMessagePanel(caption, text, new DialogButtonModel("No", DialogResult.No, true, false, true),
                                                                     new DialogButtonModel("Yes", DialogResult.Yes, true, true),
                                                                     new DialogButtonModel("Yes to All", DialogResult.Ignore));
                // Any other result, such as closing the dialog, leaves the previous answer
                // unchanged.
                switch (result)
                {
                    case DialogResult.Ignore:
                        returnedAnError = ReturnedAnError.YesAll;
                        break;
                    case DialogResult.No:
                        returnedAnError = ReturnedAnError.No;
                        break;
                    case System.Windows.Forms.DialogResult.Yes:
                        returnedAnError = ReturnedAnError.Yes;
                        break;
                }
            }
        }


        /// <summary>
        /// This function return a  Process Data list. The list contain with the object of index Rx or Tx Pdo
        /// </summary>
        /// <param name="slave">Slave Configure object</param>
        /// <param name="key">Key to the init command</param>
        public static List<string> GetProcessImageList(SlaveConfig slave,string key)
        {
            List<string> pdoList = new List<string>();
            if (slave.SlaveMain.Device.Mailbox.CompleteAccess || !slave.SlaveMain.Device.Mailbox.PdoAssign)
            {
                if (slave.SlaveMailbox.InitCmdsListStudioGn.ContainsKey(key))
                {
                    string pdo = slave.SlaveMailbox.InitCmdsListStudioGn[key].Data;
                    int total;
                    StringHelper.TryParseHexInt32(pdo.Substring(0, 2), out total);
                    // The first byte of the data is the entry count; each entry takes 4 hex chars
                    // starting after the first 4, and entries cut short by the data length are
                    // skipped.
                    for (int i = 4; i < total * 4 + 4; i += 4)
                    {
                        {
                            if(pdo.Length >= i + 4)
                            {
                                // The two bytes of each entry are swapped to form the index, e.g.
                                // "0016" becomes "0x1600".
                                string str = "0x" + pdo.Substring(i + 2, 2) + pdo.Substring(i, 2);          
                                pdoList.Add(str);
                            }
                        }

                    }
                }
            }
            else
            {
                // In this branch each assigned object is its own init command keyed "prefix:1",
                // "prefix:2" and so on; the loop stops at the first missing number.
                string[] a = key.Split(':');
                int i = 1;
                while (true)
                {
                    string k = a[0] + ':' + i;
                    if (!slave.SlaveMailbox.InitCmdsListStudioGn.ContainsKey(k))
                        break;
                    string pdo = slave.SlaveMailbox.InitCmdsListStudioGn[k].Data;
                    string str = "0x" + pdo.Substring(2, 2) + pdo.Substring(0, 2);
                    pdoList.Add(str);
                    i++;
                
                }
            }
            return pdoList;
        }

        /// <summary>
        /// This function return a Ip from Eoe Data
        /// </summary>
        /// <param name="eoeData">eoe data to convert</param>
        public static string GetIpFromEoeData(string eoeData)
        {
            // Data too short to hold an address yields the loopback address rather than throwing.
            if (eoeData.Length < 28)
                return "127.0.0.1";
            string ip = string.Empty;
            string eoeIp = eoeData.Substring(20, 8);
            for (int i = 6; i >= 0; i -= 2)
            {
                int currBtye;
                string currIp = eoeIp.Substring(i, 2);
                StringHelper.TryParseHexInt32(currIp, out currBtye);
                ip += StringHelper.ToString(currBtye);
                if (i != 0)
                    ip += ".";
            }
            return ip;
        }

        /// <summary>
        /// This function return last digit from Eoe Data
        /// </summary>
        /// <param name="eoeData">eoeData to convert</param>
        public static int GetIpnumberFromEoeData(string eoeData)
        {
            // The first byte pair of the stored address is the last octet of the dotted form,
            // matching GetIpnumberFromIpAddress; shorter data throws.
            string eoeIp = eoeData.Substring(20, 8);
            int lastOctet;
            string currIp = eoeIp.Substring(0, 2);
            StringHelper.TryParseHexInt32(currIp, out lastOctet);
            return lastOctet;
        }

        /// <summary>
        /// This function return last digit from IpAddress
        /// </summary>
        /// <param name="ipAddress">ipAddress to convert</param>
        public static int GetIpnumberFromIpAddress(string ipAddress)
        {
            string[] eoeip = ipAddress.ToUpper().Split('.');
            if (eoeip.Length != 4)
                return -1;
            int lastOctet;
            // A last part that does not parse gives 0, not -1.
            StringHelper.TryParseInt32(eoeip[3], out lastOctet);
            return lastOctet;
        }


        /// <summary>
        /// This function validation the cycle time and mailbox cycle time
        /// </summary>
        /// <param name="cycleTime">cycleTime</param>
        /// <param name="mailboxCycleTime">mailboxCycleTime</param>
        /// <param name="numberOfDetectedAxes">numberOfDetectedAxes</param>
        /// <param name="isPlatinum">isPlatinum</param>
        /// <returns>0 - fail</returns>
        /// <returns>1 - succeed with error</returns>
        /// <returns>2 - succeed</returns>
        public static int CycleAndMailboxCycleTimeValidation(int cycleTime, int mailboxCycleTime,int numberOfDetectedAxes,bool isPlatinum)
        {
            // When free cycle time is set, only a 250 step grid is checked and axis count and
            // drive family are ignored.
            if (EASApplicationContext.Instance.DefaultSettingsModel.GeneralSettings.FreeCycleTime)
            {
                if (cycleTime < 250 || cycleTime % 250 != 0)
                {
                    string str = string.Format(Properties.Resource.CycleTimeValidation, 250, 250);
                    DialogResult result = MessagePanel.ShowQuestionMessagePanel(Properties.Resource.EtherCAT_Configuration, str, MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                        return 0;
                    return 1;
                }
                return 2;
            }
            if (!isPlatinum)
            {
                // Recommended cycle time grows by one MinCycle step per started group of
                // ValidationAxes axes: 8 axes give 500, 9 give 1000, 17 give 1500. With zero axes
                // the integer division gives 0, so the result is 500.
                int cycRecom = ((numberOfDetectedAxes - 1) / ValidationAxes + 1) * MinCycle;
                if (cycleTime < cycRecom || cycleTime % MinCycle != 0)
                {
                    string str = string.Format(Properties.Resource.CycleTimeValidation, MinCycle, cycRecom);
                    DialogResult result = MessagePanel.ShowQuestionMessagePanel(Properties.Resource.EtherCAT_Configuration, str, MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                        return 0;
                    return 1;
                }
                // The mailbox cycle must be a whole multiple of the cycle time and at least twice
                // it, e.g. cycle 1000 allows mailbox 2000, 3000 and so on but not 1000 or 2500.
                if (mailboxCycleTime < cycleTime * 2 || mailboxCycleTime % cycleTime != 0)
                {
                    string str = Properties.Resource.MailboxCycleTimeValidation;
                    DialogResult result = MessagePanel.ShowQuestionMessagePanel(Properties.Resource.EtherCAT_Configuration, str, MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                        return 0;
                }
            }
            else
            {
                // For the platinum branch the checks run in order, so the range tests on 1000 and
                // 10000 win before any axis-count rule is applied.
                if (cycleTime >= 10000)
                {
                    string str = string.Format(Properties.Resource.CycleTimeValidation, 1000, 1000);
                    DialogResult result = MessagePanel.ShowQuestionMessagePanel(Properties.Resource.EtherCAT_Configuration, str, MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                        return 0;
                    return 1;
                }
                else if (cycleTime >= 1000 && cycleTime <= 10000 && cycleTime % 1000 != 0)
                {
                    string str = string.Format(Properties.Resource.CycleTimeValidation, 1000, 1000);
                    DialogResult result = MessagePanel.ShowQuestionMessagePanel(Properties.Resource.EtherCAT_Configuration, str, MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                        return 0;
                    return 1;
                }
                else if (numberOfDetectedAxes <= 16)
                {
                    // 750 is rejected explicitly even though it is a multiple of 250; 250, 500 and
                    // 1000 upward in steps of 250 pass.
                    if (cycleTime < 250|| cycleTime % 250 != 0 || cycleTime ==750 || cycleTime >10000)
                    {
                        string str = string.Format(Properties.Resource.CycleTimeValidation, 250, 250);
                        DialogResult result = MessagePanel.ShowQuestionMessagePanel(Properties.Resource.EtherCAT_Configuration, str, MessageBoxButtons.YesNo);
                        if (result == DialogResult.No)
                            return 0;
                        return 1;
                    }
                  
                }
                else if (numberOfDetectedAxes <= 32)
                {
                    if (cycleTime < 500 || cycleTime % 500 != 0)
                    {
                        string str = string.Format(Properties.Resource.CycleTimeValidation, 500, 500);
                        DialogResult result = MessagePanel.ShowQuestionMessagePanel(Properties.Resource.EtherCAT_Configuration, str, MessageBoxButtons.YesNo);
                        if (result == DialogResult.No)
                            return 0;
                        return 1;
                    }
     
                }
                else if (numberOfDetectedAxes <= 64)
                {
                    if (cycleTime < 1000 || cycleTime % 1000 != 0)
                    {
                        string str = string.Format(Properties.Resource.CycleTimeValidation, 1000, 1000);
                        DialogResult result = MessagePanel.ShowQuestionMessagePanel(Properties.Resource.EtherCAT_Configuration, str, MessageBoxButtons.YesNo);
                        if (result == DialogResult.No)
                            return 0;
                        return 1;
                    }
                }
                else
                {
                    if (cycleTime < 2000 || cycleTime % 2000 != 0)
                    {
                        string str = string.Format(Properties.Resource.CycleTimeValidation, 2000, 2000);
                        DialogResult result = MessagePanel.ShowQuestionMessagePanel(Properties.Resource.EtherCAT_Configuration, str, MessageBoxButtons.YesNo);
                        if (result == DialogResult.No)
                            return 0;
                        return 1;
                    }
                    else if(mailboxCycleTime <= 2000) //mailboxCycleTime
                    {
                        string str = Properties.Resource.MailboxCycleTimeValidation;
                        DialogResult result = MessagePanel.ShowQuestionMessagePanel(Properties.Resource.EtherCAT_Configuration, str, MessageBoxButtons.YesNo);
                        if (result == DialogResult.No)
                            return 0;
                    }
                   
                }
                    
            }
            return 2;
        }


        /// <summary>
        /// This function return default Cycle time and default mailbox cycle time
        /// </summary>
        /// <param name="isPlatinum">isPlatinum</param>
        /// <param name="numberOfDetectedAxes">numberOfDetectedAxes</param>
        /// <param name="mbCycleTime">mbCycleTime</param>
        /// <returns>default cycle time</returns>
        public static uint CycleAndMailboxCycleTimeDefault(bool isPlatinum,int numberOfDetectedAxes, out uint mbCycleTime)
        {
            uint cycleTime;
            if (isPlatinum)
            {
                // Platinum drives keep the mailbox time at 3000 while the cycle time doubles above
                // 64 axes.
                if (numberOfDetectedAxes <= 64)
                {
                    cycleTime = DefCycle;
                    mbCycleTime = DefCycle * 3;
                }
                else
                {
                    cycleTime = DefCycle * 2;
                    mbCycleTime = DefCycle * 3;
                }
            }
            else
            {
                // One DefCycle per started group of DefaultAxes axes: 16 axes give 1000, 17 give
                // 2000; the mailbox time is then three times that.
                cycleTime = (uint)(((numberOfDetectedAxes - 1) / DefaultAxes + 1) * DefCycle);
                mbCycleTime = cycleTime * 3;
            }
            return cycleTime;
        }

        /// <summary>
        /// This function return a string value converted from a value without X
        /// </summary>
        /// <param name="value">value without x</param>
        /// <param name="size">type of the value - byte(2),short(4) or int(8)</param>
        public static string ToStringHexValueOnly(long value, int size)
        {
            // size is the number of hex digits, padded with leading zeros, e.g. 0x1A with size 4
            // gives "001A".
            return String.Format("{0:X" + size + "}", value);
        }

        public static string ToStringHexValueOnly(this uint value, int size)
        {
            return ToStringHexValueOnly((long)value, size);
        }

        /// <summary>An object index as "0x" and size hex digits, e.g. 0x1000 with size 4 gives "0x1000".</summary>
        public static string ToStringHex(this ushort value, int size)
        {
            return EtherCATDriveXmlWrapper.ToStringHex(value, size);
        }

        //From second and Minute to string
        public static string GetResID()
        {
            DateTime time = DateTime.Now;
            // The value is seconds since the top of the hour, 0 to 3599, so it repeats every hour;
            // the two reads of Now can fall in different minutes.
            return StringHelper.ToString(time.Second + DateTime.Now.Minute * 60);
        }

        //Check if slave is a junction
        public static bool SlaveIsJunction(string physics)
        {
            return false;
        }

        public static SlaveConfig GetSlaveConfigAutoIncAddr(ConfigXml configMain,int autoIncAddr)
        {
            if (configMain != null && configMain.SlaveConfigList != null)
            {
                foreach (SlaveConfig slaveConfig in configMain.SlaveConfigList)
                {
                    if (slaveConfig.SlaveMain.AutoIncAddr == autoIncAddr)
                        return slaveConfig;
                }
            }
            return null;
        }

        public static void InitialGallerexSlaveMailboxs(ConfigXml configXml)
        {
            int i = 0;
            foreach (SlaveConfig x in configXml.SlaveConfigList)
            {
                // Gallerex slaves get a mailbox only when start address, subnet mask and gateway
                // are all set; the index still advances for every slave so it matches the slave
                // position.
                if (x.SlaveMain.VendorID == GallerexVendorID && configXml.StartIPAddress != null && configXml.SubnetMask != null && configXml.DefaultGateway != null)
                {
                    x.SlaveMailbox.InitialNew(x.SlaveMain.Device,i,configXml);
                }
                i++;
            }
        }

        public static void InitialAllSlaveMailboxs(ConfigXml configXml)
        {
            int i = 0;
            foreach (SlaveConfig x in configXml.SlaveConfigList)
            {
                // EoE flags are copied from the device first, so the branches below only override
                // them.
                x.SlaveMailbox.ExistsEoE =  x.SlaveMain.Device.Mailbox.ExistsEoE;
                x.SlaveMailbox.EoEIp = x.SlaveMain.Device.Mailbox.EoEIp;
                x.SlaveMailbox.EoEMac = x.SlaveMain.Device.Mailbox.EoEMac;
                if (x.SlaveMain.VendorID == GallerexVendorID)
                {
                    if (configXml.StartIPAddress != null && configXml.SubnetMask != null && configXml.DefaultGateway != null)
                    {
                        x.SlaveMailbox.EoEIp = true;
                        x.SlaveMailbox.InitialNew(x.SlaveMain.Device, i,configXml);
                    }
                }
                else
                {
                    if (x.SlaveMain.Device.Mailbox.ExistsEoE && x.SlaveMain.Device.Mailbox.EoEIp)
                    {
                        x.SlaveMailbox.InitialNewBlanc(x.SlaveMain.Device, i,configXml);

                    }
                    else if(x.SlaveMain.Device.Mailbox.ExistsEoE)
                    {
                        x.SlaveMailbox.EoEProtocol = true;
                    }
                    else
                    {
                        x.SlaveMailbox.NoneEoE();
                    }
                }
                // The index counts every slave in list order, not only the ones that get an EoE
                // setup.
                i++;
            }
        }

        /// <summary>
        /// This function return the value if the value is hex type or dec type
        /// exp - "#x1000" or "4096"
        /// </summary>
        /// <param name="str">string to convert to int</param>
        /// <param name="val">int value</param>
        /// <returns>if succeed return true else false</returns>
        public static bool GetHexOrDecValue(this string str,ref uint val)
        {
            uint parsed;
            bool ret = false;

            if (string.IsNullOrEmpty(str))
                return ret;
            // Hex values use the "#x" prefix, e.g. "#x1000" and "4096" both give 4096; val is left
            // untouched on failure.
            if (str.StartsWith("#x"))
                ret = StringHelper.TryParseHexUint32(str.Substring(2), out parsed);
            else
                ret = StringHelper.TryParseUint32(str, out parsed);
            if (ret)
                val = parsed;
            return ret;
        }



        /// <summary>
        /// This function return the all slaveMain modules list with moduleClassEtherCAT.Class
        /// </summary>
        /// <param name="moduleClassEtherCAT">moduleClassEtherCAT</param>
        /// <param name="slaveMain">slaveMain</param>
        /// <returns>list of slaveMain modules </returns>
        public static List<Module> GetModules(ModuleClassEtherCAT moduleClassEtherCAT,SlaveMain slaveMain)
        {
            List<Module> modules = new List<Module>();
            if (slaveMain != null)
            {
                foreach (Module module in slaveMain.ModuleList.Values)
                {
                    if (module.ModuleClass == moduleClassEtherCAT.Class)
                        modules.Add(module);
                }
            }
            return modules;
        }


        /// <summary>
        /// This function return whether moduleIdent is valid for slot 
        /// </summary>
        /// <param name="moduleIdent">moduleIdent</param>
        /// <param name="slot">slot</param>
        /// <param name="slaveMain">slaveMain</param>
        /// <returns>true if moduleIdent is valid for slot else false</returns>
        public static bool IsValidModuleForSlot(uint moduleIdent, SlotEtherCAT slot, SlaveMain slaveMain)
        {
            // A module fits either by a listed ident or by being an existing module of one of the
            // slot's allowed classes.
            foreach (ModuleIdentEtherCAT moduleIdentEtherCAT in slot.ModuleIdentList)
            {
                if (moduleIdent == moduleIdentEtherCAT.Ident)
                    return true;
            }
            foreach (KeyValuePair<string, ModuleClassEtherCAT> valuePair in slot.ModuleClassList)
            {
                var modules = GetModules(valuePair.Value,slaveMain);
                foreach (Module module in modules)
                {
                    if (module.ModuleIdent.Ident == moduleIdent)
                        return true;
                }
            }
            return false;
        }


        /// <summary>
        /// This function return Slot object of moduleIdent and slaveMain
        /// </summary>
        /// <param name="slaveMain">slaveMain</param>
        /// <param name="moduleIdent">moduleIdent</param>
        /// <returns>Slot object</returns>
        public static SlotEtherCAT GetSlotForModuleIdent(SlaveMain slaveMain,uint moduleIdent)
        {
            SlotEtherCAT retSlot = null;
            if(slaveMain != null && slaveMain.Device != null)
            {
                // The loop does not stop at a match, so the last matching slot is returned.
                foreach (SlotEtherCAT slot in slaveMain.Device.Slots.SlotList)
                {
                    if (IsValidModuleForSlot(moduleIdent,slot,slaveMain))
                        retSlot = slot;
                }
            }

            return retSlot;
        }


        /// <summary>
        /// This function return bytes array from int data (4 byte)
        /// </summary>
        /// <param name="data">int to convert</param>
        /// <returns>byte array</returns>
        public static byte[] IntToLittleEndianByteArray(uint data)
        {
            return new byte[] {
                //little endian byte order:
                (byte)(data),
                (byte)((data >> 8) & 0xFF),
                (byte)((data >> 16) & 0xFF),
                (byte)((data >> 24) & 0xFF)};
        }


        /// <summary>
        /// This function return bytes array from int data (2 byte)
        /// </summary>
        /// <param name="data">int to convert</param>
        /// <returns>byte array</returns>
        public static byte[] IntToLittleEndianByteArray(UInt16 data)
        {
            return new byte[] {
                //little endian byte order:
                (byte)(data),
                (byte)((data >> 8) & 0xFF)};
        }


        /// <summary>
        /// This function return int as a string
        /// </summary>
        /// <param name="num">num to convert</param>
        /// <returns>int as a string</returns>
        public static string FormatIntAsLittleEndian(uint num)
        {
            // Bytes are written lowest first, e.g. 0x12345678 gives "78563412".
            byte[] data = IntToLittleEndianByteArray(num);
            var sb = new StringBuilder();
            foreach (byte b in data)
                sb.AppendFormat("{0:X2}", b);
            return sb.ToString();
        }

        /// <summary>
        /// This function return int as a string
        /// </summary>
        /// <param name="num">num to convert</param>
        /// <returns>int as a string</returns>
        public static string FormatIntAsLittleEndian(UInt16 num)
        {
            byte[] data = IntToLittleEndianByteArray(num);
            StringBuilder sb = new StringBuilder();
            foreach (byte b in data)
                sb.AppendFormat("{0:X2}", b);
            return sb.ToString();
        }

        public static ObjectEtherCAT GetObject(SlaveMain slaveMain, string name)
        {
            ObjectEtherCAT obj = null;
            if (slaveMain != null && slaveMain.Device != null && slaveMain.Device.Profile != null && slaveMain.Device.Profile.ObjectsList != null)
            {
                // The name is tried first as a dictionary key, then case-insensitively against
                // each object's index.
                if (slaveMain.Device.Profile.ObjectsList.ContainsKey(name))
                    return slaveMain.Device.Profile.ObjectsList[name];
                foreach (var value in slaveMain.Device.Profile.ObjectsList.Values)
                {
                    if (value != null && value.Index.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                        return value;
                }
            }
            return obj;
        }

        public static XmlNodeList SelectNodes(XmlNode node, string xpath)
        {
            XmlNodeList nodeList = node.SelectNodes(xpath);
            // Retried in lower case because some files use lower-case element names.
            if (nodeList.Count == 0)
                nodeList = node.SelectNodes(xpath.ToLower());
            return nodeList;
        }

        public static string GetSlaveKey(uint vendorID, uint productNumber, uint revisionNumber)
        {
            return string.Format("{0:x},{1:x},{2:x}", vendorID, productNumber, revisionNumber);
        }

        public static string GetSlaveKey(uint productNumber, uint revisionNumber)
        {
            return string.Format("{0:x},{1:x}", productNumber, revisionNumber);
        }

        public static string GetSlaveKey(uint vendorID, string partialKey)
        {
            // The {1:x} format has no effect on a string, so the partial key is inserted as it is.
            return string.Format("{0:x},{1:x}", vendorID, partialKey);
        }

        internal static int GetMaxFrameSize()
        {
            if (MainModel.Instance != null && MainModel.Instance.SettingsModel != null && MainModel.Instance.SettingsModel.EtherCATConfigToolSettings != null)
                return MainModel.Instance.SettingsModel.EtherCATConfigToolSettings.MaxFrameSize;
            // Used when no settings are loaded; 1514 is the largest standard Ethernet frame
            // without the check sequence.
            return 1514;
        }

        internal static bool IsForceSplitFrames()
        {
            return MainModel.Instance != null && MainModel.Instance.SettingsModel != null && MainModel.Instance.SettingsModel.EtherCATConfigToolSettings != null && MainModel.Instance.SettingsModel.EtherCATConfigToolSettings.ForceSplitFrames;
        }

        internal static bool IsWriteCDATA()
        {
            return MainModel.Instance != null && MainModel.Instance.SettingsModel != null && MainModel.Instance.SettingsModel.EtherCATConfigToolSettings != null && MainModel.Instance.SettingsModel.EtherCATConfigToolSettings.WriteCDATA;
        }

        internal static bool IsGoldDrive(uint productCode)
        {
            foreach (var code in GoldProductCodes)
            {
                if (productCode == code)
                    return true;
            }
            return false;
        }
    }
}
