/*
 * Holds the state shown on the EtherCAT diagnostic page and turns each master diagnostic snapshot
 * into bindable values. SetTreeEvent is the entry point for a refresh. It first decodes the
 * master's flag word, slave count and network state through UpdateDiagnostic, then trims the row
 * list and updates or appends one TableDiagnosticLine per TreeInformation entry. Every property
 * setter raises PropertyChanged through OnPropertyChanged, so views bound to this object follow
 * each assignment. Assigning EtherCATToolModel also raises DiagnosticmasterChangedEvent, which
 * carries the tool model being replaced.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Enums;
using SyreLio.EtherCAT.TreeInformation;


namespace SyreLio.EtherCATConfig.Model
{
    public class DiagnosticPageModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Source of the slave configuration list that SetRequestedState walks; it stays null until
        /// the EtherCATToolModel setter is called.
        /// </summary>
        private EtherCATConfigToolModel etherCATToolModel;
        /// <summary>
        /// Kept as text because it is only displayed; UpdateDiagnostic fills it from
        /// wMainSlaveCount.
        /// </summary>
        private string numberOfSlavesOnMainNIC;
        private EtherCATState currentState;
        private EtherCATState requestedState;
        private string networkState;

        /// <summary>
        /// One flag for each tested bit of dwDiagState; all seven are rewritten together on every
        /// UpdateDiagnostic call.
        /// </summary>
        private bool sendReceiveHasWarning;
        private bool wrongConfigurationHasWarning;
        private bool frameParseErrorBtnHasWarning;
        private bool defaultInputValuesHasWarning;
        private bool connectionLostHasWarning;
        private bool communicationTimeoutHasWarning;
        private bool watchdogTimeoutHasWarning;

        /// <summary>
        /// Starts as an empty collection, so Count and RemoveAt in SetTreeEvent work before any row
        /// exists.
        /// </summary>
        private ObservableCollection<TableDiagnosticLine> tableDiagnosticLineList = new AsyncObservableCollection<TableDiagnosticLine>();

        #region Init

        /// <summary> DiagnosticPageModel </summary>
        public DiagnosticPageModel()
        {
            // Default requested state; the setter raises PropertyChanged here, although no handler
            // can be attached yet.
            RequestedState = EtherCATState.OPERATIONAL;
        } 

        #endregion Init

        #region Event

        /// <summary>
        /// Raised by the EtherCATToolModel setter with a null sender; the args carry the model that
        /// was replaced.
        /// </summary>
        public event EventHandler<MemorySlaveEventArgs> DiagnosticmasterChangedEvent;     

        #endregion Event

        #region public function

        public EtherCATConfigToolModel EtherCATToolModel
        {
            get { return etherCATToolModel; }
            set
            {
                // The previous value is captured before the overwrite so subscribers can detach
                // from it. The event fires on every assignment, even when the same model is set
                // again.
                var oldToolModel = etherCATToolModel;
                etherCATToolModel = value;

                OnSlaveMemoryChanged(oldToolModel);
            }
        }

        public string NumberOfSlavesOnMainNIC
        {
            get { return numberOfSlavesOnMainNIC; }
            set
            {
                numberOfSlavesOnMainNIC = value;
                OnPropertyChanged("NumberOfSlavesOnMainNIC");
            }
        }        

        public EtherCATState CurrentState
        {
            get { return currentState; }
            set
            {
                currentState = value;

                OnPropertyChanged("CurrentState");
            }
        }

        public EtherCATState RequestedState
        {
            get { return requestedState; }
            set
            {
                requestedState = value;

                OnPropertyChanged("RequestedState");
            }
        }

        public string NetworkState
        {
            get { return networkState; }
            set
            {
                networkState = value;

                OnPropertyChanged("NetworkState");
            }
        }

        public ObservableCollection<TableDiagnosticLine> TableDiagnosticLineList
        {
            get { return tableDiagnosticLineList; }
            set
            {
                tableDiagnosticLineList = value;
                OnPropertyChanged("TableDiagnosticLineList");
            }
        }

        /// <summary>
        /// Like the other setters in this class, raises PropertyChanged on every assignment without
        /// comparing against the old value.
        /// </summary>
        public bool SendReceiveHasWarning
        {
            get { return sendReceiveHasWarning; }
            set
            {
                sendReceiveHasWarning = value;

                OnPropertyChanged("SendReceiveHasWarning");
            }
        }

        public bool WrongConfigurationHasWarning
        {
            get { return wrongConfigurationHasWarning; }
            set
            {
                wrongConfigurationHasWarning = value;

                OnPropertyChanged("WrongConfigurationHasWarning");
            }
        }

        public bool FrameParseErrorBtnHasWarning
        {
            get { return frameParseErrorBtnHasWarning; }
            set
            {
                frameParseErrorBtnHasWarning = value;

                OnPropertyChanged("FrameParseErrorBtnHasWarning");
            }
        }

        public bool DefaultInputValuesHasWarning
        {
            get { return defaultInputValuesHasWarning; }
            set
            {
                defaultInputValuesHasWarning = value;

                OnPropertyChanged("DefaultInputValuesHasWarning");
            }
        }

        public bool ConnectionLostHasWarning
        {
            get { return connectionLostHasWarning; }
            set
            {
                connectionLostHasWarning = value;

                OnPropertyChanged("ConnectionLostHasWarning");
            }
        }

        public bool CommunicationTimeoutHasWarning
        {
            get { return communicationTimeoutHasWarning; }
            set
            {
                communicationTimeoutHasWarning = value;

                OnPropertyChanged("CommunicationTimeoutHasWarning");
            }
        }

        public bool WatchdogTimeoutHasWarning
        {
            get { return watchdogTimeoutHasWarning; }
            set
            {
                watchdogTimeoutHasWarning = value;

                OnPropertyChanged("WatchdogTimeoutHasWarning");
            }
        }

        /// <summary>
        /// Pushes the state to the SlaveMain of each configured slave before recording it here.
        /// EtherCATToolModel and its ConfigMain must be set, otherwise the loop throws
        /// NullReferenceException before RequestedState changes.
        /// </summary>
        public void SetRequestedState(EtherCATState masterState)
        {
            foreach (var sln in EtherCATToolModel.ConfigMain.SlaveConfigList)
            {
                sln.SlaveMain.RequestedState = masterState;
            }

            RequestedState = masterState;
        }

        /// <summary>
        /// Refreshes the page from one snapshot: master values first, then the table rows. The rows
        /// are shrunk here and then updated or extended by UpdateAllSlave.
        /// </summary>
        public void SetTreeEvent(System.Collections.Generic.List<TreeInformation> list, MasterDiagnosticInfo masterDiagnost)
        {
            UpdateDiagnostic(masterDiagnost);

            if (TableDiagnosticLineList.Count > list.Count)
            {
                // Removes surplus rows from the end backwards so each RemoveAt index stays valid.
                // With 5 rows and 3 entries, indexes 4 and 3 are removed, leaving rows 0 to 2.
                for (int index = TableDiagnosticLineList.Count - 1; index >= list.Count; index--)
                {
                    TableDiagnosticLineList.RemoveAt(index);
                }
            }

            foreach (var treeInformation in list)
            {
                // SlaveId is used as the row index, so rows line up with the list only when the
                // ids run 0, 1, 2 and so on.
                UpdateAllSlave(treeInformation.SlaveId, treeInformation);
            }
        }

        #endregion public function

        #region private function

        /// <summary>
        /// Each flag is set when its bit is present in dwDiagState. For example, a value of 10 (2 +
        /// 8) sets SendReceiveHasWarning and ConnectionLostHasWarning and clears the other five.
        /// </summary>
        private void UpdateDiagnostic(MasterDiagnosticInfo masterDiagnost)
        {
            SendReceiveHasWarning = ((masterDiagnost.dwDiagState & 2u) > 0) ? true : false;
            FrameParseErrorBtnHasWarning = ((masterDiagnost.dwDiagState & 4u) > 0) ? true : false;
            ConnectionLostHasWarning = ((masterDiagnost.dwDiagState & 8u) > 0) ? true : false;
            WrongConfigurationHasWarning = ((masterDiagnost.dwDiagState & 16u) > 0) ? true : false;
            CommunicationTimeoutHasWarning = ((masterDiagnost.dwDiagState & 32u) > 0) ? true : false;
            DefaultInputValuesHasWarning = ((masterDiagnost.dwDiagState & 64u) > 0) ? true : false;
            WatchdogTimeoutHasWarning = ((masterDiagnost.dwDiagState & 128u) > 0) ? true : false;

            NumberOfSlavesOnMainNIC = masterDiagnost.wMainSlaveCount.ToString();
            // Values 2 and 256 share one text. Any value not listed leaves NetworkState at its
            // previous text.
            switch (masterDiagnost.wNetworkState)
            {
                case 0:
                    NetworkState = "Normal State. Without redundancy";
                    break;
                case 1:
                    NetworkState = "Normal State. With redundancy";
                    break;
                case 2:
                case 256:
                    NetworkState = "Inverse redundancy";
                    break;
                case 3:
                    NetworkState = "Redundancy safe";
                    break;
            }
        }

        /// <summary>
        /// Updates the row at rowIndex in place when it exists, otherwise appends a new row at the
        /// end. A new row's index therefore equals rowIndex only when the list already holds
        /// exactly rowIndex rows.
        /// </summary>
        private void UpdateAllSlave(int rowIndex, TreeInformation information)
        {
            TableDiagnosticLine line;
            Color color;
            var noneSlave = GetSlaveStateInformation(information.SlaveState, out color);

            if (rowIndex < TableDiagnosticLineList.Count)
            {
                line = TableDiagnosticLineList[rowIndex];
                line.CmdName = information.SlaveName;
                line.Position = information.SlaveId;
                line.State = information.State;
                // Existing rows change through their own setters, which notify only for cells
                // whose value differs.
                SetLineStatistic(information, line, noneSlave);
            }
            else
            {
                line = new TableDiagnosticLine { CmdName = information.SlaveName, Position = information.SlaveId, State = information.State };
                SetLineStatistic(information, line, noneSlave);
                TableDiagnosticLineList.Add(line);
            }

            // The self-assignment raises PropertyChanged for TableDiagnosticLineList after each
            // slave, so bound views are told the collection was touched even when only row
            // properties changed.
            TableDiagnosticLineList = TableDiagnosticLineList;
        }

        /// <summary>
        /// Fills the four port counters from SlaveInfo, with port 0 going to the A columns and port
        /// 1 to the B columns. When noneSlave is true the cells are emptied and SlaveInfo is not
        /// read.
        /// </summary>
        private static void SetLineStatistic(TreeInformation information, TableDiagnosticLine line, bool noneSlave)
        {
            if (noneSlave)
            {
                line.RxerrorA = String.Empty;
                line.LostLinksA = String.Empty;
                line.RxerrorB = String.Empty;
                line.LostLinksB = String.Empty;
                return;
            }

            line.RxerrorA = information.SlaveInfo.byRXErrorsPort0.ToString();
            line.LostLinksA = information.SlaveInfo.byLostLinkErrorsPort0.ToString();
            line.RxerrorB = information.SlaveInfo.byRXErrorsPort1.ToString();
            line.LostLinksB = information.SlaveInfo.byLostLinkErrorsPort1.ToString();
        }

        /// <summary>
        /// Returns true for TsGrey and for any value outside the four listed cases, which makes
        /// SetLineStatistic blank the counters. TsNone, TsRed and TsOrange return false.
        /// </summary>
        private static bool GetSlaveStateInformation(TreeEtherCATStateBg state, out Color color)
        {
            bool noneSlave;
            switch (state)
            {
                case TreeEtherCATStateBg.TsNone:
                    color = Color.Black;
                    noneSlave = false;
                    break;
                case TreeEtherCATStateBg.TsRed:
                    color = Color.Red;
                    noneSlave = false;
                    break;
                case TreeEtherCATStateBg.TsGrey:
                    noneSlave = true;
                    color = Color.Red;
                    break;
                case TreeEtherCATStateBg.TsOrange:
                    noneSlave = false;
                    color = Color.Red;
                    break;
                default:
                    color = Color.Gray;
                    noneSlave = true;
                    break;
            }

            return noneSlave;
        }

        #endregion private function

        #region Notify Member

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary> OnPropertyChanged </summary>
        /// <param name="name"></param>
        private void OnPropertyChanged(String name)
        {
            // The handler is copied to a local so that a subscriber removed between the null check
            // and the call cannot cause a NullReferenceException. Exceptions thrown by handlers
            // are logged and swallowed, so the setter that called this still completes.
            try
            {
                PropertyChangedEventHandler handler = PropertyChanged;

                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception ex)
            {
                Log.Error(String.Format("Exception in OnPropertyChanged({0})", name), ex);
            }
        } 

        /// <summary>
        /// The event is sent with a null sender, so handlers must use the args, not the sender, to
        /// reach the models.
        /// </summary>
        private void OnSlaveMemoryChanged(EtherCATConfigToolModel oldToolModel)
        {
            EventHandler<MemorySlaveEventArgs> handler = DiagnosticmasterChangedEvent;

            if (handler != null)
            {
                var args = new MemorySlaveEventArgs();

                args.OldToolModel = oldToolModel;

                handler(null, args);
            }
        }
        #endregion Notify Member  

        /// <summary> log </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(DiagnosticPageModel));
    }
}
