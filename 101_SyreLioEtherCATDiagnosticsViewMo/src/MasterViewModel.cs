/*
 * Presents EtherCAT master and slave diagnostics to a WPF view. It subscribes to change events on
 * a MasterModel and its SlaveModel entries, and turns them into PropertyChanged notifications or
 * refreshed rows in SlaveDiagnosticGrid. Assigning MasterModel moves all subscriptions from the
 * old model to the new one, and the model's pre- and post-change slave-list events detach and
 * reattach the per-slave handlers around a list change. The slave grid is first rebuilt by
 * CleanSlaveInforamtion and then filled by SetAllSlaveInforamtion. A second part builds a
 * process-image tree of input and output variables per slave from the target's GallerexPI data,
 * and sends edited output values through repository actions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SyreLio.Core.Base;
using SyreLio.EtherCATDiagnostics.Model;
using SyreLio.Tools.Model;
using SyreLio.Core.Controls.Tools;
using Common.Logging;
using System.Collections.ObjectModel;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.Base.Threading;
using SyreLio.EtherCATDiagnostics.Action;
using SyreLio.Controller.Action;
using SyreLio.Communication.Base;
using SyreLio.EtherCAT;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.Core.Base.Strings;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;


namespace SyreLio.EtherCATDiagnostics.ViewModel
{
    /// <summary>
    /// EtherCAT Diagnostic interface , Master tab contain all the diagnostic information and events about the master.
    /// </summary>
    public class MasterViewModel : INotifyPropertyChanged
    {

        #region Members

        /// <summary>
        /// Shared by all instances; most update methods below log exceptions through it instead of
        /// rethrowing them.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(MasterViewModel));

        /// <summary>
        /// Set through DiagnosticToolModel, whose setter also rebuilds NetworkStatusViewModel; the
        /// reset and process-image actions receive this object.
        /// </summary>
        private EtherCATDiagnosticsToolModel _diagnosticToolModel;

        /// <summary>
        /// Stays null until DiagnosticToolModel is assigned, so SetMasterInformation depends on
        /// that assignment having happened first.
        /// </summary>
        private NetworkStatusViewModel _NetworkStatusViewModel;

        /// <summary>
        /// Event source for every master and slave handler; change it only through the MasterModel
        /// property so the subscriptions move with it.
        /// </summary>
        private MasterModel _masterModel;
        /// <summary>
        /// Starts as an empty collection, so Count is 0 and the per-slave updaters return early
        /// before CleanSlaveInforamtion has built any rows.
        /// </summary>
        private ObservableCollection<SlaveGridRow> _slaveGrid = new ObservableCollection<SlaveGridRow>();



        /// <summary>
        /// False until SetAllSlaveInforamtion finishes; CleanSlaveInforamtion sets it back to false
        /// whenever the rows are rebuilt.
        /// </summary>
        private bool _enableErrorCounter;
        #endregion Members

        /// <summary>
        /// Only wires the two commands; no model is attached yet, so MasterModel and
        /// DiagnosticToolModel must be assigned before any diagnostics appear.
        /// </summary>
        public MasterViewModel()
        {
            // Construct Commands
            ResetErrorCounterCommand = new RelayCommand(OnResetErrorCounterCommand);

            EndEditItemCommand = new RelayCommand(EndEditItemExecute);
        }

        /// <summary>
        /// Attaches the ten master-level handlers and is called from the MasterModel setter right
        /// after the field changes. Calling it again on the same model would add each handler a
        /// second time, because += does not check for duplicates.
        /// </summary>
        public void RegisterMasterDiagnosticModelEvents()
        {
            // A null model is allowed here, which is the case when MasterModel is cleared.
            if (MasterModel != null)
            {
                Log.Debug("Register Master Model Events ");
                MasterModel.MasterStateChangedEvent += OnMasterStateChanged;
                MasterModel.MasterDiagnosticStateChangedEvent += OnMasterDiagnosticStateChanged;
                MasterModel.NumberOfSlavesChangedEvent += OnNumberOfSlavesChanged;
                MasterModel.SendErrorChangedEvent += OnSendErrorChanged;
                MasterModel.ParseErrorsCounterChanged += OnParseErrorsCounter;
                MasterModel.WrongWorkingCounterChanged += OnWrongWorkingCounter;
                MasterModel.ReceiveErrorsChangedEvent += OnReceiveErrorsChanged;
                MasterModel.SlaveListPostChangedEvent += OnSlaveListPostChanged;
                MasterModel.SlaveListPreChangedEvent += OnSlaveListPreChanged;
                MasterModel.MasterStateListChangedEvent += OnMasterStateListChanged;
            }
        }

        /// <summary>
        /// Mirror of RegisterMasterDiagnosticModelEvents; it must detach exactly the same handlers
        /// so the old model stops calling into this view model after a swap.
        /// </summary>
        public void UnRegisterMasterDiagnosticModelEvents()
        {
            if (MasterModel != null)
            {
                Log.Debug("UnRegister Master Model Events ");
                MasterModel.MasterStateChangedEvent -= OnMasterStateChanged;
                MasterModel.MasterDiagnosticStateChangedEvent -= OnMasterDiagnosticStateChanged;
                MasterModel.NumberOfSlavesChangedEvent -= OnNumberOfSlavesChanged;
                MasterModel.SendErrorChangedEvent -= OnSendErrorChanged;
                MasterModel.ParseErrorsCounterChanged -= OnParseErrorsCounter;
                MasterModel.WrongWorkingCounterChanged -= OnWrongWorkingCounter;
                MasterModel.ReceiveErrorsChangedEvent -= OnReceiveErrorsChanged;
                MasterModel.SlaveListPostChangedEvent -= OnSlaveListPostChanged;
                MasterModel.SlaveListPreChangedEvent -= OnSlaveListPreChanged;
                MasterModel.MasterStateListChangedEvent -= OnMasterStateListChanged;
            }
        }

        /// <summary>
        /// Subscribes to port and state changes of each slave currently in SlavesList. Slaves added
        /// later are covered only when SlaveListPostChangedEvent fires or MasterModel is
        /// reassigned.
        /// </summary>
        public void RegisterSlaveDiagnosticModelEvents()
        {
            if (MasterModel != null && MasterModel.SlavesList != null)
            {
                foreach (SlaveModel slave in MasterModel.SlavesList)
                {
                    Log.Debug(string.Format("Register slave {0} to PortDiagnosticChangedEvent", slave.slaveNum));
                    slave.PortDiagnosticChangedEvent += OnPortDiagnosticChanged;
                    Log.Debug(string.Format("Register slave {0} to SlaveStateChangedEvent", slave.slaveNum));
                    slave.SlaveStateChangedEvent += OnSlaveStateChanged;

                }
            }
        }

        /// <summary>
        /// Detaches only from the slaves currently in the list, so it must run before the list is
        /// replaced; otherwise the old slaves keep these handlers attached.
        /// </summary>
        public void UnRegisterSlaveDiagnosticModelEvents()
        {
            if (MasterModel != null && MasterModel.SlavesList != null)
            {
                foreach (SlaveModel slave in MasterModel.SlavesList)
                {
                    Log.Debug(string.Format("UnRegister slave {0} to PortDiagnosticChangedEvent", slave.slaveNum));
                    slave.PortDiagnosticChangedEvent -= OnPortDiagnosticChanged;
                    Log.Debug(string.Format("UnRegister slave {0} to SlaveStateChangedEvent", slave.slaveNum));
                    slave.SlaveStateChangedEvent -= OnSlaveStateChanged;
                }
            }
        }

        /// <summary>
        /// Only raises the notification; CurrentState recomputes its value from
        /// MasterModel.MasterState when the view reads it.
        /// </summary>
        private void OnMasterStateChanged(object sender, EventArgs args)
        {
            OnPropertyChanged("CurrentState");
        }

        /// <summary>
        /// Diagnostic state changes are forwarded to the network status panel rather than to a
        /// property of this class.
        /// </summary>
        private void OnMasterDiagnosticStateChanged(object sender, EventArgs args)
        {
            SetMasterInformation();
        }

        private void OnNumberOfSlavesChanged(object sender, EventArgs args)
        {
            try
            {
                OnPropertyChanged("NumberOfSlaves");
            }
            catch (Exception ex)
            {
                Log.Error("OnNumberOfSlavesChanged", ex);
            }
        }

        /// <summary>
        /// This handler and the three counter handlers after it read no value; each one only raises
        /// PropertyChanged with a fixed name, on whatever thread raised the model event.
        /// </summary>
        private void OnSendErrorChanged(object sender, EventArgs args)
        {
            OnPropertyChanged("SendError");
        }

        private void OnParseErrorsCounter(object sender, EventArgs args)
        {
            OnPropertyChanged("ParseErrorsCounter");
        }

        private void OnReceiveErrorsChanged(object sender, EventArgs args)
        {
            OnPropertyChanged("ReceiveErrors");
        }

        private void OnWrongWorkingCounter(object sender, EventArgs args)
        {
            OnPropertyChanged("WrongWorkingCounter");
        }

        /// <summary>
        /// The sender's slaveNum is used directly as the index into both SlaveDiagnosticGrid and
        /// SlavesList, so a slave's row is the one at position slaveNum. Any exception is logged
        /// without its details.
        /// </summary>
        private void OnPortDiagnosticChanged(object sender, EventArgs args)
        {
            try
            {
                // Senders that are not SlaveModel instances are ignored.
                if (sender is SlaveModel)
                {
                    int slaveNum = (sender as SlaveModel).slaveNum;
                    SetSlavePortInforamtion(slaveNum);

                }
            }
            catch
            {
                Log.Error("OnPortDiagnosticChanged raise an exception");
            }
        }

        /// <summary>
        /// Unlike the port handler, this one has no try block; SetSlaveStateInforamtion catches its
        /// own exceptions.
        /// </summary>
        private void OnSlaveStateChanged(object sender, EventArgs args)
        {
            if (sender is SlaveModel)
            {
                int slaveNum = (sender as SlaveModel).slaveNum;
                SetSlaveStateInforamtion(slaveNum);

            }
        }

        /// <summary>
        /// Fired before the model replaces its slave list, so handlers are removed from the slaves
        /// that are about to go away.
        /// </summary>
        private void OnSlaveListPreChanged(object sender, EventArgs args)
        {
            UnRegisterSlaveDiagnosticModelEvents();
        }
        /// <summary>
        /// Fired after the replacement to subscribe to the new slaves; together with the pre-change
        /// handler, this keeps one subscription per current slave.
        /// </summary>
        private void OnSlaveListPostChanged(object sender, EventArgs args)
        {
            RegisterSlaveDiagnosticModelEvents();
        }

        /// <summary>
        /// PropertyList returns the model's MasterStateList, so this makes the view re-read the
        /// whole collection reference.
        /// </summary>
        private void OnMasterStateListChanged(object sender, EventArgs args)
        {
            OnPropertyChanged("PropertyList");
        }

        #region Diagnostic/Monitoring

        /// <summary>
        /// Pushes the model's StCommstatisticsEx into the network status view model. If
        /// DiagnosticToolModel was never set, NetworkStatusViewModel is null and the resulting
        /// exception is only logged.
        /// </summary>
        public void SetMasterInformation()
        {
            try
            {
                NetworkStatusViewModel.UpdaetMasterDiagnosticState(MasterModel.StCommstatisticsEx);


            }
            catch (Exception ex)
            {
                Log.Error("SetMasterInformation Exception", ex);
            }
        }

        /// <summary>
        /// Rebuilds the grid from scratch with one row per slave, filling only Name and Position,
        /// and disables the error-counter control. For three slaves, the grid ends with rows at
        /// positions 0, 1 and 2 and no counter values. Call this before SetAllSlaveInforamtion,
        /// whose loop is sized by this grid.
        /// </summary>
        public void CleanSlaveInforamtion()
        {
            Log.Debug("CleanSlaveInforamtion");
            try
            {
                    DispatchService.Invoke(() =>
                        {
                            SlaveDiagnosticGrid.Clear();
                            int position = 0;
                            // The grid is cleared before this check, so without a model the view
                            // is left with an empty table.
                            if (MasterModel == null || MasterModel.SlavesList == null)
                            {
                                return;
                            }
                            foreach (SlaveModel slave in MasterModel.SlavesList)
                            {
                                SlaveGridRow row = new SlaveGridRow();
                                // Name is left unset for slaves that have no TargetModel.
                                if (slave.TargetModel != null)
                                {
                                    row.Name = slave.TargetModel.Name;
                                }
                                row.Position = position++;
                                SlaveDiagnosticGrid.Add(row);
                            }
                            EnableErrorCounter = false;
                        });
            }
            catch (Exception ex)
            {
                Log.Error("CleanSlaveInforamtion Exception", ex);
            }
        }

        /// <summary>
        /// Refreshes every existing row by grid index, then enables the error-counter control. The
        /// loop is bounded by the grid count, not the slave count, so the rows must already exist;
        /// SetSlaveInforamtion skips any index that is beyond either list.
        /// </summary>
        public void SetAllSlaveInforamtion()
        {
            Log.Debug("SetAllSlaveInforamtion");
            try
            {
               
                for (int i = 0; i < SlaveDiagnosticGrid.Count; i++)
                {
                    SetSlaveInforamtion(i);
                }

                // Reached even when individual rows failed, because SetSlaveInforamtion catches
                // its own exceptions.
                EnableErrorCounter = true;
               
            }
            catch (Exception ex)
            {
                Log.Error("SetAllSlaveInforamtion Exception", ex);
            }
        }

        

        /// <summary>
        /// Refreshes one row: the state first, then the six port counters, then a notification for
        /// the whole grid.
        /// </summary>
        public void SetSlaveInforamtion(int slaveNum)
        {
            Log.Debug("SetSlaveInforamtion");
            try
            {
                if (MasterModel == null || MasterModel.SlavesList == null)
                {
                    return;
                }

                // With 3 slaves and 3 rows, slaveNum 2 passes (3 < 3 is false), while slaveNum 3
                // returns (3 < 4).
                if (MasterModel.SlavesList.Count < (slaveNum + 1) ||
                    SlaveDiagnosticGrid.Count < (slaveNum + 1))
                {
                    return;
                }
                    DispatchService.Invoke(() =>
                        {
                                SetSlaveStateInforamtion(slaveNum);
                                SetSlavePortInforamtion(slaveNum);
                                OnPropertyChanged("SlaveDiagnosticGrid");
                               
                        });
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("SetSlaveInforamtion Exception {0} for slave Number {1}", ex, slaveNum));
            }
        }

        /// Set slave state
        private void SetSlaveStateInforamtion(int slaveNum)
        {
            try
            {
                DispatchService.Invoke(() =>
                    {
                        // Both lists are checked again inside the dispatched call, because this
                        // method is also reached directly from OnSlaveStateChanged without the
                        // outer checks.
                        if (SlaveDiagnosticGrid.Count > slaveNum)
                        {
                            if (MasterModel != null && MasterModel.SlavesList != null &&
                                MasterModel.SlavesList.Count > slaveNum)
                            {
                                // GetState keeps only the low four bits of the raw state byte
                                // before it is stored in the row.
                                SlaveDiagnosticGrid[slaveNum].State = GetState(MasterModel.SlavesList[slaveNum].SlaveState);
                            }
                            else
                            {
                                // Logged only when the grid has the row but the slave list does
                                // not; a missing grid row is skipped silently.
                                Log.Error("SetSlaveStateInforamtion Problem with  SlaveDiagnosticGrid size");
                            }
                        }
                        
                    });

            }
            catch (Exception ex)
            {
                Log.Error(string.Format("SetSlaveStateInforamtion Exception {0} for slave Number {1}", ex, slaveNum));
            }
        }

        /// <summary>
        /// Copies the six port counters (RX errors, lost links and invalid frames, each for ports 0
        /// and 1) from the slave's MmcEtherCatDiagInfo into its row as strings. The bounds check
        /// runs before the dispatch, because this method is reached directly from
        /// OnPortDiagnosticChanged as well as from SetSlaveInforamtion.
        /// </summary>
        private void SetSlavePortInforamtion(int slaveNum)
        {
            try
            {
                if (MasterModel == null || MasterModel.SlavesList == null || MasterModel.SlavesList.Count <= slaveNum
                    || SlaveDiagnosticGrid == null || SlaveDiagnosticGrid.Count <= slaveNum)
                {
                    return;
                }

                Log.Debug("Update Master Table Inforamtion");
                DispatchService.Invoke(() =>
                {

                   
                    SlaveDiagnosticGrid[slaveNum].RxErrorsPort0 = MasterModel.SlavesList[slaveNum].MmcEtherCatDiagInfo.RXErrorsPort0.ToString();
                    SlaveDiagnosticGrid[slaveNum].RxErrorsPort1 = MasterModel.SlavesList[slaveNum].MmcEtherCatDiagInfo.RXErrorsPort1.ToString();
                    SlaveDiagnosticGrid[slaveNum].LostLinkErrorsPort0 = MasterModel.SlavesList[slaveNum].MmcEtherCatDiagInfo.LostLinkErrorsPort0.ToString();
                    SlaveDiagnosticGrid[slaveNum].LostLinkErrorsPort1 = MasterModel.SlavesList[slaveNum].MmcEtherCatDiagInfo.LostLinkErrorsPort1.ToString();
                    SlaveDiagnosticGrid[slaveNum].InvalidFramesPort0 = MasterModel.SlavesList[slaveNum].MmcEtherCatDiagInfo.InvalidFramesPort0.ToString();
                    SlaveDiagnosticGrid[slaveNum].InvalidFramesPort1 = MasterModel.SlavesList[slaveNum].MmcEtherCatDiagInfo.InvalidFramesPort1.ToString();
                });
               }
            catch (Exception ex)
            {
                Log.Error(string.Format("SetSlavePortInforamtion Exception {0} for slave Number {1}", ex, slaveNum));
            }
        }
            #endregion Diagnostic


        #region Public properties

        /// <summary>
        /// Every assignment, even of the same instance, creates a new NetworkStatusViewModel from
        /// the value, so any state held by the previous one is dropped.
        /// </summary>
        public EtherCATDiagnosticsToolModel DiagnosticToolModel
        {
            get
            {
                return _diagnosticToolModel;
            }
            set
            {
                _diagnosticToolModel = value;
                NetworkStatusViewModel = new NetworkStatusViewModel(value);
            }
        }

        public NetworkStatusViewModel NetworkStatusViewModel
        {
            get
            {
                return _NetworkStatusViewModel;
            }
            set
            {
                // Raising the change lets the view rebind the status panel to the new instance.
                _NetworkStatusViewModel = value;
                OnPropertyChanged("NetworkStatusViewModel");
            }
        }

        /// <summary>
        /// Swapping the model moves both master and slave subscriptions: the unregister calls still
        /// see the old model, and the register calls then see the new one. The inequality test
        /// stops a reassignment of the same model from doubling every handler. No PropertyChanged
        /// is raised here, so bound values such as CurrentState refresh only on the next model
        /// event.
        /// </summary>
        public MasterModel MasterModel
        {

            get
            {
                return _masterModel;
            }

            set
            {
                if (_masterModel != value)
                {
                    UnRegisterMasterDiagnosticModelEvents();
                    UnRegisterSlaveDiagnosticModelEvents();
                    _masterModel = value;
                    RegisterMasterDiagnosticModelEvents();
                    RegisterSlaveDiagnosticModelEvents();
                }

            }

        }

        /// <summary>
        /// Returns the model's own collection, or null when no model is set.
        /// </summary>
        public ObservableCollection<SyreLio.Core.PropertyGrid.PropertyGridModels.IPropItem> PropertyList
        {
            get
            {
                if (MasterModel != null)
                {
                    return MasterModel.MasterStateList;
                }
                return null;
            }
        }

        public ObservableCollection<SlaveGridRow> SlaveDiagnosticGrid
        {
            get
            {
                return _slaveGrid;
            }
            set
            {
                if (_slaveGrid != value)
                {
                    _slaveGrid = value;
                    OnPropertyChanged("SlaveDiagnosticGrid");

                }
            }
        }

        public EtherCATState CurrentState
        {
            get
            {
                if (MasterModel != null)
                {
                    return GetState(MasterModel.MasterState);
                }
                // NONE is shown when no master model is set.
                return EtherCATState.NONE;
            }
        }

        /// <summary>
        /// Masks to the low four bits before the cast; for example, a raw byte 0x12 becomes 0x02,
        /// so the upper bits never reach the enum.
        /// </summary>
        private static EtherCATState GetState(byte state)
        {
            EtherCATState enumState = (EtherCATState)(state & 0x0F);
            return enumState;
        }

        /// <summary>
        /// Text form of the model's slave count; it is an empty string rather than 0 when no model
        /// is set.
        /// </summary>
        public string NumberOfSlaves
        {
            get
            {
                if (MasterModel != null)
                {
                    return MasterModel.NumberOfSlaves.ToString();
                }
                return "";

            }
        }

        /// <summary>
        /// Reads through to MasterModel.Target, and the setter writes to that same model object.
        /// </summary>
        public Target.Model.TargetDevices.MaestroTargetModel TargetModel
        {
            get
            {
                return MasterModel != null ? MasterModel.Target : null;
            }
            set
            {
                MasterModel.Target = value;
            }
        }
        /// <summary>
        /// Raises a change only when the value actually flips, so repeated calls to
        /// CleanSlaveInforamtion or SetAllSlaveInforamtion do not notify again.
        /// </summary>
        public bool EnableErrorCounter
        {
            get
            {
                return _enableErrorCounter;
            }
            set
            {
                if (_enableErrorCounter != value)
                {
                    _enableErrorCounter = value;
                    OnPropertyChanged("EnableErrorCounter");
                }
            }
        }

        #endregion Public properties

        #region RefreshEtherCATDiagnosticsCommand
        /// <summary>
        /// Created once in the constructor and bound to the reset control.
        /// </summary>
        public RelayCommand ResetErrorCounterCommand { get; set; }

        /// <summary>
        /// Does nothing unless the master's target is connected and the tool model has a selected
        /// target with a communication object. In that case, the reset action from
        /// ActionsRepository runs against the tool model.
        /// </summary>
        private void OnResetErrorCounterCommand()
        {
            if (this.TargetModel != null && this.TargetModel.Connected)
            {
                if (this.DiagnosticToolModel != null
               && this.DiagnosticToolModel.SelectedTarget != null
               && this.DiagnosticToolModel.SelectedTarget.Communication != null)
                {
                    var action = (EtherCATResetDiagnosticsAction)ActionsRepository.GetInstance().GetIAction(typeof(EtherCATResetDiagnosticsAction));
                    action.Execute(this.DiagnosticToolModel);
                }
            }
        }

        #endregion

        #region ProcessImage

        /// <summary>
        /// Create Process Image table for slaves considering the Gallerex file
        /// </summary>
        public void InitializeProcessImageGrid()
        {
            // Builds two root nodes, inputs then outputs, each holding one branch per slave. It
            // then replaces Model so the tree view rebinds, and finally runs the refresh action to
            // load current values. Each root's Header is assigned after GetTable has filled its
            // children, and any exception is logged without details.
            try
            {
                List = new List<HierarchyProcessImage>();

                // add input table to processimage table
                HierarchyProcessImage tableInputVar = new HierarchyProcessImage
                {
                    Header = "",
                    Children = new List<HierarchyProcessImage>(),
                    InOutput = Properties.Resources.Input,
                };
                GetTable(tableInputVar.Children, InOutputType.Input);
                tableInputVar.Header = Properties.Resources.Input_variables_;
                List.Add(tableInputVar);

                // add output table to processimage table
                HierarchyProcessImage tableOutputVar = new HierarchyProcessImage
                {
                    Header = "",
                    Children = new List<HierarchyProcessImage>(),
                    InOutput = Properties.Resources.Output,
                };
                GetTable(tableOutputVar.Children, InOutputType.Output);
                tableOutputVar.Header = Properties.Resources.Output_variables;
                List.Add(tableOutputVar);

                // Set model
                this.Model = new TreeModelProcessImage()
                {
                    Children = List
                };

                // refresh all parameters
                var action =
                    (EtherCATRefreshProcessImageValuesAction)ActionsRepository.GetInstance().GetIAction(typeof(EtherCATRefreshProcessImageValuesAction));
                // Values are loaded only after Model has been replaced, so the refresh acts on the
                // newly built nodes.
                action.Execute(DiagnosticToolModel);

            }
            catch
            {
                Log.Error("InitializeProcessImageGrid Exception");
            }

        }

        /// <summary>
        /// Create the tables for input or output slaves
        /// </summary>
        /// <param name="childrenListSlave">Table for input or output</param>
        /// <param name="inOutput">Indicates input or output process image</param>
        private void GetTable(System.Collections.IList childrenListSlave, InOutputType inOutput)
        {

            // With no model or slave list, the root node is left without slave branches.
            if (MasterModel == null || MasterModel.SlavesList == null)
            {
                return;
            }

            foreach (SlaveModel slave in MasterModel.SlavesList)
            {
                // Every slave gets a branch, even one with no GallerexPI entry; in that case the
                // branch stays empty.
                HierarchyProcessImage branchSlave = new HierarchyProcessImage
                {
                    Children = new List<HierarchyProcessImage>(),
                    InOutput = "Zag"
                };
                if (slave.TargetModel != null)
                {
                    branchSlave.Header = slave.TargetModel.Name;
                }

                // Add list with all children to parent.
                childrenListSlave.Add(branchSlave);
                // Get children list to partent
                System.Collections.IList branchChildrenList = branchSlave.Children;

                Target.Model.SlaveGallerexPI slaveGallerexPI = null;
                // Get the accurate PI model for this slave contain more extended inforamtion for the grid
                if (TargetModel.GallerexPI.SlaveGallerexPIList != null)
                {
                    // The lookup key is the slave's slaveNum, not its position in SlavesList.
                    if (TargetModel.GallerexPI.SlaveGallerexPIList.TryGetValue(slave.slaveNum, out slaveGallerexPI))
                    {
                        // Each call handles one direction, so InitializeProcessImageGrid calls
                        // this method twice and walks the slave list twice.
                        if (inOutput == InOutputType.Input)
                        {
                            foreach (Target.Model.VariableGallerexPIEx pi in slaveGallerexPI.InputList)
                            {
                                // Input variables are always read-only in the grid.
                                HierarchyProcessImage item = new HierarchyProcessImage
                                {
                                    Header = pi.Name,
                                    InOutput = InOutputType.Input.ToString(),
                                    // Just for displaying 
                                    Pi = pi,
                                    Editable = false,
                                };
                                // get the node to fill the name and the feature
                                if (MasterModel.SlavesList.Count > slave.slaveNum)
                                {
                                    // The target model is fetched again using slaveNum as an
                                    // index, behind the count check; an out-of-range number leaves
                                    // SlaveTargetModel unset.
                                    item.SlaveTargetModel = MasterModel.SlavesList[slave.slaveNum].TargetModel;
                                }
                                branchChildrenList.Add(item);
                            }
                        }
                        else if (inOutput == InOutputType.Output)
                        {
                            foreach (Target.Model.VariableGallerexPIEx pi in slaveGallerexPI.OutputList)
                            {
                                HierarchyProcessImage item = new HierarchyProcessImage
                                {
                                    Header = pi.Name,
                                    InOutput = InOutputType.Output.ToString(),
                                    Pi = pi,
                                };
                                // get the node to fill the name and the feature
                                if (MasterModel.SlavesList.Count > slave.slaveNum)
                                {
                                    // Same count guard as for inputs; an output without
                                    // SlaveTargetModel fails the first condition below and stays
                                    // editable.
                                    item.SlaveTargetModel = MasterModel.SlavesList[slave.slaveNum].TargetModel;
                                }
                                //Check if the variable is under FeatureName.System,and if we are working with raven
                                //if under system and with raven, set editable to false 
                                if ((item.SlaveTargetModel != null)
                                    && (item.SlaveTargetModel.DeviceType == Target.Model.TargetDevices.DeviceTypeEnum.Raven)
                                    && (this.DiagnosticToolModel.NonEditableAliasesList.Contains(pi.Alias)))
                                {
                                    item.Editable = false;
                                }
                                else
                                {
                                    item.Editable = true;
                                }

                                branchChildrenList.Add(item);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Root nodes of the most recently built tree, reassigned on each
        /// InitializeProcessImageGrid call.
        /// </summary>
        public List<HierarchyProcessImage> List { get; set; }

        // get selected row from the UI
        private int _selectedOutputParam;
        /// <summary>
        /// Like SelectedIndex and SelectedItem, this raises a change on every set, even when the
        /// value is unchanged.
        /// </summary>
        public int SelectedOutputParam
        {
            get { return _selectedOutputParam; }
            set
            {
                _selectedOutputParam = value;
                OnPropertyChanged("SelectedOutputParam");
            }
        }

        private int _selectedIndex;
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                OnPropertyChanged("SelectedIndex");
            }
        }

        /// <summary>
        /// Read by EndEditItemExecute, which expects the node's Tag to carry the
        /// HierarchyProcessImage of the edited row.
        /// </summary>
        TreeNode _selectedItem;
        public TreeNode SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        TreeModelProcessImage _model;
        /// <summary>
        /// Replaced as a whole by InitializeProcessImageGrid; the notification makes the tree view
        /// rebind to the new root.
        /// </summary>
        public TreeModelProcessImage Model
        {
            get { return _model; }
            set
            {
                _model = value;
                OnPropertyChanged("Model");
            }
        }

        /// <summary>
        /// Indicate the commandParameter of EndEdit command
        /// </summary> 
        public ICommand EndEditItemCommand { get; set; }

        /// <summary>
        /// Sends the edited row to the update action only when the selected node's Tag is a
        /// HierarchyProcessImage and the target has the PI manager feature; otherwise nothing is
        /// sent.
        /// </summary>
        private void EndEditItemExecute()
        {
            if (_selectedItem == null) return;
            HierarchyProcessImage ph = _selectedItem.Tag as HierarchyProcessImage;

            if (ph != null && TargetModel != null && TargetModel.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER1))
            {
                var action =
                   (EtherCATUpdateOutValueAction)ActionsRepository.GetInstance().GetIAction(typeof(EtherCATUpdateOutValueAction));
                action.Execute(ph);
            }
        }
           
        #endregion ProcessImage
               

        #region property changed handler
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event on whatever thread calls it; the model event handlers above call it
        /// directly, without DispatchService.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
