/*
 * Keeps a slave state page up to date by polling one EtherCAT slave in the background while the
 * page is visible and the master is online. Showing the page starts a BackgroundWorker, and hiding
 * it cancels the worker. Every pass of about 500 ms reads the slave's state byte, then its DL
 * status, and, when the error flag is set, its AL status code. The results go into the shared
 * StatePageModel that the page binds to. A restart flag covers the page being shown again while
 * the previous worker is still finishing.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.Base.Utils;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCATConfig.Command.DiagnosticSlave;
using SyreLio.EtherCATConfig.Command.Properties;
using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.ViewModel.Properties;
using Resources = SyreLio.EtherCATConfig.ViewModel.Properties.Resources;

namespace SyreLio.EtherCATConfig.ViewModel
{
    public class StatePageViewModel : IEtherCATConfigPageViewModel, INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(StatePageViewModel));

        private EtherCATConfigToolModel _etherCATToolModel;
        private int _errOld;
        private string _slaveName;
        private StatePageModel _statePageModel;
        private bool _visible;
        private bool _isAcknowledgeError;
        /// <summary>
        /// Set when WorkerDoWork starts and reset on each of its exit paths, so it is signaled only
        /// while the polling loop is running.
        /// </summary>
        private System.Threading.EventWaitHandle workerCompleted_wh;
        private readonly BackgroundWorker _worker;
        /// <summary>
        /// Records that the page was shown again while the worker was still busy.
        /// WorkerRunWorkerCompleted reads it to start a new run.
        /// </summary>
        private bool _restartWorker;

        public EtherCATConfigToolModel EtherCATToolModel
        {
            get { return _etherCATToolModel; }
            // Depends on _statePageModel already existing, which the constructor guarantees.
            set
            {
                _etherCATToolModel = value;
                _statePageModel.EtherCATToolModel = _etherCATToolModel;
            }
        }

        public string Header
        {
            get { return Resources.StatePageHeader; }
        }

        public EtherCATConfigPageModelID ID
        {
            get { return EtherCATConfigPageModelID.SlaveState; }
        }

        public StatePageModel StatePageModel
        {
            get { return _statePageModel; }
            set
            {
                _statePageModel = value;
                OnPropertyChanged("StatePageModel");
            }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;

                // Processes pending window messages before the worker is started or stopped.
                Application.DoEvents();

                if (_etherCATToolModel == null)
                    return;
                
                // Negates the stored auto-increment address to get the position passed to the
                // driver. For example, AutoIncAddr 3 gives -3, shown as "-3".
                short autoIncAddr = (short)(0 - EtherCATToolModel.SelectedSlaveConfig.SlaveMain.AutoIncAddr);
                _statePageModel.OnlinePosition = autoIncAddr.ToString(CultureInfo.InvariantCulture);

                if (!_visible && _etherCATToolModel.OnlineMaster) // Stopping the worker
                {
                    // Cleared first so that a pending restart does not bring the worker back after
                    // the page is hidden.
                    _restartWorker = false;
                    if (_worker.IsBusy)
                    {   
                        _worker.CancelAsync();
                        // Waits up to 100 ms on the handle, which stays signaled while the loop is
                        // still inside WorkerDoWork.
                        if (!workerCompleted_wh.WaitOne(100))
                            return;
                    }
                }
                else if (_visible && _etherCATToolModel.OnlineMaster)  // Starting the worker
                {
                    if (!_worker.IsBusy)
                    {
                        _worker.RunWorkerAsync();
                    }
                    else
                    {
                        // A worker still finishing is restarted from WorkerRunWorkerCompleted.
                        _restartWorker = true;
                    }
                }            
            }
        }
        
        public bool IsAcknowledgeError
        {
            get { return _isAcknowledgeError; }
            set
            {
                _isAcknowledgeError = value;
                OnPropertyChanged("IsAcknowledgeError");
            }
        }

        /// <summary>
        /// Creates the page model before anything else, because the EtherCATToolModel setter writes
        /// into it. The slave state commands are fetched from the shared CommandRepository.
        /// </summary>
        public StatePageViewModel()
        {
            _statePageModel = new StatePageModel();

            ResertAllCommandSlave = CommandRepository.Instance.GetCommand(typeof(SafeOperationalCommandSlave));
            InitCommandSlave = CommandRepository.Instance.GetCommand(typeof(InitCommandSlave));
            PreOperationalCommandSlave = CommandRepository.Instance.GetCommand(typeof(PreOperationalCommandSlave));
            SafeOperationalCommandSlave = CommandRepository.Instance.GetCommand(typeof(SafeOperationalCommandSlave));
            OperationaCommandSlave = CommandRepository.Instance.GetCommand(typeof(OperationaCommandSlave));
            BootstrapCommandSlave = CommandRepository.Instance.GetCommand(typeof(BootstrapCommandSlave));
            AcknowledgeErrorCommandSlave = CommandRepository.Instance.GetCommand(typeof(AcknowledgeErrorCommandSlave));

            // Initialize and automatically refresh the slave state
            workerCompleted_wh = new ManualResetEvent(false);
            // Cancellation has to be enabled, or the CancelAsync calls in Visible and
            // StopBackgroundWorker would throw.
            _worker = new BackgroundWorker() { WorkerSupportsCancellation = true };
            _worker.DoWork += WorkerDoWork;
            _worker.RunWorkerCompleted += WorkerRunWorkerCompleted;
        }

        private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Reads the flag and clears it before acting, so one restart request starts at most
            // one new run. The new run starts only if the page is still visible and the master is
            // still online.
            bool restart = _restartWorker;
            _restartWorker = false;
            if (restart && _visible && _etherCATToolModel.OnlineMaster && !_worker.IsBusy)
            {
                _worker.RunWorkerAsync();
            }
        }

        public ICommand ResertAllCommandSlave { get; set; }
        public ICommand InitCommandSlave { get; set; }
        public ICommand PreOperationalCommandSlave { get; set; }
        public ICommand SafeOperationalCommandSlave { get; set; }
        public ICommand OperationaCommandSlave { get; set; }
        public ICommand BootstrapCommandSlave { get; set; }
        public ICommand AcknowledgeErrorCommandSlave { get; set; }

        private void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            workerCompleted_wh.Set();
            // The slave name is captured once per run and labels every error reported during that
            // run.
            _slaveName = EtherCATToolModel.SelectedSlaveConfig.SlaveMain.SlaveName;

            // Visible and OnlineMaster are read again on each pass, so hiding the page or losing
            // the master ends the loop.
            while (Visible && EtherCATToolModel.OnlineMaster)
            {
                if (_worker.CancellationPending)
                {
                    workerCompleted_wh.Reset();
                    return;
                }

                Run();

                // Splits the roughly 500 ms pause into 50 sleeps of 10 ms. This lets a cancel or
                // hide be noticed within about 10 ms instead of after the full wait.
                for (int i = 0; i < 50; i++)
                {
                    if (_worker.CancellationPending || !Visible)
                    {
                        workerCompleted_wh.Reset();
                        return;
                    }
                    Thread.Sleep(10);
                }
            } 

            workerCompleted_wh.Reset();
        }

        private void Run()
        {
            int rtn;
            byte state = 0;
            short autoIncAddr = (short)(0 - EtherCATToolModel.SelectedSlaveConfig.SlaveMain.AutoIncAddr);

            rtn = EtherCATClient.GetSlaveStateByPosIndex(EtherCATToolModel.MasterHandle, (short)1, ref autoIncAddr, ref state);
            // On a read failure, the state page fields are cleared and marked offline.
            if (rtn != 0)
            {
                // Reports an error code only when it differs from the last reported one. This
                // stops a persistent failure from being logged every 500 ms.
                if (rtn != _errOld)
                {
                    _etherCATToolModel.EtherCATErrors.ShowErrorOutput("GetSlaveStateByPosIndex", rtn, _slaveName);
                    _errOld = rtn;
                }
                _statePageModel.ALStatusCodeAndDescription = String.Empty;
                _statePageModel.DlStatus = String.Empty;
                _statePageModel.OfflineState = "true";
                _statePageModel.OnlineState = false;
                return;
            }

            SetState(state);
            _statePageModel.OfflineState = "False";
            _statePageModel.OnlineState = true;
        }

        /// <summary>
        /// Decodes the slave's state byte and fills the current, requested, DL status and AL status
        /// fields. It also sets IsAcknowledgeError.
        /// </summary>
        private void SetState(byte state)
        {
            // The low four bits hold the state and are cast to EtherCATState.
            EtherCATState stateReq = (EtherCATState)(state & 0x0f);
            _statePageModel.CurrentState = stateReq;
            _statePageModel.RequestedState = EtherCATToolModel.SelectedSlaveConfig.SlaveMain.RequestedState;
            int rtn;
            short autoIncAddr = (short)(0 - EtherCATToolModel.SelectedSlaveConfig.SlaveMain.AutoIncAddr);
            // Bit 0x10 is the error indication flag. It decides whether the AL status code is
            // read.
            IsAcknowledgeError = ((state & 0x10) != 0);

            byte[] alStatusErr = new byte[2];
            rtn = EtherCAT_Utils.GetDLStatus(EtherCATToolModel.MasterHandle, (short)1, ref autoIncAddr, ref alStatusErr);
            if (rtn != 0)
            {
                _etherCATToolModel.EtherCATErrors.ShowErrorOutput("GetDLStatus", rtn, _slaveName);
                _statePageModel.DlStatus = Resources.Unable_to_read_AL_status;
                return;
            }

            byte[] Al_Buffer = alStatusErr;
            ushort Buffer = BitHelper32.Uint16FromByteArray(Al_Buffer);
            string strErrs = string.Empty;


            // Each port letter is added when either of its two bits is set. For example, Buffer
            // 0x0230 sets 0x0010 and 0x0020, so strErrs is "AB" and DlStatus starts with "0x230".
            if ((Buffer & 0x0010) != 0 || (Buffer & 0x0200) != 0)
                strErrs += "A";
            if ((Buffer & 0x0020) != 0 || (Buffer & 0x0800) != 0)
                strErrs += "B";
            if ((Buffer & 0x0040) != 0 || (Buffer & 0x2000) != 0)
                strErrs += "C";

            _statePageModel.DlStatus = "0x" + Buffer.ToString("X") + Resources.___Signal_s__detected_on_port_s____ + strErrs;
             
            byte[] alStatusCode = new byte[2];
            if (IsAcknowledgeError)
            {
                // Reads two bytes at register 0x0134, which holds the AL status code in the
                // EtherCAT slave register map.
                rtn = EtherCAT_Utils.ReadMemoryByPosIndex(EtherCATToolModel.MasterHandle, (short)1,
                        new short[] { autoIncAddr }, (short)0x0134, (short)2, ref alStatusCode);
                if (rtn != 0)
                {
                    _etherCATToolModel.EtherCATErrors.ShowErrorOutput("GetALStatusErr", rtn, _slaveName);
                    _statePageModel.ALStatusCodeAndDescription = Resources.Unable_to_read_DL_status;
                    return;
                }
                GetAlStatusCodeAndDescription(alStatusCode);
            }
            else
            {
                // Without the error flag, the code stays zero, so the lookup key becomes
                // "SlaveALStatusCode0000".
                alStatusCode[0] = 0;
                GetAlStatusCodeAndDescription(alStatusCode);
            }         
        }

        /// <summary>
        /// Builds the AL status text from the two-byte code. It looks up a description resource
        /// keyed "SlaveALStatusCode" plus four uppercase hex digits. For example, code 0x001D gives
        /// the key "SlaveALStatusCode001D". If that key exists, two spaces and the description are
        /// appended after the hex code.
        /// </summary>
        private void GetAlStatusCodeAndDescription(byte[] alStatusErr)
        {
            ushort Buffer = BitHelper32.Uint16FromByteArray(alStatusErr);
            string Err_str = EtherCATDriveXmlWrapper.ToStringHex(Buffer, 4);
            string strAlStatusDesc = "SlaveALStatusCode" + String.Format("{0:X4}", Buffer);
            try
            {
                if (SyreLio.EtherCATConfig.Command.Properties.Resources.ResourceManager != null)
                {
                    if (SyreLio.EtherCATConfig.Command.Properties.Resources.ResourceManager.GetObject(strAlStatusDesc) != null)
                    {
                        object strObj = SyreLio.EtherCATConfig.Command.Properties.Resources.ResourceManager.GetObject(strAlStatusDesc);
                        if (strObj != null)
                        {
                            string AlStatusDesc = strObj.ToString();
                            Err_str = Err_str + "  " + AlStatusDesc;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Exception in GetObject(" + strAlStatusDesc + ")", ex);
                
            }
            _statePageModel.ALStatusCodeAndDescription = Err_str;
        }

        /// <summary>
        /// Requests cancellation without waiting. The loop sees the request within about 10 ms of
        /// its next check, and clearing the flag keeps WorkerRunWorkerCompleted from starting it
        /// again.
        /// </summary>
        public void StopBackgroundWorker()
        {
            _restartWorker = false;
            if (_worker.IsBusy)
            {
                _worker.CancelAsync();
            }
        }

        #region Implementation of INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            try
            {
                // Copies the handler first, so a subscriber leaving between the null check and the
                // call cannot cause a null invocation.
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown by subscribers are logged and not passed back to the property
                // setter.
                Log.Error(String.Format("Exception in OnPropertyChanged({0})", name), ex);
            }
        }
        #endregion  
    }
}
