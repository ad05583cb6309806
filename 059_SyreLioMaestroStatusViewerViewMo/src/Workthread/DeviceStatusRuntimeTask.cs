/*
 * Polls a Maestro target on a background task and writes the results into a device status
 * collection and, when present, a communication statistics owner. StartTask runs a loop that, once
 * per cycle, checks whether reading is possible and then reads in a fixed order: target parameters
 * (until they succeed once), then either EtherCAT statistics and diagnostics or CAN network info,
 * then SDO parameters for a single device. The target and both owners are held only through weak
 * references, so every read goes back through null-returning getters. StopTask and Dispose cancel
 * the loop through a shared cancellation token; WaitTask blocks until it ends.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using SyreLio.Communication.GMAS;
using SyreLio.Core.Base.Elements;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Main.Model;
using SyreLio.MaestroStatusViewer.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.MaestroStatusViewer.ViewModel.Workthread
{
    public class DeviceStatusRuntimeTask : IDisposable
    {
        #region Fields
        private static readonly ILog Log = LogManager.GetLogger(typeof(DeviceStatusRuntimeTask));

        /// <summary>
        /// Set by StopTask on the caller's thread and read by the worker only after its loop exits,
        /// to decide whether it disposes the status collection.
        /// </summary>
        private bool _destroyStatusCollection;
        /// <summary>
        /// Created lazily by the MMCNetwork getter and dropped when Target is set to null, so a new
        /// target gets a fresh network object.
        /// </summary>
        private MMCNetwork _network;

        /// <summary>
        /// Weak references let the target and owners be collected while the task still runs; the
        /// getters then return null and the loop stops reading.
        /// </summary>
        private WeakReference _target;
        private WeakReference _dsOwner;
        private WeakReference _csOwner;

        private CancellationTokenSource _tokenSource;
        private CancellationToken _token;
        private Task _task;
        #endregion

        #region Constructors
        /// <summary>
        /// Only stores the references and the cycle time in milliseconds; polling begins when
        /// StartTask is called.
        /// </summary>
        public DeviceStatusRuntimeTask(MaestroTargetModel target, IDeviceStatusCollectionOwner dsOwner,
            IComStatisticsOwner csOwner, int cycleTime = 300)
        {
            Target = target;
            DeviceStatusOwner = dsOwner;
            ComStatisticsOwner = csOwner;
            CycleTime = cycleTime;
        }
        /// <summary>
        /// Requests cancellation without waiting, keeping the status collection, then drops all
        /// references so any further reads in the loop find null and do nothing.
        /// </summary>
        public void Dispose()
        {
            StopTask(false);

            DeviceStatusOwner = null;
            ComStatisticsOwner = null;
            Target = null;
        }
        #endregion

        #region Properties
        public MaestroTargetModel Target
        {
            get
            {
                if (_target == null || !_target.IsAlive)
                    return null;

                return _target.Target as MaestroTargetModel;
            }
            // Clearing the target also clears the cached network, whose handle belonged to the old
            // connection.
            protected set
            {
                if (value != null)
                {
                    _target = new WeakReference(value);
                }
                else
                {
                    _target = null;
                    _network = null;
                }
            }
        }
        public IGMASCommunication MaestroCommunication
        {
            get { return Target == null ? null : Target.Communication as IGMASCommunication; }
        }
        /// <summary>
        /// The connection handle is refreshed on every access, so a reconnect is picked up on the
        /// next read; with no communication the handle is 0.
        /// </summary>
        public MMCNetwork MMCNetwork
        {
            get
            {
                if (_network == null)
                    _network = new MMCNetwork(MaestroCommunication == null ? 0 : MaestroCommunication.ConnectionHandle);
                else
                    _network.SetHandle(MaestroCommunication == null ? 0 : MaestroCommunication.ConnectionHandle);
                
                return _network;
            }
        }
        public DeviceStatusCollection StatusCollection
        {
            get { return DeviceStatusOwner == null ? null : DeviceStatusOwner.StatusCollection; }
        }
        /// <summary>
        /// Returns 0 when the owner is gone or has no collection, which the read methods treat like
        /// an empty collection.
        /// </summary>
        public int StatusCollectionSize
        {
            get { return StatusCollection == null ? 0 : StatusCollection.Count; }
        }

        public IDeviceStatusCollectionOwner DeviceStatusOwner
        {
            get
            {
                if (_dsOwner == null || !_dsOwner.IsAlive)
                    return null;

                return _dsOwner.Target as IDeviceStatusCollectionOwner;
            }
            set
            {
                _dsOwner = value != null ? new WeakReference(value) : null;
            }
        }

        public IComStatisticsOwner ComStatisticsOwner
        {
            get
            {
                if (_csOwner == null || !_csOwner.IsAlive)
                    return null;

                return _csOwner.Target as IComStatisticsOwner;
            }
            set
            {
                _csOwner = value != null ? new WeakReference(value) : null;
            }
        }
        public int CycleTime { get; protected set; }
        #endregion


        #region Methods

        /// <summary>
        /// Each call creates a new token source and a new task; the loop-local update flag means
        /// target parameters are read again on every start.
        /// </summary>
        public void StartTask()
        {
            _destroyStatusCollection = false;
            _tokenSource = new CancellationTokenSource();
            _token = _tokenSource.Token;
            _task = Task.Factory.StartNew(() =>
            {
                if (Target != null)
                    Log.Debug(string.Format("> DeviceStatusRuntimeTask ({0}) Started for {1} ({2})", GetHashCode(),
                        Target.Name, Target.GetHashCode()));
                else
                    Log.Debug(string.Format("> DeviceStatusRuntimeTask ({0}) Startted", GetHashCode()));
                
                var update = true;
                // Passing the size makes the index wrap to 0, so the round robin starts at the
                // first displayed entry; for a size of 5 the index becomes 6, then 0.
                var iDevice = GetCurrentDevice(StatusCollectionSize);
                while (true)
                {
                    if (_token.IsCancellationRequested)
                        break;

                    // When reading is not possible, the cycle still sleeps and retries rather than
                    // exiting.
                    if (CanPerformReading())
                    {
                        // Target parameters are read until ReadTargetParameters succeeds once,
                        // which requires a non-empty collection.
                        if (update)
                        {
                            if(_token.IsCancellationRequested)
                                break;

                            if (ReadTargetParameters())
                                update = false;
                        }
                        if(_token.IsCancellationRequested)
                            break;

                        // The owner's presence picks the path: statistics and port diagnostics
                        // update EtherCAT entries, while network info updates CAN entries.
                        if (ComStatisticsOwner != null)
                        {
                            ReadComStatistic();
                            if(_token.IsCancellationRequested)
                                break;

                            ReadCommDiagnostics();
                        }
                        else
                        {
                            ReadNetworkInfo();
                        }

                        // SDO parameters are read for one device per cycle, round robin, to keep
                        // each cycle short; an invalid current device is skipped, so the index
                        // advances either way.
                        if (CheckCurrentDevice(iDevice))
                        {
                            if(_token.IsCancellationRequested)
                                break;

                            ReadSDOParameters(iDevice);
                            if(_token.IsCancellationRequested)
                                break;
                            
                            iDevice = GetCurrentDevice(iDevice);
                        }
                        else
                            iDevice = GetCurrentDevice(iDevice);
                    }
                    // Cancellation during the sleep ends the loop without the trace line.
                    if (Sleep(CycleTime, _token))
                        break;

                    Log.Trace(string.Format("> DeviceStatusRuntimeTask ({0}) - Current Device #{1}", GetHashCode(), iDevice));
                }

                // Disposal happens on the worker thread after the loop, only if StopTask was
                // called with destroy set to true.
                if (_destroyStatusCollection && StatusCollection != null)
                    StatusCollection.Dispose();

                if (Target != null)
                    Log.Debug(string.Format("> DeviceStatusRuntimeTask ({0}) Canceled for {1} ({2})", GetHashCode(), 
                        Target.Name, Target.GetHashCode()));
                else
                    Log.Debug(string.Format("> DeviceStatusRuntimeTask ({0}) Canceled", GetHashCode()));

            }, _token);
        }

        /// <summary>
        /// Splits the wait into 20 slices and checks the token before each one, so a stop is seen
        /// within one slice; for 300 ms each slice is 15 ms. Integer division makes each slice 0 ms
        /// for cycle times under 20. Returns true when cancelled.
        /// </summary>
        protected static bool Sleep(int cycleTime, CancellationToken token)
        {
            //avoid of long sleeping in case of stop
            const int DIV = 20;
            var sleepTime = cycleTime / DIV;
            for (var i = 0; i < DIV; i++)
            {
                if (token.IsCancellationRequested)
                    return true;
                Thread.Sleep(sleepTime);
            }
            return false;
        }

        /// <summary>
        /// The flag is stored before cancelling so the worker sees it when the loop ends; if no
        /// task is running, nothing is cancelled.
        /// </summary>
        public void StopTask(bool destroy)
        {
            _destroyStatusCollection = destroy;
            if (IsRunning)
                _tokenSource.Cancel();
        }
        /// <summary>
        /// Returns false when Wait throws, for example when the task faulted or was cancelled
        /// before it began running.
        /// </summary>
        public bool WaitTask()
        {
            if (IsNotRunning) 
                return true;

            try
            {
                _task.Wait();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A null token source means StartTask was never called; any finished task state counts as
        /// not running.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                if (_tokenSource == null)
                    return false;
                if (_task == null || _task.IsFaulted || _task.IsCanceled || _task.IsCompleted)
                    return false;
                return true;
            }
        }
        public bool IsNotRunning
        {
            get { return !IsRunning; }
        }

        #endregion

        #region Data Reading
        private bool CanPerformReading()
        {
            return Target != null && MaestroTargetHelper.CanPerformReading(Target);
        }
        /// <summary>
        /// Returns true after reading every entry, even when individual reads do nothing, so the
        /// caller stops repeating this step.
        /// </summary>
        private bool ReadTargetParameters()
        {
            if (StatusCollection == null || StatusCollectionSize == 0)
                return false;

            foreach (var status in StatusCollection)
            {
                status.ReadSerialNumber();
                status.ReadTargetParameters();
            }
            return true;
        }
        /// <summary>
        /// Advances one step with wrap-around and skips undisplayed entries; with entries 0 and 2
        /// displayed in a size of 3, index 0 moves to 1, which is skipped, then to 2. Returns -1
        /// when there is nothing to display.
        /// </summary>
        private int GetCurrentDevice(int currentDevice)
        {
            if (StatusCollection == null || StatusCollectionSize == 0 || StatusCollection.DisplayedCount == 0)
                return -1;

            currentDevice++;
            if (currentDevice >= StatusCollectionSize)
                currentDevice = 0;

            // Recurses until a displayed entry is found; with no entry displayed there is no
            // current device, as for an empty collection.
            if (!StatusCollection[currentDevice].IsDisplayed)
                return GetCurrentDevice(currentDevice);

            return currentDevice;
        }
        /// <summary>
        /// Guards ReadSDOParameters, which indexes the collection without its own bounds or parent
        /// checks.
        /// </summary>
        private bool CheckCurrentDevice(int currentDevice)
        {
            if (StatusCollection == null || StatusCollectionSize == 0)
                return false;
            if (currentDevice < 0 || currentDevice >= StatusCollectionSize)
                return false;

            var status = StatusCollection[currentDevice];
            if (status == null || status.NetworkTarget == null || status.NetworkTarget.Parent == null)
                return false;

            return true;
        }

        /// <summary>
        /// Requests statistics for the collection indices of displayed entries, in batches of at
        /// most 76, and makes two batches at most. For 100 entries that are all displayed, the
        /// first batch holds indices 0 to 75 and the second holds 76 to 99.
        /// </summary>
        private void ReadComStatistic()
        {
            const int MAX_SLAVES = 76;

            if (StatusCollection == null || StatusCollectionSize == 0)
            {
                // With no entries, a single slave id of 0 is still requested, so the statistics
                // owner keeps receiving updates.
                var slaves = new ushort[1];
                ReadComStatistic(slaves, slaves.Count());
                return;
            }

            var slaveIds = new ushort[MAX_SLAVES];

            var j = 0;
            var iNext = 0;
            for (var i = 0; i < StatusCollectionSize; i++)
            {
                var device = StatusCollection[i];
                if (!device.IsDisplayed)
                    continue;

                slaveIds[j] = (ushort) i;
                j++;

                if (j != MAX_SLAVES) continue;
                
                iNext = i + 1;
                break;
            }
            if (j == 0)
                return;

            ReadComStatistic(slaveIds, j);

            // iNext stays 0 unless the first batch filled up, so a second request is made only
            // after a full batch.
            if (iNext == 0)
                return;

            j = 0;

            // The array is cleared so ids left over from the first batch are not sent beyond the
            // new count.
            for (var i = 0; i < slaveIds.Length; i++)
                slaveIds[i] = 0;

            for (var i = iNext; i < StatusCollectionSize; i++)
            {
                var device = StatusCollection[i];
                if (!device.IsDisplayed)
                    continue;

                slaveIds[j] = (ushort) i;
                j++;

                if (j == MAX_SLAVES)
                    break;
            }
            if (j == 0)
                return;

            ReadComStatistic(slaveIds, j);
        }
        /// <summary>
        /// The count is sent as a byte, which the 76-entry batch limit keeps within range. A
        /// non-zero error code is logged and the owner is left unchanged. Exceptions other than
        /// MMCException are caught without logging.
        /// </summary>
        private void ReadComStatistic(ushort[] slaves, int nSlaves)
        {
            try
            {
                var comStatistics = new MMCComStatisticsEx();
                var errNum = MMCNetwork.GetNetworkInfoEx(slaves, (byte)nSlaves, ref comStatistics);
                if (errNum != 0)
                {
                    Log.Error("ReadComStatistic error num = " + errNum);
                    return;
                }

                ComStatisticsOwner.ComStatistics = comStatistics;

                //Read EcatStatistica
                ReadEcatStatus(slaves, nSlaves, comStatistics);
            }
            catch (Exception ex)
            {
                if (ex is MMCException)
                    Log.Error(string.Format("ReadComStatistic error {0}", ex.Message));
            }
        }
        /// <summary>
        /// A device gets a state only when its AxisID equals one of the requested ids, which are
        /// collection indices; the state is taken from the same position in the batch.
        /// </summary>
        private void ReadEcatStatus(ushort[] slaves, int nSlaves, MMCComStatisticsEx comStatistics)
        {
            foreach (var device in StatusCollection)
            {
                var ecatDevice = device as EtherCATDeviceStatus;
                if (ecatDevice == null || !ecatDevice.IsDisplayed)
                    continue;

                for (var i = 0; i < nSlaves; i++)
                {
                    if (slaves[i] != ecatDevice.AxisID)
                        continue;

                    ecatDevice.EcatState = EtherCATDeviceStatus.GetEcatState(comStatistics.pucAxesState[i]);
                    break;
                }
            }
        }

        /// <summary>
        /// Diagnostics are indexed by collection position, with port 0 counters going to the input
        /// port and port 1 counters going to the output port of each displayed EtherCAT entry.
        /// </summary>
        private void ReadCommDiagnostics()
        {
            if (StatusCollection == null || StatusCollectionSize == 0)
                return;

            try
            {
                var diagnostics = new MmcCommdiagnostics();
                MMCNetwork.GetCommDiagnostics(ref diagnostics);

                for (var i = 0; i < StatusCollectionSize; i++)
                {
                    var ecatDevice = StatusCollection[i] as EtherCATDeviceStatus;
                    if (ecatDevice == null || !ecatDevice.IsDisplayed) 
                        continue;
                    
                    ecatDevice.InputPort.RxErrors = diagnostics.DiagnosticsSlavesArr[i].RXErrorsPort0;
                    ecatDevice.InputPort.LostLinks = diagnostics.DiagnosticsSlavesArr[i].LostLinkErrorsPort0;
                    ecatDevice.InputPort.InvalidFrames = diagnostics.DiagnosticsSlavesArr[i].InvalidFramesPort0;

                    ecatDevice.OutputPort.RxErrors = diagnostics.DiagnosticsSlavesArr[i].RXErrorsPort1;
                    ecatDevice.OutputPort.LostLinks = diagnostics.DiagnosticsSlavesArr[i].LostLinkErrorsPort1;
                    ecatDevice.OutputPort.InvalidFrames = diagnostics.DiagnosticsSlavesArr[i].InvalidFramesPort1;
                }
            }
            catch (Exception ex)
            {
                if (ex is MMCException)
                    Log.Error(string.Format("GetCommDiagnostics error {0}", ex.Message));
            }
        }

        /// <summary>
        /// Node info is indexed by collection position; a node state of 0 marks the CAN entry as on
        /// the network.
        /// </summary>
        private void ReadNetworkInfo()
        {
            try
            {
                var networkInfo = new MmcNetworkInfo();
                var errNum = MMCNetwork.GetNetworkInfo(ref networkInfo);
                if (errNum != 0)
                {
                    Log.Error("GetNetworkInfo error num = " + errNum);
                    return;
                }

                for (var i = 0; i < StatusCollectionSize; i++)
                {
                    var canStatus = StatusCollection[i] as CANDeviceStatus;
                    if (canStatus == null || !canStatus.IsDisplayed) 
                        continue;
                    
                    canStatus.NodeID = networkInfo.NodesInfo[i].ucNodeID;
                    canStatus.OnNetwork = networkInfo.NodesInfo[i].ucNodeState == 0;
                }
            }
            catch (Exception ex)
            {
                if (ex is MMCException)
                    Log.Error(string.Format("GetNetworkInfo error {0}", ex.Message));
            }
        }

        /// <summary>
        /// Virtual drives are skipped; the index must already have passed CheckCurrentDevice.
        /// </summary>
        private void ReadSDOParameters(int iDevice)
        {
            var status = StatusCollection[iDevice];
            if(status == null || status.NetworkTarget == null || status.NetworkTarget.IsVirtualDrive)
                return;
            
            status.ReadSDOParameters();
        }
        #endregion
    }
}
