/*
 * Uploads a slave's CoE object dictionary as a UI command, using a BackgroundWorker as a
 * progress-and-cancel shell. Execute starts the worker; its DoWork reports progress once and then
 * parks. The progress handler calls Run on the synchronization context that started the worker,
 * and every master read happens there, with DoEvents between reads. Run builds ODEtherCAT objects
 * from the slave's dictionary through GetODObject, and when chosen it reloads the ESI table and
 * refreshes its values through the inherited UpdateODValue. StopProgressBackground, called at the
 * end of Run or from the dialog's cancel event, clears UpdateAll, cancels the worker and pulses
 * _workerLock so that DoWork ends and RunWorkerCompleted closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using SyreLio.Core.Base.Strings;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCAT.StaticUtility;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.Workspace.Action;
using SyreLio.Workspace.ViewModel;
using SyreLio.EtherCATConfig.Command.Mailbox;
using SyreLio.EtherCATConfig.Model;
using Common.Logging;


namespace SyreLio.EtherCATConfig.Command.Mailbox
{
    public class UpdateODMailboxCoECommand : UpdateMailbox, System.Windows.Input.ICommand
    {
        #region Fields

        /// <summary>
        /// Mirrors the model's UpdateODCoECommandEnabled. Execute clears it for the run, and only
        /// the cancel handler sets it back to true.
        /// </summary>
        private bool _updateOdcoECommandEnabled;
        /// <summary>
        /// Created once by StartProgressBackground and reused for every later run; its IsBusy state
        /// rejects overlapping runs.
        /// </summary>
        protected BackgroundWorker Worker;
        private static readonly ILog Logm = LogManager.GetLogger(typeof(UpdateODMailboxCoECommand));
        #endregion


        #region ICommand Members

        /// <summary>
        /// Occurs when changes occur that affect whether the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Always return true.
        /// </summary>
        /// <param name="parameter">command parameter</param>
        /// <returns>true</returns>
        public bool CanExecute(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute the update OD mailbox CoE command.
        /// </summary>
        /// <param name="parameter">command system notice argument</param>
        public void Execute(Object parameter)
        {
            Logm.Debug("UpdateODMailboxCoECommand Execute Start");
            _coEModel = parameter as MailboxCoEModel;
            if (_coEModel == null)
            {
                return;
            }
            if (Worker != null && Worker.IsBusy)
            {
                Logm.Debug("StartProgressBackground worker != null && worker.IsBusy -- > return");
                return;
            }
            // Run is not called here. It arrives later through the worker's progress event.
            if (!StartProgressBackground())
            {
                return;
            }
            _updateOdcoECommandEnabled = false;

            // The cancel handler is subscribed only with an online master. RunWorkerCompleted
            // unsubscribes it when online, and the handler also unsubscribes itself.
            if (_coEModel.EtherCATToolModel.OnlineMaster)
            {
                _coEModel.EtherCATToolModel.CancelMailboxWaitedDialogEvent += EtherCATToolModel_CancelMailboxWaitedDialogEvent;
                MailboxWaitedDialogEventArgs args = new MailboxWaitedDialogEventArgs(ParamMailboxWaitedDialog.Start, 0, 100);
                _coEModel.EtherCATToolModel.InvokeMailboxWaitedDialogEvent(args);
            }
            _coEModel.UpdateODCoECommandEnabled = _updateOdcoECommandEnabled;
        }

        /// <summary>
        /// Raised by the wait dialog's cancel, possibly during a DoEvents call inside Run. Clearing
        /// UpdateAll through StopProgressBackground makes the running loop stop before its next
        /// object. The handler then re-enables the command.
        /// </summary>
        private void EtherCATToolModel_CancelMailboxWaitedDialogEvent(object sender, EventArgs e)
        {
            TraceOperation(Properties.Resources.Cancel_Mailbox_CoE_Object_From_SDO);
            StopProgressBackground();
            _coEModel.EtherCATToolModel.CancelMailboxWaitedDialogEvent -= EtherCATToolModel_CancelMailboxWaitedDialogEvent;
            _updateOdcoECommandEnabled = true;
            _coEModel.UpdateODCoECommandEnabled = _updateOdcoECommandEnabled;
        }

        /// <summary>
        /// BackgroundWorker raises this on the synchronization context captured by RunWorkerAsync,
        /// so Run executes there rather than on the worker thread. The progress value and user
        /// state are ignored.
        /// </summary>
        protected void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Run();
        }

        /// <summary>
        /// Performs the whole read. With ObjectFromSDO it lists the selected dictionary through the
        /// master and replaces the table with the objects built from it. With ObjectFromESI, and
        /// only if not cancelled, it reloads the static table and reads its live values. It ends by
        /// stopping the worker even when there is no model, which lets RunWorkerCompleted close the
        /// dialog.
        /// </summary>
        protected void Run()
        {
            if (_coEModel != null)
            {

                EtherCATToolModel = _coEModel.EtherCATToolModel;
                // The slave id is the negated auto-increment address, so AutoIncAddr -2 gives 2;
                // it is stored in _slaveId for the inherited reads.
                _slaveId = -EtherCATToolModel.SelectedSlaveConfig.SlaveMain.AutoIncAddr;

                if (_coEModel.ObjectFromSDO)
                {
                    TraceOperation(Properties.Resources.Update_Mailbox_CoE_Object_From_SDO_Start);

                    ushort[] indexes;
                    // Fills _phObject, which GetODObject reads descriptions through. On failure
                    // indexes stays null and the table is left as it was.
                    ODCreateAllObject((short)_slaveId , (short)(_coEModel.SelectObiectTypeIndex + 1), out indexes);

                    if (indexes != null)
                    {
                        var oDEtherCATList = new List<ODEtherCAT>();
                        for (int i = 0; i < indexes.Length; i++)
                        {
                            if (UpdateAll == false)
                            {
                                break;
                            }
                            // Percent done before this index: index 5 of 20 gives 25, so the last
                            // value sent is below 100.
                            int value = (int)(((double)i / indexes.Length) * 100.0);
                            MailboxWaitedDialogEventArgs args = new MailboxWaitedDialogEventArgs(ParamMailboxWaitedDialog.Value, value, indexes.Length);
                            _coEModel.EtherCATToolModel.InvokeMailboxWaitedDialogEvent(args);
                            System.Windows.Forms.Application.DoEvents();
                            ushort index = indexes[i];
                            ODEtherCAT oDEtherCAT;
                            GetODObject((short)_slaveId, index, out oDEtherCAT);
                            if (oDEtherCAT != null)
                            {
                                oDEtherCATList.Add(oDEtherCAT);
                            }
                        }
                        // Also reached after a cancel, so the table then holds only the objects
                        // read so far.
                        _coEModel.UpdateODTable(oDEtherCATList);

                    }

                    if (UpdateAll)
                    {
                        TraceOperation(Properties.Resources.Update_Mailbox_CoE_Object_From_SDO_End);
                    }
                }
                // A cancel during the SDO pass leaves UpdateAll false and skips the ESI pass.
                if (_coEModel.ObjectFromESI && UpdateAll)
                {
                    TraceOperation(Properties.Resources.Update_Mailbox_CoE_Object_From_ESI_Start);
                    _coEModel.UpdateTableStatic();

                    if (UpdateAll)
                    {
                        TraceOperation(Properties.Resources.Update_Mailbox_CoE_Object_From_ESI_End);
                    }

                    // Reads values into the rows just loaded from the ESI table, opening the
                    // dictionary handle again inside UpdateODValue.
                    UpdateODValue();
                }
            }
            StopProgressBackground();

        }

        /// <summary>
        /// Builds one ODEtherCAT for index from its description and entry descriptions, reading
        /// each readable entry's value. On an early return, obj holds whatever was built so far, or
        /// null if the description failed, and Run adds any non-null obj.
        /// </summary>
        private bool GetODObject(short slaveId, ushort index, out ODEtherCAT obj)
        {
            obj = null;
            int res;
            byte sibIndex = 0;
            byte maxSubIndex = 0;
            byte dataType = 0;
            // Preallocated string for the native call to fill; the call is given 128 as the name
            // length.
            string name = EtherCAT_Utils.GetAllocatedString(1024);
            Err = EtherCATClient.SlaveObjectDictionaryGetDescription(EtherCATToolModel.MasterHandle, _phObject, index, ref maxSubIndex, ref dataType, 128, ref name);
            if (Err != 0)
            {

                // Error code 32771 goes through ShowError and returns false. Any other code is
                // only added to the error list and returns true, with obj null either way.
                if (Err != 32771)
                {
                    string slaveName = EtherCATToolModel.SelectedSlaveConfig.SlaveMain.SlaveName;
                    // sibIndex is still 0 here, so the message names subindex 0.
                    string objectName = EtherCATDriveXmlWrapper.ToStringHex(index, 4) + "." + sibIndex;
                    string mmcError = EtherCATDriveXmlWrapper.ToStringHex(Err, 4) + " " + Model.Errors.EtherCATErrors.GetErrorString(Err);
                    var str = String.Format(Properties.Resources.Slave__0___Can_t_read_value_of_the_object__1___Master_error___2__, slaveName, objectName, mmcError);
                    TraceErrorOperation(str);
                    return true;

                }
                ShowError(index, sibIndex);
                return false;
            }

            // For these two data type codes, the subindex 0 value is read with a one-byte buffer,
            // and its first byte replaces maxSubIndex from the description. A value of 4 makes the
            // loop below visit subindexes 0 to 4.
            if (dataType == 9 || dataType == 8)
            {
                int pcrcvBytes = 0;
                byte[] valueByte = new byte[128];
                res = 1;
                Err = EtherCAT_Utils.AddCoEObject(EtherCATToolModel.MasterHandle, slaveId, index, sibIndex, service, timeout, ref valueByte, res, ref pcrcvBytes);
                if (Err != 0)
                {
                    ShowError(index, sibIndex);
                    return false;
                }
                maxSubIndex = valueByte[0];

            }

            // Inclusive loop over subindexes; an entry whose description reports bitLen 0 is
            // skipped entirely.
            for (sibIndex = 0; sibIndex <= maxSubIndex; sibIndex++)
            {

                System.Windows.Forms.Application.DoEvents();
                res = 128;
                short subIndexDataType = 0;
                short bitLen = 0;
                byte objAccess = 0;
                short pdoMapping = 0;
                string subIndexName = EtherCAT_Utils.GetAllocatedString(1024);
                string units = EtherCAT_Utils.GetAllocatedString(1024);
                string eValue = EtherCAT_Utils.GetAllocatedString(1024);

                short enumTypeCode = 0;
                string enumeration = EtherCAT_Utils.GetAllocatedString(1024);

                // Any failing entry description abandons the rest of the object.
                Err = EtherCATClient.SlaveObjectDictionaryGetEntryDescriptionEx(EtherCATToolModel.MasterHandle, _phObject, index, sibIndex, ref objAccess,
                    ref subIndexDataType, ref bitLen, ref pdoMapping, ref enumTypeCode, ref subIndexName, ref units, ref eValue, res, ref enumeration);

                if (Err != 0)
                {
                    ShowError(index, sibIndex);
                    return false;
                }
                if (bitLen != 0)
                {
                    // Subindex 0 creates obj. For an object with further subindexes it becomes
                    // entry "0" without a value read; for a simple object, the flags and value are
                    // stored on obj itself.
                    if (sibIndex == 0)
                    {
                        var flags = new FlagsEtherCAT { ObjectAccess = objAccess };
                        string dataTypeStr = ((ODDataType)subIndexDataType).ToString();
                        obj = new ODEtherCAT
                        {
                            Index = index,
                            SubIndex = sibIndex,
                            Name = name,
                            DataType = dataTypeStr,
                            DataTypeNew = (SyreLio.EtherCAT.StaticUtility.DataTypeNew)dataType,
                            BitLen = bitLen,
                        };
                        if (maxSubIndex > 0)
                        {
                            var ef = new EntryODEtherCAT
                            {
                                Index = index,
                                SubIndex = sibIndex,
                                Name = subIndexName,
                                DataType = ((ODDataType)subIndexDataType).ToString(),
                                BitLen = bitLen
                            };
                            obj.EntryList.Add(sibIndex.ToString(CultureInfo.InvariantCulture), ef);
                        }
                        else
                        {
                            obj.Flags = flags;
                            if (obj.Flags.IsRead())
                            {

                                int pcrcvBytes = 0;
                                // The buffer is bitLen/8 + 1 bytes, so 3 for a 16-bit value and 1
                                // for a 1-bit value. This leaves room for the bytes GetODDataType
                                // reads for a matching type.
                                byte[] valueByte = new byte[bitLen / 8 + 1];
                                int bufLen = bitLen / 8 + 1;
                                Err = EtherCAT_Utils.AddCoEObject(EtherCATToolModel.MasterHandle, slaveId, index, sibIndex, service, timeout, ref valueByte, bufLen, ref pcrcvBytes);
                                if (Err != 0)
                                {
                                    ShowError(index, sibIndex);
                                    return false;
                                }
                                long valueLong;
                                string val = GetODDataType((ODDataType)subIndexDataType, valueByte, out valueLong);
                                obj.Value = valueLong;
                                obj.ValueStr = val;
                            }
                        }
                    }
                    else
                    {
                        // Subindexes above 0 become entries keyed by their number. Readable ones
                        // are read; the others get value 0 and a blank ValueStr.
                        var flags = new FlagsEtherCAT { ObjectAccess = objAccess };
                        if (flags.IsRead())
                        {
                            int pcrcvBytes = 0;
                            byte[] valueByte;
                            int bufLen;

                            // Both branches size the buffer to bitLen bytes, so 16 for a 16-bit
                            // entry.
                            if (GetODDataType((ODDataType)subIndexDataType) == "BOOL")
                            {
                                bufLen = bitLen;
                                valueByte = new byte[bitLen];
                            }
                            else
                            {
                                bufLen = bitLen;
                                valueByte = new byte[bitLen];
                            }
                            Err = EtherCAT_Utils.AddCoEObject(EtherCATToolModel.MasterHandle, slaveId, index, sibIndex, service, timeout, ref valueByte, bufLen, ref pcrcvBytes);

                            // A failed read leaves this subindex out of EntryList without any
                            // message.
                            if (Err == 0)
                            {
                                long valueLong;
                                string val;
                                string effectiveDataType;
                                // Data type codes from 0x0800 up are shown as ENUM, with the value
                                // taken from the first byte only, so a first byte of 0x05 gives 5.
                                if (subIndexDataType >= 0x0800)
                                {
                                    GetODDataType((ODDataType)subIndexDataType, valueByte, out valueLong);
                                    valueLong = valueByte[0];
                                    val = valueLong.ToString(CultureInfo.InvariantCulture);
                                    effectiveDataType = "ENUM";
                                }
                                else
                                {
                                    val = GetODDataType((ODDataType)subIndexDataType, valueByte, out valueLong);
                                    // Other types are labelled by ODDataTypeToString from the type
                                    // code and the bit length.
                                    effectiveDataType = EtherCATConfigCommand.ODDataTypeToString(subIndexDataType, bitLen);
                                }

                                var ef = new EntryODEtherCAT
                                {
                                    Index = index,
                                    SubIndex = sibIndex,
                                    Name = subIndexName,
                                    DataType = effectiveDataType,
                                    BitLen = bitLen,
                                    Flags = flags,
                                    Value = valueLong,
                                    ValueStr = val,
                                };
                                obj.EntryList.Add(sibIndex.ToString(), ef);
                            }
                        }
                        else
                        {
                            string dataType2 = EtherCATConfigCommand.ODDataTypeToString(subIndexDataType, bitLen);
                            var ef = new EntryODEtherCAT
                            {
                                Index = index,
                                SubIndex = sibIndex,
                                Name = subIndexName,
                                DataType = dataType2,
                                BitLen = bitLen,
                                Flags = flags,
                                Value = 0,
                                ValueStr = " ",
                            };
                            obj.EntryList.Add(sibIndex.ToString(), ef);
                        }
                    }
                }
            }
            return true;

        }

        /// <summary>
        /// Sends the error output a message with the slave name, the object as a four-digit hex
        /// index and a decimal subindex, and the current Err as a hex code plus text. It reads Err,
        /// so it must run before the next master call replaces it.
        /// </summary>
        private void ShowError(ushort index, byte subIndex)
        {
            string slaveName = EtherCATToolModel.SelectedSlaveConfig.SlaveMain.SlaveName;
            string objectName = EtherCATDriveXmlWrapper.ToStringHex(index, 4) + "." + subIndex;
            string mmcError = EtherCATDriveXmlWrapper.ToStringHex(Err, 4) + " " + Model.Errors.EtherCATErrors.GetErrorString(Err);
            var str = String.Format(Properties.Resources.Slave__0___Can_t_read_value_of_the_object__1___Master_error___2__, slaveName, objectName, mmcError);
            EtherCATToolModel.EtherCATErrors.ShowErrorOutput(str, Err);
        }

        /// <summary>
        /// Returns the enum name for the listed standard types and "User Data Type" for any other
        /// code. It is used only for the BOOL test in GetODObject.
        /// </summary>
        private string GetODDataType(ODDataType type)
        {
            switch (type)
            {
                case ODDataType.BOOL:
                case ODDataType.SINT:
                case ODDataType.INT:
                case ODDataType.DINT:
                case ODDataType.USINT:
                case ODDataType.UINT:
                case ODDataType.UDINT:
                case ODDataType.REAL:
                case ODDataType.STRING:
                case ODDataType.INT24:
                case ODDataType.LREAL:
                case ODDataType.INT40:
                case ODDataType.INT48:
                case ODDataType.INT56:
                case ODDataType.LINT:
                case ODDataType.UINT24:
                case ODDataType.UINT40:
                case ODDataType.UINT48:
                case ODDataType.UINT56:
                case ODDataType.ULINT:
                    return type.ToString();
            }
            return "User Data Type";
        }

        /// <summary>
        /// Returns false while a run is still parked. Handlers are attached only when the worker is
        /// first created, so reuse never doubles them. UpdateAll is set after RunWorkerAsync. The
        /// progress event that starts Run is posted to the calling context, so on a UI thread it is
        /// handled only after this method returns.
        /// </summary>
        protected bool StartProgressBackground()
        {
            Logm.Debug("Start StartProgressBackground");
            if (Worker != null && Worker.IsBusy)
            {
                Logm.Debug("StartProgressBackground worker != null && worker.IsBusy -- > return");
                return false;
            }
            if (Worker == null)
            {
                Worker = new BackgroundWorker()
                {
                    WorkerSupportsCancellation = true,
                    WorkerReportsProgress = true,
                };

                Worker.DoWork += WorkerDoWork;
                Worker.ProgressChanged += WorkerProgressChanged;
                Worker.RunWorkerCompleted += RunWorkerCompleted;
            }

            Worker.RunWorkerAsync();
            UpdateAll = true;
            Logm.Debug("End StartProgressBackground");
            return true;
        }

        /// <summary>
        /// The single progress report is what triggers Run; WorkerProgressChanged does not read the
        /// value 50 or the state.
        /// </summary>
        protected virtual void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            Worker.ReportProgress(50, StartEditEtherCATConfigState.AfterConfig);

            lock (_workerLock)
            {
                // Parks the worker thread so IsBusy stays true for the whole run, which blocks new
                // runs. It parks until StopProgressBackground has requested cancellation, so a
                // Pulse sent before Wait is not lost.
                while (!Worker.CancellationPending)
                {
                    Monitor.Wait(_workerLock);
                }
            }
        }

        /// <summary>
        /// Runs once DoWork returns after a stop. With an online master it unsubscribes the cancel
        /// handler, flags the model to close and sends Close to the wait dialog.
        /// </summary>
        protected void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_coEModel.EtherCATToolModel.OnlineMaster)
            {
                _coEModel.EtherCATToolModel.CancelMailboxWaitedDialogEvent -= EtherCATToolModel_CancelMailboxWaitedDialogEvent;
                _coEModel.RequestClose = true;
                MailboxWaitedDialogEventArgs args = new MailboxWaitedDialogEventArgs(ParamMailboxWaitedDialog.Close, 0, 100);
                _coEModel.EtherCATToolModel.InvokeMailboxWaitedDialogEvent(args);
            }
        }

        /// <summary>
        /// Called both by the cancel handler and at the end of Run. When the worker is busy, it
        /// requests cancellation and clears UpdateAll so the loops stop. The pulse then wakes
        /// DoWork, whose loop rechecks CancellationPending; a pulse with nothing waiting has no
        /// effect.
        /// </summary>
        protected void StopProgressBackground()
        {
            Logm.Debug("Start StopProgressBackground");
            if (Worker == null)
            {
                return;
            }

            if (Worker.IsBusy)
            {
                Worker.CancelAsync();
                System.Windows.Forms.Application.DoEvents();
                UpdateAll = false;
            }
            System.Windows.Forms.Application.DoEvents();

            lock (_workerLock)
            {
                Monitor.Pulse(_workerLock);
            }
        }
        #endregion
    }
}
