/*
 * Reads live CoE object values from one EtherCAT slave through the master and stores them, as
 * decimal and hex text, on the nodes of a mailbox CoE tree. ODCreateAllObject opens an object
 * dictionary handle into _phObject and lists its indexes. UpdateODValue walks the tree and reads
 * each object or subindex through GetValue, which decodes the raw bytes with GetODDataTypeEnum,
 * GetODDataType and the byte-to-long GetValue. Err, _phObject, _slaveId, EtherCATToolModel and
 * _coEModel are shared state that the derived command fills in before these methods run. UpdateAll
 * is the flag that lets a cancel stop the loops between reads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.Model.Errors;

using Common.Logging;


namespace SyreLio.EtherCATConfig.Command.Mailbox
{
    public class UpdateMailbox
    {
        #region Fields

        protected static readonly ILog Log = LogManager.GetLogger(typeof(UpdateMailbox));

        /// <summary>
        /// Passed as the service argument of each AddCoEObject read in both classes, together with
        /// timeout on the same calls.
        /// </summary>
        protected const byte service = 2;
        protected const int timeout = 1000;

        protected MailboxCoEModel _coEModel;

        protected EtherCATConfigToolModel EtherCATToolModel;

        /// <summary>
        /// Result code of the most recent master call. The error messages built afterwards format
        /// this field, so no other master call may run between the failing call and its message.
        /// </summary>
        protected int Err;
        /// <summary>
        /// Object dictionary handle set by ODCreateAllObject; the derived command's description
        /// calls read through it.
        /// </summary>
        protected int _phObject;
        /// <summary>
        /// Slave address passed to the master calls, cast to short at each use.
        /// </summary>
        protected int _slaveId;

        /// <summary>
        /// True while a run is active. StopProgressBackground clears it, and every loop here checks
        /// it before each object, so a cancel takes effect between reads.
        /// </summary>
        protected bool UpdateAll;

        /// <summary>
        /// Monitor object shared by the worker's wait and the pulse that releases it.
        /// </summary>
        protected object _workerLock = new object();

        #endregion

        #region Methods

        /// <summary>
        /// Creates the dictionary handle for the given list type into _phObject, then fetches its
        /// object indexes. If creation fails, the error goes to the error output and indexes stays
        /// null. If the index fetch fails, the message is logged and the handle is destroyed before
        /// returning false. On success the handle stays open in _phObject.
        /// </summary>
        protected bool ODCreateAllObject(short slaveId, short listType, out ushort[] indexes)
        {
            indexes = null;
            Err = EtherCATClient.SlaveObjectDictionaryCreateObject(EtherCATToolModel.MasterHandle, slaveId, listType, ref _phObject);
            if (Err != 0)
            {
                EtherCATToolModel.EtherCATErrors.ShowErrorOutput("SlaveODCreateObject", Err);
                return false;
            }
            short sizeIndexes =0;
            Err = EtherCAT_Utils.SlaveODGetObjectIndexesEx(EtherCATToolModel.MasterHandle,_phObject,out indexes,ref sizeIndexes);
            if (Err != 0)
            {
                
                var strr = EtherCATErrors.GetErrorMessage(Err, "SlaveODGetObjectIndexesEx");
                Log.Error("SlaveId=" + slaveId + " " + strr );
                this.SlaveODDestroyObject(_phObject);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Releases a handle from ODCreateAllObject; a failure is only reported, not thrown.
        /// </summary>
        protected void SlaveODDestroyObject(int phObject)
        {
            Err = EtherCATClient.SlaveObjectDictionaryDestroyObject(EtherCATToolModel.MasterHandle, phObject);
            if (Err != 0)
            {
                EtherCATToolModel.EtherCATErrors.ShowErrorTextMessage("SlaveODDestroyObject", Err, "");
            }
        }
        /// <summary>
        /// Integer types copy their byte width into valueLong through GetValue; for example, DINT
        /// takes four bytes. STRING returns the text up to the first zero byte and leaves valueLong
        /// at 0. Types without a case, such as REAL, leave valueLong at 0, and only STRING returns
        /// any text.
        /// </summary>
        protected static string GetODDataType(ODDataType type, byte[] valueByte, out long valueLong)
        {
            valueLong = 0;
            string retVal =string.Empty;
            switch (type)
            {
                case ODDataType.BOOL:
                    valueLong = GetValue(valueByte, 1);
                    break;
                case ODDataType.SINT:
                    valueLong = GetValue(valueByte, 1);
                    break;
                case ODDataType.INT:
                    valueLong = GetValue(valueByte, 2);
                    break;
                case ODDataType.DINT:
                    valueLong = GetValue(valueByte, 4);
                    break;
                case ODDataType.USINT:
                    valueLong = GetValue(valueByte, 1);
                    break;
                case ODDataType.UINT:
                    valueLong = GetValue(valueByte, 2);
                    break;
                case ODDataType.UDINT:
                    valueLong = GetValue(valueByte, 4);
                    break;
                case ODDataType.INT24:
                    valueLong = GetValue(valueByte, 3);
                    break;
                case ODDataType.INT40:
                    valueLong = GetValue(valueByte, 5);
                    break;
                case ODDataType.INT48:
                    valueLong = GetValue(valueByte, 6);
                    break;
                case ODDataType.INT56:
                    valueLong = GetValue(valueByte, 7);
                    break;
                case ODDataType.LINT:
                    valueLong = GetValue(valueByte, 8);
                    break;
                case ODDataType.UINT24:
                    valueLong = GetValue(valueByte, 3);
                    break;
                case ODDataType.UINT40:
                    valueLong = GetValue(valueByte, 5);
                    break;
                case ODDataType.UINT48:
                    valueLong = GetValue(valueByte, 6);
                    break;
                case ODDataType.UINT56:
                    valueLong = GetValue(valueByte, 7);
                    break;
                case ODDataType.ULINT:
                    valueLong = GetValue(valueByte, 8);
                    break;
                case ODDataType.STRING:
                    // i stops at the first zero byte, or at the buffer length when there is none,
                    // so the bytes 0x41 0x42 0x00 give "AB".
                    int i;
                    for (i = 0; i < valueByte.Length; i++ )
                    {
                        if (valueByte[i] == 0)
                        {
                            break;
                        }
                    }
                    retVal = Encoding.ASCII.GetString(valueByte);
                    retVal = retVal.Substring(0, i);
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Records a progress message in the tool's message list and the log. TraceErrorOperation
        /// does the same for the error list, also at Info level.
        /// </summary>
        protected void TraceOperation(string message)
        {
            EtherCATToolModel.AddInMessageList(message);
            Log.Info(message);
        }
        protected void TraceErrorOperation(string message)
        {
            EtherCATToolModel.AddInErrorList(message);
            Log.Info(message);
        }
        /// <summary>
        /// Refreshes values for the objects already in the CoE tree and does nothing while the
        /// master is offline. A top-level node with a nonzero hex index is read at each nonzero
        /// subindex child, or at subindex 0 when it has no children. Subindex 0 of an object with
        /// children is therefore never read here. Progress is sent as a percent of top-level nodes:
        /// node 3 of 12 gives 25.
        /// </summary>
        protected void UpdateODValue()
        {
            if (!EtherCATToolModel.OnlineMaster)
            {
                return;
            }

            TraceOperation(Properties.Resources.Update_Value_Mailbox_CoE_Command_Start);

            ushort[] indexes;
            // The list type is the selected type index plus one; the returned indexes are not used
            // here.
            ODCreateAllObject((short)_slaveId, (short)(_coEModel.SelectObiectTypeIndex + 1), out indexes);

            int j = 0;
            if (_coEModel.Model.Children.Count > 0)
            {

                foreach (var child in _coEModel.Model.Children)
                {
                    if (UpdateAll == false)
                    {
                        break;
                    }

                    // Pumps the UI message queue between reads so a cancel from the wait dialog
                    // can clear UpdateAll before the next object.
                    System.Windows.Forms.Application.DoEvents();
                    var hierarchyMailboxCoE = child as HierarchyMailboxCoE;
                    if (hierarchyMailboxCoE != null)
                    {

                        j++;
                        int value = (int)(((double)j / _coEModel.Model.Children.Count) * 100.0);
                        var args = new MailboxWaitedDialogEventArgs(ParamMailboxWaitedDialog.Value, value, 100);
                        _coEModel.EtherCATToolModel.InvokeMailboxWaitedDialogEvent(args);

                        int resultInt;
                        // Index text that fails to parse, or parses to 0, leaves resultInt at 0,
                        // and the node is skipped.
                        SyreLio.Core.Base.Strings.StringHelper.TryParseHexInt32(hierarchyMailboxCoE.Index, out resultInt);
                        if (resultInt != 0)
                        {
                            var childs = (List<HierarchyMailboxCoE>)_coEModel.Model.GetChildren(child);
                            if (childs != null && childs.Count > 0)
                            {

                                foreach (var child2 in childs)
                                {
                                    if (UpdateAll == false)
                                    {
                                        break;
                                    }
                                    // The subindex is parsed from the index text starting at its
                                    // eighth character. Text that fails to parse gives 0 and is
                                    // skipped like subindex 0.
                                    string subIndexStr = child2.Index.Substring(7);
                                    short subIndex;
                                    SyreLio.Core.Base.Strings.StringHelper.TryParseInt16(subIndexStr, out subIndex);
                                    if (subIndex != 0)
                                    {

                                        GetValue(child2, (ushort)resultInt, (byte)subIndex);

                                    }
                                }
                            }
                            else
                            {
                                GetValue(hierarchyMailboxCoE, (ushort)resultInt, 0x0);

                            }
                        }
                    }
                }
            }
            if (UpdateAll)
            {
                TraceOperation(Properties.Resources.Update_Value_Mailbox_CoE_Command_End);
            }
        }

        /// <summary>
        /// Reads one object or subindex into obj as decimal and hex text. A node without flags is
        /// left untouched, and one whose flags lack "R:" is shown as 0 without contacting the
        /// slave. A failed read adds a message naming the slave, the object and the master error to
        /// the error list, and keeps the old values.
        /// </summary>
        protected void GetValue(HierarchyMailboxCoE obj, ushort mindex, byte subIndex)
        {
            if (obj.Flags == null)
            {
                return;
            }
            if (!obj.Flags.Contains("R:"))
            {
                obj.ValueInHex = "0x0";
                obj.ValueInDec = "0";
                return;
            }
            int pcrcvBytes = 0;
            byte[] valueByte = new byte[128];
            int bufLen = 128;
            Err = EtherCAT_Utils.AddCoEObject(EtherCATToolModel.MasterHandle, (short)_slaveId, mindex, subIndex,
                service, timeout, ref valueByte, bufLen, ref pcrcvBytes);
        if (Err != 0)
        {
            var slaveName = EtherCATToolModel.SelectedSlaveConfig.SlaveMain.SlaveName;
            var objectName = EtherCATDriveXmlWrapper.ToStringHex(mindex, 4) + "." + subIndex;
            var mmcError = EtherCATDriveXmlWrapper.ToStringHex(Err, 4) + " " + Model.Errors.EtherCATErrors.GetErrorString(Err);
            var str = String.Format(Properties.Resources.Slave__0___Can_t_read_value_of_the_object__1___Master_error___2__, slaveName, objectName, mmcError);
            TraceErrorOperation(str);
            return;
        }
            long valueLong;
            // Type text is matched against enum names; "ENUM" is decoded again below as a two-byte
            // INT, whatever this lookup returned.
            ODDataType odDataType = GetODDataTypeEnum(obj.Type);
            var val = GetODDataType(odDataType, valueByte, out valueLong);

            if (obj.Type == "ENUM")
            {
                val = GetODDataType(ODDataType.INT, valueByte, out valueLong);
            }

            obj.ValueInDec = valueLong.ToString();
            // For example, valueLong 4660 gives ValueInDec "4660" and ValueInHex "0x1234". STRING
            // objects then overwrite both with the text.
            obj.ValueInHex = "0x" + valueLong.ToString("X");
            if (odDataType == ODDataType.STRING)
            {
                obj.ValueInHex = obj.ValueInDec = val;
            }
        }

        /// <summary>
        /// Widens the first length bytes into a long with BitConverter in machine byte order, with
        /// the upper bytes zero-filled. On a little-endian machine, 0x34 0x12 with length 2 gives
        /// 4660. Signed types are not sign-extended, so 0xFF 0xFF as INT gives 65535. valueByte
        /// must hold at least length bytes.
        /// </summary>
        protected static long GetValue(byte[] valueByte, int length)
        {
            var buffer = new byte[8];
            for (int i = 0; i < length; i++)
            {
                buffer[i] = valueByte[i];
            }
            return BitConverter.ToInt64(buffer, 0);
        }

        /// <summary>
        /// Linear search over codes 0x0000 to 0x001F, comparing enum names exactly and with case.
        /// It returns default(ODDataType) when nothing matches or type is null.
        /// </summary>
        protected static ODDataType GetODDataTypeEnum(string type)
        {
            for (int i = 0x0000; i < 0x0020; i++)
            {
                string val = ((ODDataType)i).ToString();
                if (val.Equals(type))
                {
                    return (ODDataType)i;
                }
            }
            return default(ODDataType);
        }
        #endregion
    }
}
