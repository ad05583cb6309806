/*
 * Polls the master's EtherCAT state on a background worker while the page is visible and the
 * master is online, and stores each reading in the page model for the view. Showing the page
 * starts the worker and hiding it cancels the worker. If the page is shown again before a
 * cancelled run has finished, restartPending makes the completion handler start a new run. The
 * page also exposes master state commands fetched from the shared CommandRepository at
 * construction. EtherCATToolModel must be set before the page is shown, since Visible reads its
 * OnlineMaster flag.
 */
using System.ComponentModel;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Enums;
using SyreLio.EtherCATConfig.Command.DiagnosticMaster;
using SyreLio.EtherCATConfig.Model;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;

namespace SyreLio.EtherCATConfig.ViewModel
{
    /// <summary>
    /// To use this class you most register all commands to Master ID 
    /// </summary>
    public class DiagnosticPageViewModel : IEtherCATConfigPageViewModel, INotifyPropertyChanged
    {
        #region Variable

        private static readonly ILog Log = LogManager.GetLogger(typeof(DiagnosticPageViewModel));

        private EtherCATConfigToolModel etherCATToolModel;
        /// <summary>
        /// Created in the constructor, so the EtherCATToolModel setter can always pass the model on
        /// to it.
        /// </summary>
        private DiagnosticPageModel diagnosticPageModel; 

        /// <summary>
        /// Identifies whether this page is selected or not
        /// </summary>
        private bool visible;

        /// <summary>
        /// A single worker is reused for every polling run; it supports cancellation and cannot run
        /// twice at once, which is why every start checks IsBusy.
        /// </summary>
        private readonly BackgroundWorker worker;

        /// <summary>
        /// Set when the page is shown again while a cancelled run is still finishing.
        /// </summary>
        private bool restartPending;

        #endregion Variable

        private ObservableCollection<TableDiagnosticLine> tableDiagnosticLineList =
                   new AsyncObservableCollection<TableDiagnosticLine>();

        #region Public events

        /// <summary>
        /// PropertyChanged implementing INotifyPropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public events

        #region Properties

        /// <summary>
        /// Gets or sets the Etherocat tool model.
        /// </summary>
        public EtherCATConfigToolModel EtherCATToolModel
        {
            get
            {
                return etherCATToolModel;
            }
            set
            {
                etherCATToolModel = value;
                // The page model receives the same tool model, so both work on one shared
                // instance.
                diagnosticPageModel.EtherCATToolModel = etherCATToolModel;
            }
        }

        /// <summary>
        /// Gets the header.
        /// </summary>
        public string Header
        {
            get { return ViewModel.Properties.Resources.DiagnosticHeader; }
        }

        /// <summary>
        /// Gets the ID.
        /// </summary>
        public EtherCATConfigPageModelID ID
        {
            get { return EtherCATConfigPageModelID.MasterDiagnostic; }
        }

        public DiagnosticPageModel DiagnosticPageModel
        {
            get
            {
                return diagnosticPageModel;
            }
            set
            {
                diagnosticPageModel = value;
                OnPropertyChanged("DiagnosticPageModel");
            }
        }

        /// <summary>
        /// Gets the VisibleNotifyProperty.
        /// </summary>
        public bool Visible
        {
            get
            {
                return visible;
            }

            set
            {
                visible = value;
                // The three checks run in order within one set: a first show starts polling, a
                // show during a pending cancel defers the restart, and a hide requests
                // cancellation. OnlineMaster is read only when visible is true, so hiding works
                // even without a model.
                if (visible && etherCATToolModel.OnlineMaster && !worker.IsBusy)
                {
                    Log.Debug("RunWorkerAsync");
                    worker.RunWorkerAsync();
                }
                // A busy worker with cancellation pending means the page was hidden and shown
                // again while the old loop is still ending; RunWorkerAsync would throw on a busy
                // worker, so the restart is left to WorkerRunWorkerCompleted.
                if (visible && etherCATToolModel.OnlineMaster && worker.IsBusy && worker.CancellationPending)
                {
                    restartPending = true;
                }
                if (!visible && worker.IsBusy )
                {
                    // Cancellation is cooperative: the loop in WorkerDoWork sees it at its next
                    // check, up to one 500 ms sleep later.
                    worker.CancelAsync();
                    Log.Debug("CancelAsync");
                }

            }

        }

