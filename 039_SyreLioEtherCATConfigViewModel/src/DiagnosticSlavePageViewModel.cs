/*
 * Shows live diagnostics of the selected EtherCAT slave in three read-only property lists: general
 * flags and counters, plus per-port counters for ports 0 and 1. Setting Visible while the master
 * is online starts a BackgroundWorker. The worker reads the slave once to build the lists, then
 * polls every 500 ms and rewrites item values in place by name. Hiding the page cancels the
 * worker, and a finished run restarts itself if the page is still visible and online. Each read
 * goes through GetData, which fills the shared fields slaveInfo, dlInfo and DiagData, so the Set
 * and Update methods only show current data when they run after it. A failed read marks the slave
 * offline in the general list and leaves the port lists as they were.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.EtherCATConfig.Command.DiagnosticSlave;
using SyreLio.EtherCATConfig.Model;
using SyreLio.View.Model;
namespace SyreLio.EtherCATConfig.ViewModel
{
    /// <summary>
    /// The three list properties raise PropertyChanged only when a whole list is replaced; later
    /// value changes go through IPropItem.SetValue on the items already in the list.
    /// </summary>
    public class DiagnosticSlavePageViewModel :IEtherCATConfigPageViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Replaced as a whole by SetParametersGeneralDiagnostics and edited in place by
        /// UpdateParametersGeneralDiagnostics. It starts empty, so updates made before the first
        /// build find no items and do nothing.
        /// </summary>
        private ObservableCollection<IPropItem> propertyListGeneralDiagnostics = new ObservableCollection<IPropItem>();
        /// <summary>
        /// The A list shows the Port0 fields of slaveInfo and the B list shows the Port1 fields.
        /// </summary>
        private ObservableCollection<IPropItem> propertyListPortDiagnosticsA = new ObservableCollection<IPropItem>();
        private ObservableCollection<IPropItem> propertyListPortDiagnosticsB = new ObservableCollection<IPropItem>();
        private EtherCATConfigToolModel etherCATToolModel;
        /// <summary>
        /// Filled by reference in GetData through EtherCATClient.GetDiagnostics; its dwDiagState
        /// bits and per-port byte counters feed the lists. After a failed read it keeps whatever
        /// that call left in it.
        /// </summary>
        private ECAT_SLAVE_DIAGNOSTIC_INFO_IDL slaveInfo;
        /// <summary>
        /// Two-byte buffer filled by EtherCAT_Utils.GetDLStatus. It is allocated in the
        /// constructor, so the general list has bytes to read even before any successful read.
        /// </summary>
        private byte[] dlInfo;
        /// <summary>
        /// 32-byte buffer read from slave memory in GetData, created on the first call and reused
        /// after that. GetDiagnosticValue takes the processing unit, PDI and forwarded RX values
        /// from it.
        /// </summary>
        private byte[] DiagData;
        /// <summary>
        /// Backing value of Visible; the worker loop and WorkerRunCompleted both check it to decide
        /// whether polling continues.
        /// </summary>
        private bool visible;
        /// <summary>
        /// Single worker that does all polling; cancellation is enabled so hiding the page can stop
        /// it.
        /// </summary>
        private readonly BackgroundWorker worker;

        public EtherCATConfigToolModel EtherCATToolModel
        {
            get { return etherCATToolModel; }
            set { etherCATToolModel = value; }
        }

        public string Header => Properties.Resources.DiagnosticHeader;

        public EtherCATConfigPageModelID ID => EtherCATConfigPageModelID.SlaveDiagnostic;

        /// <summary>
        /// Setting true starts polling only when the master is online and the worker is idle;
        /// setting false requests cancellation. The poll loop also tests Visible on each pass, so a
        /// hidden page stops polling within one pass either way.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (visible)
                {
                    if (etherCATToolModel.OnlineMaster)
                    {
                        // A worker still finishing is restarted from WorkerRunCompleted.
                        if (!worker.IsBusy)
                        {
                            Log.Debug("RunWorkerAsync");
                            worker.RunWorkerAsync();
                        }
                    }
                }
                else
                {
                    if (worker.IsBusy)
                    {
                        worker.CancelAsync();
                        Log.Debug("CancelAsync");
                    }
                }
            }
        }




        /// <summary>
        /// Replacing the list raises PropertyChanged so listeners get the new collection; the two
        /// port list setters work the same way.
        /// </summary>
        public ObservableCollection<IPropItem> PropertyListGeneralDiagnostics
        {

            get { return propertyListGeneralDiagnostics; }

            set
            {
                propertyListGeneralDiagnostics = value;

                OnPropertyChanged("PropertyListGeneralDiagnostics");
            }
        }

        public ObservableCollection<IPropItem> PropertyListPortDiagnosticsA
        {

            get { return propertyListPortDiagnosticsA; }

            set
            {
                propertyListPortDiagnosticsA = value;

                OnPropertyChanged("PropertyListPortDiagnosticsA");
            }
        }

        public ObservableCollection<IPropItem> PropertyListPortDiagnosticsB
        {

            get { return propertyListPortDiagnosticsB; }

            set
            {
                propertyListPortDiagnosticsB = value;

                OnPropertyChanged("PropertyListPortDiagnosticsB");
            }
        }

        /// <summary>
        /// Reset command fetched from the shared CommandRepository by the ResertCommandDs type;
        /// this view model only exposes it.
        /// </summary>
        public ICommand SiResertAllCommand { get; set; }

        /// <summary>
        /// Wires the worker's DoWork and completion handlers. Nothing is read from the master until
        /// Visible is set to true.
        /// </summary>
        public DiagnosticSlavePageViewModel()
        {
            dlInfo=new byte[2];
            SiResertAllCommand = CommandRepository.Instance.GetCommand(typeof(ResertCommandDs));
            worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            worker.DoWork += WorkerDoWork;
            worker.RunWorkerCompleted += WorkerRunCompleted;
        }

        /// <summary>
        /// Runs when a polling run ends. It starts a new run if the old one ended without an
        /// exception and the page is still visible and online. This covers Visible being set back
        /// to true while the old run was still busy, when the setter skipped the start. After an
        /// exception, polling stays stopped until Visible is set to true again.
        /// </summary>
        private void WorkerRunCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null && visible && etherCATToolModel.OnlineMaster && !worker.IsBusy)
            {
                Log.Debug("RunWorkerAsync");
                worker.RunWorkerAsync();
            }
        }


        #region General Diagnostics


        /// <summary>
        /// Builds a fresh general list from the last read data and publishes it with a single
        /// PropertyChanged through the property setter. When offline is true, the Offline item is
        /// forced to "true" instead of taking bit 0 of dwDiagState. Flags are stored as the strings
        /// "true" and "false".
        /// </summary>
        public void SetParametersGeneralDiagnostics(bool offline)
        {
            string info;
            // The online position is the negated auto-increment address: an AutoIncAddr of -3
            // gives 3, and an AutoIncAddr of 0 stays 0.
            var  AutoIncAddr = -etherCATToolModel.SelectedSlaveConfig.SlaveMain.AutoIncAddr;
            var list = new ObservableCollection<IPropItem>();

        

            var OnlinePosition = new PropItem<int>
            {
                Category = Properties.Resources.DiagnosticSlavePageViewModel_1__General_Diagnostics,
                DisplayName = Properties.Resources.DiagnosticSlavePageViewModels_Online_Position,
                IsReadOnly = true,
                Name = "OnlinePosition",
                Type = EPropertyType.int_type,
                Value = AutoIncAddr
            };
            list.Add(OnlinePosition);

      
            if (offline)
            {
                info = "true";
            }
            else
            {

                info = (slaveInfo.dwDiagState & 1) != 0 ? "true" : "false";
            }

       
            var Offline = new PropItem<string>
            {
                Category =Properties.Resources.DiagnosticSlavePageViewModel_1__General_Diagnostics,
                DisplayName =Properties.Resources.DiagnosticSlavePageViewMode_Offline,
                IsReadOnly = true,
                Name = "Offline",
                Type = EPropertyType.bool_type,
                Value = info
            };
            list.Add(Offline);
      

            // The dwDiagState bits map to items as follows: value 1 to Offline, 2 to
            // WrongEtherCATState, 8 to WrongDeviceType, 16 to InitializationFailed and 32 to
            // MailboxInitializationFailed; value 4 is not shown. Example: a dwDiagState of 0x0A (8
            // + 2) sets only WrongEtherCATState and WrongDeviceType.
            info = (slaveInfo.dwDiagState & 2) != 0 ? "true" : "false";

        
            var WrongEtherCATState = new PropItem<string>
            {
                Category =Properties.Resources.DiagnosticSlavePageViewModel_1__General_Diagnostics,
                DisplayName =Properties.Resources.DiagnosticSlavePageViewModel_Wrong_EtherCAT_State,
                IsReadOnly = true,
                Name = "WrongEtherCATState",
                Type = EPropertyType.bool_type,
                Value = info
            };
            list.Add(WrongEtherCATState);
     

            info = (slaveInfo.dwDiagState & 8) != 0 ? "true" : "false";

          
            var WrongDeviceType = new PropItem<string>
            {
                Category =Properties.Resources.DiagnosticSlavePageViewModel_1__General_Diagnostics,
                DisplayName =Properties.Resources.DiagnosticSlavePageViewModel_Wrong_Device_Type,
                IsReadOnly = true,
                Name = "WrongDeviceType",
                Type = EPropertyType.bool_type,
                Value = info
            };
            list.Add(WrongDeviceType);


            info = (slaveInfo.dwDiagState & 16) != 0 ? "true" : "false";
        

            var InitializationFailed = new PropItem<string>
            {
                Category = Properties.Resources.DiagnosticSlavePageViewModel_1__General_Diagnostics,
                DisplayName =Properties.Resources.DiagnosticSlavePageViewModel_Initialization_Failed,
                IsReadOnly = true,
                Name = "InitializationFailed",
                Type = EPropertyType.bool_type,
                Value = info
            };
            list.Add(InitializationFailed);


            info = (slaveInfo.dwDiagState & 32) != 0 ? "true" : "false";
          

            var MailboxInitializationFailed = new PropItem<string>
            {
                Category =Properties.Resources.DiagnosticSlavePageViewModel_1__General_Diagnostics,
                DisplayName =Properties.Resources.DiagnosticSlavePageViewModel_Mailbox_Initialization_Failed,
                IsReadOnly = true,
                Name = "MailboxInitializationFailed",
                Type = EPropertyType.bool_type,
                Value = info
            };
            list.Add(MailboxInitializationFailed);


            // BitHelper32 combines the two DL status bytes into one 16-bit value; only the bit
            // with value 2 is shown, as PDIWatchdogExpired.
            var val = BitHelper32.Uint16FromByteArray(dlInfo);

            info = (val & 2) != 0 ? "true" : "false";

            var PDIWatchdogExpired = new PropItem<string>
            {
                Category =Properties.Resources.DiagnosticSlavePageViewModel_1__General_Diagnostics,
                DisplayName =Properties.Resources.DiagnosticSlavePageViewModel_PDI_Watchdog_Expired,
                IsReadOnly = true,
                Name = "PDIWatchdogExpired",
                Type = EPropertyType.bool_type,
                Value = info
            };
            list.Add(PDIWatchdogExpired);


    

                // These two items come from DiagData and are set only when the list is built.
                // UpdateParametersGeneralDiagnostics does not refresh them, so they keep the
                // values from the build's read.
                var temp = EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.ECATProcessingUnitError, DiagData);
                info = temp.ToString() ;

                var ECatProcessingUnitError = new PropItem<string>
                {
                    Category =Properties.Resources.DiagnosticSlavePageViewModel_1__General_Diagnostics,
                    DisplayName =Properties.Resources.DiagnosticSlavePageViewModel_ECatProcessingUnitError,
                    IsReadOnly = true,
                    Name = "ECatProcessingUnitError",
                    Type = EPropertyType.bool_type,
                    Value = info
                };
                list.Add(ECatProcessingUnitError);


                info = EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PDIErrorCounter, DiagData).ToString() ;

                var PDIErrorCounter = new PropItem<string>
                {
                    Category =Properties.Resources.DiagnosticSlavePageViewModel_1__General_Diagnostics,
                    DisplayName =Properties.Resources.DiagnosticSlavePageViewModel_PDIErrorCounter,
                    IsReadOnly = true,
                    Name = "PDIErrorCounter",
                    Type = EPropertyType.bool_type,
                    Value = info
                };
                list.Add(PDIErrorCounter);
                // Assigning through the property raises PropertyChanged once, for the finished
                // list.
                PropertyListGeneralDiagnostics = list;
      

        }

        /// <summary>
        /// Rewrites the values of existing general items by name from the last GetData data. It
        /// creates no new list and raises no list-level PropertyChanged. Here Offline is first
        /// computed from bit 0 and then overridden when offline is true; the result matches
        /// SetParametersGeneralDiagnostics.
        /// </summary>
        public void UpdateParametersGeneralDiagnostics(bool offline)
        {
            string info;
            var AutoIncAddr = -etherCATToolModel.SelectedSlaveConfig.SlaveMain.AutoIncAddr;

           
            SetValueParameterGeneral("OnlinePosition", AutoIncAddr.ToString());

          
            info = (slaveInfo.dwDiagState & 1) != 0 ? "true" : "false";

            if (offline)
            {
                info = "true";
            }

           
            SetValueParameterGeneral("Offline", info);

          
            info = (slaveInfo.dwDiagState & 2) != 0 ? "true" : "false";

         
            SetValueParameterGeneral("WrongEtherCATState", info);

     
            info = (slaveInfo.dwDiagState & 8) != 0 ? "true" : "false";

      
            SetValueParameterGeneral("WrongDeviceType", info);


            info = (slaveInfo.dwDiagState & 16) != 0 ? "true" : "false";

          
            SetValueParameterGeneral("InitializationFailed", info);

            info = (slaveInfo.dwDiagState & 32) != 0 ? "true" : "false";

         
            SetValueParameterGeneral("MailboxInitializationFailed", info);


            var val = BitHelper32.Uint16FromByteArray(dlInfo);

            info = (val & 2) != 0 ? "true" : "false";

          
            SetValueParameterGeneral("PDIWatchdogExpired", info);

        }
        /// <summary>
        /// Finds the first item with the given Name and passes the string to its SetValue. A name
        /// with no matching item is ignored, which is what happens while the list has not been
        /// built yet.
        /// </summary>
        private void SetValueParameterGeneral(string name, string value)
        {
            var item = PropertyListGeneralDiagnostics.FirstOrDefault(x => x.Name == name);
            if (item == null) { return; }
            item.SetValue(value);
        }

        #endregion



        #region Port Diagnostics A

        /// <summary>
        /// Rebuilds the port A list from the Port0 counters of slaveInfo plus the port A forwarded
        /// RX value taken from DiagData.
        /// </summary>
        public void SetParametersPortDiagnosticsA()
        {
            // The new collection is filled first and PropertyChanged is raised once all items are
            // added.
            propertyListPortDiagnosticsA=new ObservableCollection<IPropItem>();



            var RxErrors = new PropItem<byte>
            {
                Category = Properties.Resources.DiagnosticSlavePageViewModel_Port_Diagnostic,
                DisplayName = Properties.Resources.DiagnosticSlavePageViewModel_Rx_Errors,
                IsReadOnly = true,
                Name = "RxErrors",
                Type = EPropertyType.int_type,
                Value = slaveInfo.byRXErrorsPort0
            };
            PropertyListPortDiagnosticsA.Add(RxErrors);



            var invalidFrames = new PropItem<byte>
            {
                Category = Properties.Resources.DiagnosticSlavePageViewModel_Port_Diagnostic,
                DisplayName = Properties.Resources.DiagnosticSlavePageViewModel_Invalid_Frames,
                IsReadOnly = true,
                Name = "InvalidFrames",
                Type = EPropertyType.int_type,
                Value = slaveInfo.byInvalidFramesPort0
            };
            PropertyListPortDiagnosticsA.Add(invalidFrames);

     

            var lostlinks = new PropItem<byte>
            {
                Category = Properties.Resources.DiagnosticSlavePageViewModel_Port_Diagnostic,
                DisplayName = Properties.Resources.DiagnosticSlavePageViewModel_Lost_Links,
                IsReadOnly = true,
                Name = "LostLinks",
                Type = EPropertyType.int_type,
                Value = slaveInfo.byLostLinkErrorsPort0
            };
            PropertyListPortDiagnosticsA.Add(lostlinks);
           

         

            var forwardedlinks = new PropItem<byte>
            {
                Category = Properties.Resources.DiagnosticSlavePageViewModel_Port_Diagnostic,
                DisplayName = Properties.Resources.DiagnosticSlavePageViewModel_Forwarded_Links,
                IsReadOnly = true,
                Name = "ForwardedLinks",
                Type = EPropertyType.int_type,
                Value = slaveInfo.byForwardedRXErrorsPort0
            };
            PropertyListPortDiagnosticsA.Add(forwardedlinks);


        

            // Read from DiagData and not touched by UpdateParametersPortDiagnosticsA, so this item
            // keeps the value read when the list was built.
            var forwardedRxError = new PropItem<byte>
            {
                Category = Properties.Resources.DiagnosticSlavePageViewModel_Port_Diagnostic,
                DisplayName = Properties.Resources.DiagnosticSlavePageViewModel_Forwarded_RX_Error,
                IsReadOnly = true,
                Name = "forwardedRxError",
                Type = EPropertyType.int_type,
                Value = EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PortA_ForwardedRXError, DiagData)
            };
            PropertyListPortDiagnosticsA.Add(forwardedRxError);
            OnPropertyChanged("PropertyListPortDiagnosticsA");

           

        }

        /// <summary>
        /// Same layout as port A, but built from the Port1 fields and the port B entry of DiagData.
        /// The field is replaced directly and the getter then returns the new collection, so every
        /// Add goes to the new list before PropertyChanged is raised.
        /// </summary>
        public void SetParametersPortDiagnosticsB()
        {
            propertyListPortDiagnosticsB = new ObservableCollection<IPropItem>();



            var RxErrors = new PropItem<byte>
            {
                Category = Properties.Resources.DiagnosticSlavePageViewModel_Port_Diagnostic,
                DisplayName = Properties.Resources.DiagnosticSlavePageViewModel_Rx_Errors,
                IsReadOnly = true,
                Name = "RxErrors",
                Type = EPropertyType.int_type,
                Value = slaveInfo.byRXErrorsPort1
            };
            PropertyListPortDiagnosticsB.Add(RxErrors);



            var invalidFrames = new PropItem<byte>
            {
                Category = Properties.Resources.DiagnosticSlavePageViewModel_Port_Diagnostic,
                DisplayName = Properties.Resources.DiagnosticSlavePageViewModel_Invalid_Frames,
                IsReadOnly = true,
                Name = "InvalidFrames",
                Type = EPropertyType.int_type,
                Value = slaveInfo.byInvalidFramesPort1
            };
            PropertyListPortDiagnosticsB.Add(invalidFrames);



            var lostlinks = new PropItem<byte>
            {
                Category = Properties.Resources.DiagnosticSlavePageViewModel_Port_Diagnostic,
                DisplayName = Properties.Resources.DiagnosticSlavePageViewModel_Lost_Links,
                IsReadOnly = true,
                Name = "LostLinks",
                Type = EPropertyType.int_type,
                Value = slaveInfo.byLostLinkErrorsPort1
            };
            PropertyListPortDiagnosticsB.Add(lostlinks);




            var forwardedlinks = new PropItem<byte>
            {
                Category = Properties.Resources.DiagnosticSlavePageViewModel_Port_Diagnostic,
                DisplayName = Properties.Resources.DiagnosticSlavePageViewModel_Forwarded_Links,
                IsReadOnly = true,
                Name = "ForwardedLinks",
                Type = EPropertyType.int_type,
                Value = slaveInfo.byForwardedRXErrorsPort1
            };
            PropertyListPortDiagnosticsB.Add(forwardedlinks);





            // As for port A, this value is set only here and is not refreshed by the update
            // method.
            var forwardedRxError = new PropItem<byte>
            {
                Category = Properties.Resources.DiagnosticSlavePageViewModel_Port_Diagnostic,
                DisplayName = Properties.Resources.DiagnosticSlavePageViewModel_Forwarded_RX_Error,
                IsReadOnly = true,
                Name = "forwardedRxError",
                Type = EPropertyType.int_type,
                Value = EtherCAT_Utils.GetDiagnosticValue(DiagnosticsBuffData.PortB_ForwardedRXError, DiagData)
            };
            PropertyListPortDiagnosticsB.Add(forwardedRxError);
            OnPropertyChanged("PropertyListPortDiagnosticsB");



        }

        /// <summary>
        /// Writes the four port 0 counters from slaveInfo into the existing items, matched by Name.
        /// </summary>
        public void UpdateParametersPortDiagnosticsA()
        {
            SetValueParameterPortDiagnosticsA("RxErrors", slaveInfo.byRXErrorsPort0);
            SetValueParameterPortDiagnosticsA("InvalidFrames", slaveInfo.byInvalidFramesPort0);
            SetValueParameterPortDiagnosticsA("LostLinks", slaveInfo.byLostLinkErrorsPort0);
            SetValueParameterPortDiagnosticsA("ForwardedLinks", slaveInfo.byForwardedRXErrorsPort0);
            }

        /// <summary>
        /// Port 1 counterpart of UpdateParametersPortDiagnosticsA.
        /// </summary>
        public void UpdateParametersPortDiagnosticsB()
        {
            SetValueParameterPortDiagnosticsB("RxErrors", slaveInfo.byRXErrorsPort1);
            SetValueParameterPortDiagnosticsB("InvalidFrames", slaveInfo.byInvalidFramesPort1);
            SetValueParameterPortDiagnosticsB("LostLinks", slaveInfo.byLostLinkErrorsPort1);
            SetValueParameterPortDiagnosticsB("ForwardedLinks", slaveInfo.byForwardedRXErrorsPort1);
        }

        /// <summary>
        /// Same lookup as SetValueParameterGeneral but takes a byte value; names with no item, as
        /// in an empty list, are skipped.
        /// </summary>
        private void SetValueParameterPortDiagnosticsA(string name, byte value)
        {
            var item = PropertyListPortDiagnosticsA.FirstOrDefault(x => x.Name == name);
            if (item == null) { return; }
            item.SetValue(value);
        }
        private void SetValueParameterPortDiagnosticsB(string name, byte value)
        {
            var item = PropertyListPortDiagnosticsB.FirstOrDefault(x => x.Name == name);
            if (item == null) { return; }
            item.SetValue(value);
        }


        #endregion

        #region worker

        /// <summary>
        /// Runs on the worker thread. The first read builds all three lists, and each later pass
        /// rereads and updates values in place. A failed read updates only the general list, with
        /// Offline forced to true, so the port counters keep their last values.
        /// </summary>
        private void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            Log.Debug("Start WorkerDoWork");
            UpdateData();

            // Visible and OnlineMaster are rechecked before each pass, so a change to either one
            // ends the run even without CancelAsync.
            while (Visible && EtherCATToolModel.OnlineMaster)
            {
                if (GetData())
                {
                    UpdateParametersGeneralDiagnostics(false);
                    UpdateParametersPortDiagnosticsA();
                    UpdateParametersPortDiagnosticsB();
                }
                else
                {
                    UpdateParametersGeneralDiagnostics(true);
                }

                // Cancellation is checked after the updates, so the current pass always finishes
                // before the run stops; otherwise the loop waits 500 ms before the next pass.
                if (worker.CancellationPending)
                {
                    Log.Debug("Is CancellationPending");
                    break;
                }
                Thread.Sleep(500);
            }

            Log.Debug("Stop WorkerDoWork");
        }

        /// <summary>
        /// Initial build for each run. On a successful read all three lists are created. On failure
        /// only the general list is built, with Offline set to true, and the port lists stay as
        /// they were, which is empty on the first run.
        /// </summary>
        private void UpdateData()
        {
            if (GetData())
            {
                SetParametersGeneralDiagnostics(false);
                SetParametersPortDiagnosticsA();
                SetParametersPortDiagnosticsB();
            }
            else
            {
                SetParametersGeneralDiagnostics(true);
            }
        }

        /// <summary>
        /// Reads the selected slave in three steps, and every result lands in the shared fields
        /// that the Set and Update methods read afterwards. It returns false when GetDiagnostics or
        /// GetDLStatus reports a nonzero error, after reporting it through EtherCATErrors.
        /// Otherwise it returns true once the DiagData read has run.
        /// </summary>
        private bool GetData()
        {

            // The position is the negated auto-increment address cast to short, passed by
            // reference to both the diagnostics and DL status calls.
            var slaveID = (short)-etherCATToolModel.SelectedSlaveConfig.SlaveMain.AutoIncAddr;
            int error = 0;

            ECAT_MASTER_DIAGNOSTIC_INFO_IDL masterInfo = new ECAT_MASTER_DIAGNOSTIC_INFO_IDL();

            error = EtherCATClient.GetDiagnostics(etherCATToolModel.MasterHandle,
                ref masterInfo,
                1,
                ref slaveID,

                ref slaveInfo);
            if (error != 0)
            {
                // Only this failure is also written to the log, with the error as at least four
                // hex digits, for example 0x001A.
                Log.Error($"EtherCATClient.GetDiagnostics slaveID={slaveID}, error=0x{error:X4}");
                etherCATToolModel.EtherCATErrors.ShowErrorOutput("GetDiagnostics", error);
                return false;
            }


            error = EtherCAT_Utils.GetDLStatus(etherCATToolModel.MasterHandle,
                1,
                ref slaveID,
                ref dlInfo);

            if (error != 0)
            {
                etherCATToolModel.EtherCATErrors.ShowErrorOutput("GetDLStatus", error);
                return false;
            }

            // ReadMemoryByPosIndex takes an array of positions; here it holds only this slave.
            var positions = new[] { slaveID };

            // Allocated once at the 32-byte size that the read below requests, then reused on
            // later calls.
            if (DiagData == null)
            {
                DiagData = new byte[32];
            }

            error = EtherCAT_Utils.ReadMemoryByPosIndex(etherCATToolModel.MasterHandle, 1, positions, 768, 32, ref DiagData);

            return true;
        }

        #endregion



        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for one property; a handler exception is logged and not rethrown.
        /// These calls also run on the worker thread, where an escaping exception would end the run
        /// and, through e.Error, keep WorkerRunCompleted from restarting it.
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
            catch (Exception ex)
            {
                Log.Error($"Exception in OnPropertyChanged({name})", ex);
            }
        }
        /// <summary>
        /// Shared logger for the class, used for worker start, stop and cancellation traces and for
        /// read errors.
        /// </summary>
        static readonly ILog Log = LogManager.GetLogger(typeof(DiagnosticSlavePageViewModel));
    }
}
