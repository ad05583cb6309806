/*
 * Builds the CoE object dictionary table for one EtherCAT device and publishes it as a
 * TreeModelMailboxCoE through Model. The table comes either from the device's ESI profile or from
 * a list of ODEtherCAT entries passed in by the caller. For the ESI path, SetObjectList must run
 * first: it stores the device and copies its profile objects, and UpdateTableStatic then sorts
 * each object into a simple value, a RECORD or an ARRAY. Each object becomes one parent row, with
 * one child row per subindex, and objects are filtered by the PDO-mapping choice that
 * SetObiectType offers. Property setters raise PropertyChanged, several of them also set
 * UpdateODCoECommandEnabled, and the long loops call Application.DoEvents between items so the
 * Windows Forms message loop keeps running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Common.Logging;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.EtherCATConfig.Model.Properties;

namespace SyreLio.EtherCATConfig.Model
{
    /// <summary>
    /// Keeps the selected device, the row filter and the command flags as bindable properties, and
    /// rebuilds the row tree whenever an update method is called.
    /// </summary>
    public class MailboxCoEModel : INotifyPropertyChanged
    {
        /// <summary>
        /// A type name containing this text counts as a base type in IsDataBaseTypes and is shown
        /// as decoded text in SetDefData. UpdateODTable compares against it with == instead, so
        /// only an exact "STRING" shows ValueStr there.
        /// </summary>
        private const string NameString = "STRING";

        /// <summary>
        /// The logger is named after the declaring type found by reflection, so its entries are
        /// grouped under this class.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set by SetObjectList, even to null. GetDataList and InitArrayTable read
        /// _selectDevice.Profile.DataTypesList directly, so the ESI path needs a device with a
        /// profile stored here first.
        /// </summary>
        private DeviceEtherCAT _selectDevice;

        /// <summary>
        /// Read by the ObjectFromSDO setter and the UpdateValueCoECommandEnabled getter, which both
        /// dereference it, so it must be assigned before either is used.
        /// </summary>
        private EtherCATConfigToolModel _etherCATToolModel;

        /// <summary>
        /// Top-level rows of the last build. The same instance becomes Model.Children, so
        /// UpdateODTable's Clear on Model.Children also empties the previous List.
        /// </summary>
        public List<HierarchyMailboxCoE> List { get; set; }

        public EtherCATConfigToolModel EtherCATToolModel
        {
            get { return _etherCATToolModel; }
            set { _etherCATToolModel = value; }
        }

        private TreeModelMailboxCoE _model;
        /// <summary>
        /// The update methods replace the whole tree rather than editing it, so a bound view gets
        /// one "Model" notification per rebuild.
        /// </summary>
        public TreeModelMailboxCoE Model
        {
            get { return _model; }
            set { _model = value; OnPropertyChanged("Model");}
        }

        private bool _onDriveLoad;
        public bool OnDriveLoad
        {
            get { return _onDriveLoad; }
            set
            {
                _onDriveLoad = value;
                OnPropertyChanged("OnDriveLoad");
            }
        }

        private bool _requestClose;
        public bool RequestClose
        {
            get { return _requestClose; }
            set { _requestClose = value; OnPropertyChanged("RequestClose"); }
        }
        private int _loadedParametersCount;
        public int LoadedParametersCount
        {
            get { return _loadedParametersCount; }
            set { _loadedParametersCount = value; OnPropertyChanged("LoadedParametersCount"); }
        }

        /// <summary>
        /// Filled by SetObjectList and walked by UpdateTableStatic. If SetObjectList got a device
        /// with no object list, this is an empty list and the table has no rows.
        /// </summary>
        public List<ObjectEtherCAT> ListObjectEtherCAT { get; set; }

        private string _selectObiectType;
        /// <summary>
        /// The setter has no equality check, so assigning even the same text raises the
        /// notification and sets UpdateODCoECommandEnabled to true.
        /// </summary>
        public string SelectObiectType
        {
            get { return _selectObiectType; }
            set
            {
                _selectObiectType = value;
                OnPropertyChanged("SelectObiectType");
                UpdateODCoECommandEnabled = true;
            }
        }

        private int _selectObiectTypeIndex;
        /// <summary>
        /// IsRorTInPdoMapping switches on this value: 0 shows all objects, 1 RxPDO-mappable and 2
        /// TxPDO-mappable, the same order in which SetObiectType fills ListObiectType.
        /// </summary>
        public int SelectObiectTypeIndex
        {
            get { return _selectObiectTypeIndex; }
            set
            {
                _selectObiectTypeIndex = value;
                OnPropertyChanged("SelectObiectTypeIndex");
                UpdateODCoECommandEnabled = true;
            }
        }


        private List<string> _listObiectType;
        /// <summary>
        /// SetObiectType clears and refills this list in place, so PropertyChanged for it is raised
        /// only when a new list instance is assigned.
        /// </summary>
        public List<string> ListObiectType
        {
            get { return _listObiectType; }
            set { _listObiectType = value; OnPropertyChanged("ListObiectType"); }
        }

        /// <summary>
        /// Creating the list here lets SetObiectType call Clear on it without a null check.
        /// </summary>
        public MailboxCoEModel()
        {
            ListObiectType = new List<string>();
        }

        private bool _objectFromESI;
        /// <summary>
        /// Only a real change raises the notification and sets UpdateODCoECommandEnabled.
        /// </summary>
        public bool ObjectFromESI
        {
            get { return _objectFromESI; }
            set
            {
                if (_objectFromESI != value)
                {
                    _objectFromESI = value;
                    OnPropertyChanged("ObjectFromESI");
                    UpdateODCoECommandEnabled = true;
                }
            }
        }

        private bool _objectFromSDO = false;
        public bool ObjectFromSDO
        {
            get { return _objectFromSDO; }
            set
            {
                if (_objectFromSDO != value)
                {
                    // Turning this on while EtherCATToolModel.OnlineMaster is false shows a
                    // warning and keeps the value false. It still raises PropertyChanged so a
                    // bound control shows false again, and it leaves UpdateODCoECommandEnabled as
                    // it was.
                    if (value == true && !EtherCATToolModel.OnlineMaster)
                    {
                        MessagePanel.ShowWarningMessagePanel(Resource.EtherCAT_Configuration,
                            Resource.Please__you_must_run__Start_and_Download_Configuration_, MessageBoxButtons.OK);
                        _objectFromSDO = false;
                        OnPropertyChanged("ObjectFromSDO");
                        return;
                    }
                    _objectFromSDO = value;
                    OnPropertyChanged("ObjectFromSDO");
                    UpdateODCoECommandEnabled = true;
                }
            }
        }

        private bool _isShowValuesInHex = false;
        /// <summary>
        /// Each row already holds both ValueInDec and ValueInHex, so toggling this only raises a
        /// notification and does not rebuild the table.
        /// </summary>
        public bool IsShowValuesInHex
        {
            get { return _isShowValuesInHex; }
            set
            {
                _isShowValuesInHex = value;
                OnPropertyChanged("IsShowValuesInHex");
            }
        }

        private bool _updateValueCoECommandEnabled;
        /// <summary>
        /// The getter returns EtherCATToolModel.OnlineMaster directly. The stored field only
        /// decides whether the setter raises a notification, which makes bound views read the
        /// getter again.
        /// </summary>
        public bool UpdateValueCoECommandEnabled
        {
            get { return EtherCATToolModel.OnlineMaster; }
            set
            {
                if (_updateValueCoECommandEnabled != value)
                {
                    _updateValueCoECommandEnabled = value; OnPropertyChanged("UpdateValueCoECommandEnabled");
                }
            }
        }

        private bool _updateOdcoECommandEnabled = false;
        /// <summary>
        /// A notification is raised only on change. The selection and source setters set it to
        /// true, and no method in this class sets it back to false.
        /// </summary>
        public bool UpdateODCoECommandEnabled
        {
            get { return _updateOdcoECommandEnabled; }
            set 
            {
                if (_updateOdcoECommandEnabled != value)
                {

                _updateOdcoECommandEnabled = value; OnPropertyChanged("UpdateODCoECommandEnabled");
                }
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Exceptions thrown by PropertyChanged handlers are logged and swallowed, so a failing
        /// binding cannot abort a setter or an update loop halfway through.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception e)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), e);
            }
        }
        #endregion

        /// <summary>
        /// Fills the three filter entries in the order that IsRorTInPdoMapping expects for indexes
        /// 0 to 2.
        /// </summary>
        public void SetObiectType()
        {
            ListObiectType.Clear();
            ListObiectType.Add(Resource.All_objects);
            ListObiectType.Add(Resource.Mappable_objects__RxPDO_ );
            ListObiectType.Add(Resource.Mappable_objects__TxPDO_);
            // This setter raises its notification and enables the OD command. The index is then
            // written to the field directly, so no SelectObiectTypeIndex notification is raised.
            SelectObiectType = "All Objects";
            _selectObiectTypeIndex = 0;
        }

        /// <summary>
        /// Stores the device for later data-type lookups and always replaces ListObjectEtherCAT
        /// with a new list. That list gets the profile's objects in the order the ObjectsList
        /// dictionary enumerates them, or stays empty when the device, its profile or its object
        /// list is null.
        /// </summary>
        public void SetObjectList(DeviceEtherCAT device)
        {
            _selectDevice = device;
            ListObjectEtherCAT = new List<ObjectEtherCAT>();
            if (device == null || device.Profile == null || device.Profile.ObjectsList == null)
            {
                return;
            }
            foreach (var dev in device.Profile.ObjectsList.Values)
            {
                ListObjectEtherCAT.Add(dev);
            }
        }

        /// <summary>
        /// Index 0 returns true without reading the flags. For 1 and 2 the mapping text is
        /// lowercased, so "RT" passes both filters, "R" passes only 1 and "T" passes only 2. Any
        /// other index returns false, which hides every filtered row.
        /// </summary>
        private bool IsRorTInPdoMapping(FlagsEtherCAT flags)
        {
            switch (SelectObiectTypeIndex)
            {
                case 0: return true;
                case 1: return flags.PdoMapping.ToLower().Equals("r") || flags.PdoMapping.ToLower().Equals("rt");
                case 2: return flags.PdoMapping.ToLower().Equals("t") || flags.PdoMapping.ToLower().Equals("rt");
                default: return false;
            }
        }
       
        /// <summary>
        /// Needs ListObjectEtherCAT and _selectDevice from SetObjectList. Every object gets a row
        /// unless the PDO filter or a failed child build drops it with continue, and the finished
        /// list is published as a new Model.
        /// </summary>
        public void UpdateTableStatic()
        {
            List = new List<HierarchyMailboxCoE>();

            foreach (var obj in ListObjectEtherCAT)
            {
                // Pumps pending window messages once per object, so the UI keeps responding while
                // large profiles are processed.
                System.Windows.Forms.Application.DoEvents();
                HierarchyMailboxCoE currentObject = new HierarchyMailboxCoE();
                currentObject.Children = new List<HierarchyMailboxCoE>();
                object data;
                object array;
                // A DataType.NONE result matches no case below, and the object is added with only
                // Index and Name.
                DataType dataType = GetAllData(obj, out data, out array);
                // Index and Name are set before the switch, so even an object whose type cannot be
                // classified still gets a row with these two fields.
                currentObject.Index = obj.Index.NormalizeIndex();
                currentObject.Name = obj.Name;

                switch (dataType)
                {
                    case DataType.Uint://простой тип
                        {
                            // A simple object whose PdoMapping does not match the selected filter
                            // is left out of the table entirely.
                            if (!IsRorTInPdoMapping(obj.Flags))//RorT
                            {
                                continue;
                            }
                        
                            currentObject.Type = obj.Type.NormalizeType();
                            currentObject.Flags = obj.Flags.ToString();
                            currentObject.ValueInDec = obj.Value.ToString();
                            // Both columns come from the same value: for example 26 gives "26" and
                            // "0x1A".
                            currentObject.ValueInHex = ("0x" + obj.Value.ToString("X"));
                            SetDefData(obj, currentObject);
                            break;
                        }
                    case DataType.RECORD://структура
                        {
                            //название DataType
                            if ((obj.DataType != null && obj.DataType.DataTypeElementList.Count > 1 || !IsDataBaseTypes(obj.Type)) &&
                                !InitRecordTable(obj, currentObject, data))//если в структуре одно значение и оно равно базовым типам(str, float)
                            {
                                continue;
                            }
                            currentObject.Type = DataType.RECORD.ToString();
                            var temp = data as Dictionary<int, DataTypeElementEtherCAT>;
                            if (temp != null)
                            {
                                // The parent shows the element count minus one, the subindex 0
                                // entry not counted: 4 elements give "3" and "0x3".
                                currentObject.ValueInDec = (temp.Count - 1).ToString();
                                currentObject.ValueInHex = ("0x" + (temp.Count - 1).ToString("X"));
                            }
                            break;
                        }
                    case DataType.ARRAY://масив
                        {
                            // Same pattern as records: a false result from InitArrayTable, which
                            // needs both the element and the array-info dictionaries, drops the
                            // object.
                            if ((obj.DefaultData.Count > 1 || !IsDataBaseTypes(obj.Type)) && !InitArrayTable(obj, currentObject, data, array))//если в массиве одно значение и оно равно базовым типам(str, float)
                            {
                                continue;
                            }
                            currentObject.Type = DataType.ARRAY.ToString();
                            var temp = data as Dictionary<int, DataTypeElementEtherCAT>;
                            if (temp != null)
                            {
                                currentObject.ValueInDec = (temp.Count - 1).ToString();
                                currentObject.ValueInHex = ("0x" + (temp.Count - 1).ToString("X"));
                            }
                            break;
                        }
                }
                // Rows reach this point with any type, including DataType.NONE rows that have only
                // Index and Name.
                List.Add(currentObject);
            }
            // The new tree takes List as its children and is assigned through Model, so bound
            // views see a single change.
            TreeModelMailboxCoE tempModel = new TreeModelMailboxCoE();
            tempModel.Children = List;
            Model = tempModel;
        }

        /// <summary>
        /// When there is exactly one default value and the type contains "STRING", the value is
        /// read as hex pairs and decoded to text. Otherwise each default is normalized and written
        /// in turn, so the last one enumerated is what stays in DefData.
        /// </summary>
        private static void SetDefData(ObjectEtherCAT obj, HierarchyMailboxCoE currentObject)
        {
            if (obj.DefaultData.Count == 1 && obj.Type.Contains(NameString))
            {
                foreach (var itemDefData in obj.DefaultData)
                {
                    var value = itemDefData.Value;
                    var textChars = GetText(value);
                    currentObject.DefData = new string(textChars);
                }
            }
            else
            {
                foreach (var itemDefData in obj.DefaultData)
                {
                    var value = itemDefData.Value;
                    currentObject.DefData = value.NormalizeValue();
                }
            }
        }

        /// <summary>
        /// Model is read without a null check, so a tree must already have been published, for
        /// example by UpdateTableStatic. Clearing the old children empties the previous List,
        /// because the two are the same instance.
        /// </summary>
        public void UpdateODTable(List<ODEtherCAT> listObject)
        {
            if (Model.Children != null)
            {
                Model.Children.Clear();
            }
            List = new List<HierarchyMailboxCoE>();

            foreach (var obj in listObject)
            {
                // Allow UI events to avoid hanging the application.
                System.Windows.Forms.Application.DoEvents();

                var currentObject = new HierarchyMailboxCoE { Children = new List<HierarchyMailboxCoE>() };
                // OD indexes are shown as "0x" and four hex digits, as ESI indexes are.
                currentObject.Index = obj.Index.ToStringHex(4);
                currentObject.Name = obj.Name;
                // Unlike the ESI path, nothing is filtered here: every ODEtherCAT in listObject
                // becomes a row.
                switch (obj.DataTypeNew)
                {
                    case DataTypeNew.Variable://простой тип
                        currentObject.Type = obj.DataType.NormalizeType();
                        currentObject.Flags = obj.Flags.ToString();
                        // An exact "STRING" type shows ValueStr in both columns. Any other type
                        // shows Value in decimal and as "0x" plus hex.
                        currentObject.ValueInDec = obj.DataType == NameString ? obj.ValueStr : obj.Value.ToString();
                        currentObject.ValueInHex = obj.DataType == NameString ? obj.ValueStr : "0x" + obj.Value.ToString("X");
                        break;
                    case DataTypeNew.RECORD://структура
                        // Records and arrays build their children the same way. Only the Type text
                        // differs, and the parent value is the entry count minus one.
                        InitRecordTableOD(obj, currentObject);
                        currentObject.Type = DataType.RECORD.ToString();
                        currentObject.ValueInDec = (obj.EntryList.Count - 1).ToString();
                        currentObject.ValueInHex = "0x" + (obj.EntryList.Count - 1).ToString("X");
                        break;

                    case DataTypeNew.ARRAY://масив
                        InitRecordTableOD(obj, currentObject);
                        currentObject.Type = DataType.ARRAY.ToString();
                        currentObject.ValueInDec = (obj.EntryList.Count - 1).ToString();
                        currentObject.ValueInHex = "0x" + (obj.EntryList.Count - 1).ToString("X");
                        break;
                }
                List.Add(currentObject);
            }
            Model = new TreeModelMailboxCoE { Children = List };
        }

        /// <summary>
        /// Adds one child per EntryList entry, in enumeration order, with the index written as the
        /// parent's four-digit hex index, a dot and the subindex. i counts positions, so the first
        /// entry enumerated is the one treated as the count entry.
        /// </summary>
        private void InitRecordTableOD(ODEtherCAT odEtherCAT, HierarchyMailboxCoE currentObject)
        {
            uint i = 0;
            foreach (var temp in odEtherCAT.EntryList)
            {
                System.Windows.Forms.Application.DoEvents();
                var item = new HierarchyMailboxCoE();
                item.Index = odEtherCAT.Index.ToStringHex(4) + "." + temp.Value.SubIndex;
                item.Name = temp.Value.Name;
                item.Type = temp.Value.DataType;
                item.Flags = temp.Value.Flags.ToString();
                // With more than one entry, the first row shows the count of the others: 5 entries
                // give "4" and "0x4". A single entry shows its own value.
                if (i == 0 && odEtherCAT.EntryList.Count - 1 > 0)
                {
                    item.ValueInDec = (odEtherCAT.EntryList.Count - 1).ToString();
                    item.ValueInHex = "0x" + (odEtherCAT.EntryList.Count - 1).ToString("X");
                }
                else
                {
                    item.ValueInDec = temp.Value.DataType == NameString ? temp.Value.ValueStr : temp.Value.Value.ToString();
                    item.ValueInHex = temp.Value.DataType == NameString ? temp.Value.ValueStr : ("0x" + temp.Value.Value.ToString("X"));
                }
                i++;
                currentObject.Children.Add(item);
            }
        }

        /// <summary>
        /// Every element becomes a child row, whether or not it passes the filter. The return value
        /// is true once at least one element's flags pass IsRorTInPdoMapping, and UpdateTableStatic
        /// drops the parent when it is false.
        /// </summary>
        private bool InitRecordTable(ObjectEtherCAT obj, HierarchyMailboxCoE currentObject, object data)
        {
            if (!(data is Dictionary<int, DataTypeElementEtherCAT>))
            {
                Log.Error("ERROR in data");
                return false;
            }
            var tempData = data as Dictionary<int, DataTypeElementEtherCAT>;
            var isSettable = false;
            foreach (var item in tempData)
            {
                System.Windows.Forms.Application.DoEvents();
                if (IsRorTInPdoMapping(item.Value.Flags))
                {
                    isSettable = true;
                }
                var tempItem = new HierarchyMailboxCoE();
                // Child indexes use the dictionary key as the subindex, giving the normalized
                // parent index, a dot and the key.
                tempItem.Index = obj.Index.NormalizeIndex() + "." + item.Key;
                tempItem.Name = item.Value.Name;
                tempItem.Type = item.Value.Type;
                tempItem.Flags = item.Value.Flags.ToString();
                // Key 0 shows the number of other elements when there are any. Every other key
                // shows its own value in decimal and hex.
                if (item.Key == 0 && tempData.Count - 1 > 0)
                {
                    tempItem.ValueInDec = (tempData.Count - 1).ToString();
                    tempItem.ValueInHex = "0x" + (tempData.Count - 1).ToString("X");
                }
                else
                {
                    tempItem.ValueInDec = item.Value.Value.ToString();
                    tempItem.ValueInHex = "0x" + item.Value.Value.ToString("X");
                }
                // Uses the element's name to find its default value in obj.DefaultData.
                SetDefData(obj,tempItem,item.Value.Name,item.Value.Type);
                currentObject.Children.Add(tempItem);
            }
            return isSettable;
        }

        /// <summary>
        /// Writes DefData only for default entries whose key equals the element name. Rows with a
        /// null Type or Type "ENUM" are skipped, so enum text set earlier by InitArrayTable is
        /// kept.
        /// </summary>
        private static void SetDefData(ObjectEtherCAT obj, HierarchyMailboxCoE item, string name, string type)
        {
            foreach (var itemDefData in obj.DefaultData)
            {
                if (itemDefData.Key.Equals(name))
                {
                    if (item != null && item.Type != null && !item.Type.Equals("ENUM"))
                    {
                        if (type.Contains(NameString))
                        {
                            var value = itemDefData.Value;
                            var textChars = GetText(value);
                            item.DefData = new string(textChars);
                        }
                        else if (item.Type.Equals("BOOL"))
                        {
                            // Only the exact text "00" counts as False, and any other default text
                            // gives "True".
                            if (itemDefData.Value.Equals("00"))
                            {
                                item.DefData = "False";
                            }
                            else
                            {
                                item.DefData = "True";
                            }
                        }
                        else
                        {
                            int parsedValue;
                            // A "#x" or "0x" prefix is stripped and the rest parsed as hex;
                            // otherwise the normalized text is parsed as decimal.
                            if (itemDefData.Value.Length > 2 && itemDefData.Value.Substring(0, 2).Equals("#x") |
                                itemDefData.Value.Substring(0, 2).Equals("0x"))
                            {
                                var temp = itemDefData.Value.Substring(2).NormalizeValue();
                                StringHelper.TryParseHexInt32(temp, out parsedValue);
                            }
                            else
                            {
                                StringHelper.TryParseInt32(itemDefData.Value.NormalizeValue(), out parsedValue);
                            }
                            // The hex width follows the value: 10 gives "10(0xA)", 200 gives
                            // "200(0xC8)" and 4660 gives "4660(0x1234)". X4 is a minimum width, so
                            // larger values show more digits.
                            var format = "{0}(0x{1:X4})";
                            if (parsedValue < 256)
                            {
                                format = "{0}(0x{1:X2})";
                            }
                            if (parsedValue < 16)
                            {
                                format = "{0}(0x{1:X1})";
                            }
                            item.DefData = string.Format(format, parsedValue, parsedValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both outputs of GetAllData must have the expected dictionary types; otherwise the error
        /// is logged and false makes the caller drop the object. The return value follows the same
        /// PDO-filter rule as InitRecordTable.
        /// </summary>
        private bool InitArrayTable(ObjectEtherCAT obj, HierarchyMailboxCoE currentObject, object data, object array)
        {
            if (!(data is Dictionary<int, DataTypeElementEtherCAT>))
            {
                Log.Error("ERROR in data");
                return false;
            }
            if (!(array is Dictionary<int, ArrayInfoElementEtherCAT>))
            {
                Log.Error("ERROR in array");
                return false;
            }
            var tempData = data as Dictionary<int, DataTypeElementEtherCAT>;
            var isSettable = false;
            foreach (var item in tempData)
            {
                System.Windows.Forms.Application.DoEvents();
                if (IsRorTInPdoMapping(item.Value.Flags))
                {
                    isSettable = true;
                }
                var tempItem = new HierarchyMailboxCoE();
                // Array children take their subindex from the element's SubIndex, not from the
                // dictionary key.
                tempItem.Index = obj.Index.NormalizeIndex() + "." + item.Value.SubIndex;
                tempItem.Name = item.Value.Name;

                // A base type is shown as it is. A type found in the profile is shown as its
                // BaseType, and one not found in the profile is shown as an empty string.
                if (IsDataBaseTypes(item.Value.Type))
                {
                    tempItem.Type = item.Value.Type;
                }
                else
                {
                    if (_selectDevice.Profile.DataTypesList.ContainsKey(item.Value.Type))
                    {
                        var dataType = _selectDevice.Profile.DataTypesList[item.Value.Type];
                        tempItem.Type = dataType.BaseType;
                        if (dataType.EnumInfoList.Count > 0)
                        {
                            // An enum default is read as hex or decimal through GetHexOrDecValue.
                            // If that number is an enum key, DefData becomes the enum text
                            // followed by the number in parentheses, for example "Text (3)", and
                            // Type becomes "ENUM", so the SetDefData call below leaves it
                            // unchanged.
                            if (obj.DefaultData.ContainsKey(item.Value.Name))
                            {
                                var tempValue = obj.DefaultData[item.Value.Name];
                                uint enumKey = 0;
                                tempValue.GetHexOrDecValue(ref enumKey);
                                if (dataType.EnumInfoList.ContainsKey((int)enumKey))
                                {
                                    var text = dataType.EnumInfoList[(int)enumKey].Text;
                                    tempItem.DefData = text + " (" + enumKey + ")";
                                    tempItem.Type = "ENUM";
                                }
                            }
                        }
                    }
                    else
                    {
                        tempItem.Type = "";
                    }
                }

                tempItem.Flags = item.Value.Flags.ToString();
                // Subindex 0 shows the number of other elements when there are any.
                if (item.Value.SubIndex == 0 && tempData.Count - 1 > 0)
                {
                    tempItem.ValueInDec = (tempData.Count - 1).ToString();
                    tempItem.ValueInHex = "0x" + (tempData.Count - 1).ToString("X");
                }
                SetDefData(obj, tempItem, item.Value.Name, item.Value.Type);
                currentObject.Children.Add(tempItem);
            }
            return isSettable;
        }

        /// <summary>
        /// Each pair of hex digits becomes one character, so a 6-character string gives a
        /// 3-character array.
        /// </summary>
        private static char[] GetText(string str)
        {
            var tempArray = new char[str.Length / 2];
            for (int j = 0; j < str.Length; j = j + 2)
            {
                byte temp;
                StringHelper.TryParseHexByte(str.Substring(j, 2), out temp);
                tempArray[j / 2] = ((char)temp);
            }
            return tempArray;
        }

        /// <summary>
        /// A base type returns Uint with DefaultData as data and no array info. Otherwise the
        /// object's own DataType is used if present, or else its type name is looked up in the
        /// device profile.
        /// </summary>
        private DataType GetAllData(ObjectEtherCAT obj, out object data, out object array)
        {
            //простой тип
            if (IsDataBaseTypes(obj.Type))
            {
                array = null;
                data = obj.DefaultData;
                return DataType.Uint;
            }
            if (obj.DataType == null)
            {
                //если нет DataType, то структура или массив
                return GetDataList(obj.Type, out data, out array);
            }
            return GetDataListFromDataType(obj.DataType, out data, out array);
        }

        private DataType GetDataListFromDataTypeNew(DataTypeEtherCAT dataType)
        {
            var temp = dataType.DataTypeElementList;
            var hasNonBaseElement = false;
            foreach (var item in temp)
            {
                if (!IsDataBaseTypes(item.Value.Type))
                {
                    hasNonBaseElement = true;
                }
            }
            if (!hasNonBaseElement)
            {
                return DataType.RECORD;
            }
            return DataType.ARRAY;
        }

        /// <summary>
        /// The same rule is used in every lookup: if all elements are base types the result is
        /// RECORD, and if any element has a non-base type the result is ARRAY. For example, a type
        /// with three base-type elements is a RECORD, and adding one element whose type is another
        /// profile type makes it an ARRAY.
        /// </summary>
        private DataType GetDataListFromDataType(DataTypeEtherCAT dataType, out object data, out object array)
        {
            data = dataType.DataTypeElementList;
            array = dataType.ArrayInfoList;
            var temp = data as Dictionary<int, DataTypeElementEtherCAT>;
            var hasNonBaseElement = false;
            foreach (var item in temp)
            {
                if (!IsDataBaseTypes(item.Value.Type))
                {
                    hasNonBaseElement = true;
                }
            }
            if (!hasNonBaseElement)
            {
                return DataType.RECORD;
            }
            return DataType.ARRAY;
        }

        private DataType GetDataListNew(string type, out DataTypeEtherCAT data)
        {
            if (_selectDevice.Profile.DataTypesList.ContainsKey(type))
            {
                data = _selectDevice.Profile.DataTypesList[type];
                if (data == null)
                {
                    Log.Error("data not is DataTypeEtherCAT");
                    return DataType.NONE;
                }
                var temp = data.DataTypeElementList;
                var hasNonBaseElement = false;
                foreach (var item in temp)
                {
                    if (!IsDataBaseTypes(item.Value.Type))
                    {
                        hasNonBaseElement = true;
                    }
                }
                if (!hasNonBaseElement)
                {
                    return DataType.RECORD;
                }
                return DataType.ARRAY;
            }
            data = null;
            return DataType.NONE;
        }

        /// <summary>
        /// Looks the type up by name in the profile. An unknown name gives DataType.NONE with both
        /// outs null, and UpdateTableStatic then adds the object with only Index and Name.
        /// </summary>
        private DataType GetDataList(string type, out object data, out object array)
        {
            if (_selectDevice.Profile.DataTypesList.ContainsKey(type))
            {
                var dataType = _selectDevice.Profile.DataTypesList[type];
                // Both outputs come from the same profile entry, so InitRecordTable or
                // InitArrayTable later gets the element list and array info of a single type.
                data = dataType.DataTypeElementList;
                array = dataType.ArrayInfoList;
                var temp = data as Dictionary<int, DataTypeElementEtherCAT>;
                var hasNonBaseElement = false;
                foreach (var item in temp)
                {
                    if (!IsDataBaseTypes(item.Value.Type))
                    {
                        hasNonBaseElement = true;
                    }
                }
                if (!hasNonBaseElement)
                {
                    return DataType.RECORD;
                }
                return DataType.ARRAY;
            }
            data = null;
            array = null;
            return DataType.NONE;
        }

        /// <summary>
        /// A type counts as a base type when it equals an entry of Utility.dataBaseTypes or
        /// contains "STRING" anywhere, so any string-like type name is treated as one value.
        /// </summary>
        private bool IsDataBaseTypes(string type)
        {
            for (var i = 0; i < Utility.dataBaseTypes.Length; i++)
            {
                if (type.Equals(Utility.dataBaseTypes[i]) ||type.Contains(NameString))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