        public ObservableCollection<TableDiagnosticLine> TableDiagnosticLineList
        {
            get
            {
                return tableDiagnosticLineList;
            }

            set
            {
                this.tableDiagnosticLineList = value;
                OnPropertyChanged("TableDiagnosticLineList");
            }
        }

        #endregion Properties

        #region Constructors

        public DiagnosticPageViewModel()
        {

            diagnosticPageModel = new DiagnosticPageModel();
            ResertAllCommand = CommandRepository.Instance.GetCommand(typeof (ResertAllCommand));
            InitCommand = CommandRepository.Instance.GetCommand(typeof(InitCommand));
            PreOperationalCommand = CommandRepository.Instance.GetCommand(typeof(PreOperationalCommand));
            SafeOperationalCommand = CommandRepository.Instance.GetCommand(typeof(SafeOperationalCommand));
            OperationaCommand = CommandRepository.Instance.GetCommand(typeof(OperationaCommand));
            BootstrapCommand = CommandRepository.Instance.GetCommand(typeof(BootstrapCommand));

            worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            worker.DoWork += WorkerDoWork;
            worker.RunWorkerCompleted += WorkerRunWorkerCompleted;
        }

        #endregion Constructors

        #region Commands

        public ICommand ResertAllCommand
        {
            get;
            set;
        }

        public ICommand InitCommand
        {
            get;
            set;
        }

        public ICommand PreOperationalCommand
        {
            get;
            set;
        }

        public ICommand SafeOperationalCommand
        {
            get;
            set;
        }

        public ICommand OperationaCommand
        {
            get;
            set;
        }

        public ICommand BootstrapCommand
        {
            get;
            set;
        }
        #endregion Commands

        #region Helpers

        private void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            Log.Debug("Start WorkerDoWork");            
            // The loop re-reads Visible and OnlineMaster on each pass, so hiding the page or going
            // offline ends polling even without a cancel request.
            while (Visible && EtherCATToolModel.OnlineMaster)
            {
                if (worker.CancellationPending)
                {
                    break;
                }
                Run();
                // Polls about twice a second; this sleep also bounds how long a cancel takes to be
                // noticed.
                Thread.Sleep(500);
            }
            Log.Debug("Stop WorkerDoWork");
        }

        private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The flag is read and cleared first so a restart request is used at most once, and
            // the page must still be visible and online when the run ends.
            bool restart = restartPending;
            restartPending = false;
            if (restart && visible && etherCATToolModel.OnlineMaster && !worker.IsBusy)
            {
                Log.Debug("RunWorkerAsync");
                worker.RunWorkerAsync();
            }
        }

        private void Run()
        {
            int err = 0;
            byte state = 0;

            // A non-zero return is treated as an error: it is reported and the previous state
            // stays on the page model.
            err = EtherCATClient.GetMasterState(EtherCATToolModel.MasterHandle, ref state);
            if (err != 0)
            {
                etherCATToolModel.EtherCATErrors.ShowErrorOutput("GetMasterState", err);
                return;
            }

            SetState(state);
        }


        private void SetState(byte state)
        {
            // The raw byte from the master is cast directly to EtherCATState.
            DiagnosticPageModel.CurrentState = (EtherCATState)state;
        }

        /// <summary>
        /// Clears any pending restart first, so a run cancelled here is not restarted by
        /// WorkerRunWorkerCompleted; unlike hiding the page, it leaves Visible as it is.
        /// </summary>
        public void StopBackgroundWorker()
        {
            restartPending = false;
            if (worker.IsBusy)
            {
                worker.CancelAsync();
            }
        }

        /// <summary>
        /// Fires the PropertyChanged event
        /// </summary>
        /// <param name="name">Property name</param>
        private void OnPropertyChanged(string name)
        {
            // Exceptions from handlers are logged and swallowed, so a setter never fails because
            // of a listener.
            try
            {
                if (null != PropertyChanged)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), ex);
            }
        }
        #endregion Helpers
    }
}
