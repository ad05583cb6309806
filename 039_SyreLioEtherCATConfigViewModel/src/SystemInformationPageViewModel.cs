/*
 * A view model for a statistics page that polls an EtherCAT master on a BackgroundWorker about
 * every 500 ms while the page is visible and the master is online. The constructor builds two
 * read-only property-grid lists, one for link counters and one for real-time figures, from the
 * shared ecatStatistic field. Each poll refills that field through EtherCATClient.GetStatistics,
 * updates the existing list items in place by Name, and publishes bus and CPU load. The Visible
 * setter starts or cancels the worker, and the restartWorker flag plus the completion handler
 * restart a run requested while the previous one was still ending. EtherCATToolModel must be
 * assigned before Visible is set to true, because that setter reads its OnlineMaster.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.EtherCATConfig.Command.SystemInformation;
using SyreLio.EtherCATConfig.Model;
using IPropItem = SyreLio.Core.PropertyGrid.PropertyGridModels.IPropItem;
using System.Threading;


namespace SyreLio.EtherCATConfig.ViewModel
{
	///<summary>We used this ViewModel for System Information page</summary>
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "there is no need to dispose")]
	public class SystemInformationPageViewModel : IEtherCATConfigPageViewModel, INotifyPropertyChanged
	{
		#region Private Fields

		/// <summary>
		/// Filled by reference on the worker thread in GetStatistics and read by the Set and Update
		/// methods to copy values into the grid items.
		/// </summary>
		private ECAT_STATISTICS_IDL ecatStatistic;
		private EtherCATConfigToolModel etherCATToolModel;
		private bool visible;
		/// <summary>
		/// Created once in the constructor with cancellation enabled; the same instance is started
		/// and cancelled again and again as the page is shown and hidden.
		/// </summary>
		private readonly BackgroundWorker worker;
		/// <summary>
		/// Set when the page becomes visible while the worker is still busy, and consumed by
		/// WorkerRunWorkerCompleted to start a new run once the old one ends.
		/// </summary>
		private bool restartWorker;
		private double busLoadNum;
		private int cpuLoadNum;

		/// <summary>
		/// Replaced by SetParametersEthemetLink through the property setter; the initializer only
		/// gives the property a non-null value before that call.
		/// </summary>
		private ObservableCollection<IPropItem> propertyListEthemetLink = new AsyncObservableCollection<IPropItem>();
		private ObservableCollection<IPropItem> propertyListRealTime = new AsyncObservableCollection<IPropItem>();
		#endregion Private Fields

		public event PropertyChangedEventHandler PropertyChanged;

		#region Private Methods

		/// <summary>
		/// Constructor
		/// </summary>
		public SystemInformationPageViewModel()
		{
			// The command instance is looked up by its type in the shared repository rather than
			// created here.
			this.SiResertAllCommand = CommandRepository.Instance.GetCommand(typeof(ResertAllCommandSi));

			// The lists are built before the worker exists so every later Update call finds its
			// items by Name.
			this.SetParametersEthemetLink();
			this.SetParametersRealTime();

			this.worker = new BackgroundWorker { WorkerSupportsCancellation = true };
		    // WorkerDoWork runs on a thread-pool thread, so every update it triggers happens off
		    // the UI thread.
		    this.worker.DoWork += new DoWorkEventHandler(this.WorkerDoWork);		
			this.worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.WorkerRunWorkerCompleted);
		}

		/// <summary>
		/// Runs after each worker run ends, whether by cancellation, by the page being hidden, or
		/// by the master going offline.
		/// </summary>
		private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// The flag is read and cleared first, so a single restart request starts at most one
			// new run.
			bool restart = this.restartWorker;
			this.restartWorker = false;
			// The IsBusy test guards RunWorkerAsync, which throws if the worker is still running.
			if (restart && this.visible && this.etherCATToolModel.OnlineMaster && !this.worker.IsBusy)
			{
				this.worker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// Replaces the whole link list with 11 read-only items in three categories; the Name of
		/// each item is the key UpdateParametersEthemetLink uses later.
		/// </summary>
		public void SetParametersEthemetLink()
		{
			// Going through the property raises PropertyChanged, so a bound grid switches to the
			// new collection.
			PropertyListEthemetLink = new AsyncObservableCollection<IPropItem>();

			IPropItem p1 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_Frams, DisplayName = Properties.Resources.SystemInformationPage_Received, IsReadOnly = true, Name = "Received", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.LinkStat.dwRxPackets };
			PropertyListEthemetLink.Add(p1);
			IPropItem p2 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_Frams, DisplayName = Properties.Resources.SystemInformationPage_Transmitted, IsReadOnly = true, Name = "Transmitted", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.LinkStat.dwTxPackets };
			PropertyListEthemetLink.Add(p2);
			IPropItem p4 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_Frams, DisplayName = Properties.Resources.SystemInformationPage_Dropped_Received, IsReadOnly = true, Name = "DroppedReceived", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.LinkStat.dwRxDropped };
			PropertyListEthemetLink.Add(p4);
			IPropItem p5 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_Frams, DisplayName = Properties.Resources.SystemInformationPageDropped_Transmitted, IsReadOnly = true, Name = "DroppedTransmitted", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.LinkStat.dwTxDropped };
			PropertyListEthemetLink.Add(p5);
			IPropItem p6 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_Frams, DisplayName = Properties.Resources.SystemInformationPageWrongly_Received, IsReadOnly = true, Name = "WronglyReceived", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.LinkStat.dwRxErrors };
			PropertyListEthemetLink.Add(p6);
			IPropItem p7 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_Frams, DisplayName = Properties.Resources.SystemInformationPageWrongly_Transmitted, IsReadOnly = true, Name = "WronglyTransmitted", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.LinkStat.dwTxErrors };
			PropertyListEthemetLink.Add(p7);
			IPropItem p8 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_Frams, DisplayName = Properties.Resources.SystemInformationPageFrames_per_second, IsReadOnly = true, Name = "FramesPerSecond", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.LinkStat.wFramesPerSecond };
			PropertyListEthemetLink.Add(p8);
			IPropItem p9 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_Frams, DisplayName = Properties.Resources.SystemInformationPage_Multicast, IsReadOnly = true, Name = "Multicast", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.LinkStat.dwMulticast };
			PropertyListEthemetLink.Add(p9);

			IPropItem p10 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_2__Byts, DisplayName = Properties.Resources.SystemInformationPage_Received, IsReadOnly = true, Name = "Received2", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.LinkStat.dwRxBytes };
			PropertyListEthemetLink.Add(p10);
			IPropItem p11 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_2__Byts, DisplayName = Properties.Resources.SystemInformationPage_Transmitted, IsReadOnly = true, Name = "Transmitted2", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.LinkStat.dwTxBytes };
			PropertyListEthemetLink.Add(p11);

			IPropItem p12 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_3__Collisions, DisplayName = Properties.Resources.SystemInformationPage_Number, IsReadOnly = true, Name = "Number", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.LinkStat.dwCollisions };
			PropertyListEthemetLink.Add(p12);
		}

	    /// <summary>
	    /// Updates the existing items instead of rebuilding the list, so bound rows stay in place;
	    /// each Name string must match one in SetParametersEthemetLink or that value silently stops
	    /// updating.
	    /// </summary>
	    public void UpdateParametersEthemetLink()
	    {
            this.SetValueParameterListEthemetLink("Received", this.ecatStatistic.LinkStat.dwRxPackets);
            this.SetValueParameterListEthemetLink("Transmitted", this.ecatStatistic.LinkStat.dwTxPackets);
            this.SetValueParameterListEthemetLink("DroppedReceived", this.ecatStatistic.LinkStat.dwRxDropped);
            this.SetValueParameterListEthemetLink("DroppedTransmitted", this.ecatStatistic.LinkStat.dwTxDropped);
            this.SetValueParameterListEthemetLink("WronglyReceived", this.ecatStatistic.LinkStat.dwRxErrors);
            this.SetValueParameterListEthemetLink("WronglyTransmitted", this.ecatStatistic.LinkStat.dwTxErrors);
            this.SetValueParameterListEthemetLink("FramesPerSecond", this.ecatStatistic.LinkStat.wFramesPerSecond);
            this.SetValueParameterListEthemetLink("Multicast", this.ecatStatistic.LinkStat.dwMulticast);
            this.SetValueParameterListEthemetLink("Received2", this.ecatStatistic.LinkStat.dwRxBytes);
            this.SetValueParameterListEthemetLink("Transmitted2", this.ecatStatistic.LinkStat.dwTxBytes);
            this.SetValueParameterListEthemetLink("Number", this.ecatStatistic.LinkStat.dwCollisions);
        }

		 /// <summary>
		 /// Finds the first item with the given Name by a linear search; an unknown name is ignored
		 /// without error.
		 /// </summary>
		 private void SetValueParameterListEthemetLink(string name, uint value)
	    {
           var item = PropertyListEthemetLink.FirstOrDefault(x => x.Name == name);
           if (item != null)
           {
               item.SetValue(value);
           }
	    }

        /// <summary>
        /// The overload is picked at compile time from the type of each statistics field passed in;
        /// its behaviour matches the uint version.
        /// </summary>
        private void SetValueParameterListEthemetLink(string name, int value)
        {
            var item = PropertyListEthemetLink.FirstOrDefault(x => x.Name == name);
            if (item != null)
            {
                item.SetValue(value);
            }
        }

        /// <summary>
        /// Builds 13 read-only items in three categories: cycle time, mailbox cycle, and errors.
        /// </summary>
        public void SetParametersRealTime()
        {
            PropertyListRealTime = new AsyncObservableCollection<IPropItem>();

            IPropItem p1 = new PropItem<int> { Category = Properties.Resources.SystemInformationPageView_1__Cycle__µs_, DisplayName = Properties.Resources.SystemInformationPage_Average, IsReadOnly = true, Name = "Average", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.RTStat.dwAvgCycleTime };
            PropertyListRealTime.Add(p1);
            IPropItem p2 = new PropItem<int> { Category = Properties.Resources.SystemInformationPageView_1__Cycle__µs_, DisplayName = Properties.Resources.SystemInformationPage_Maximum, IsReadOnly = true, Name = "MaximumCycle", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.RTStat.dwMaxCycleTime };
            PropertyListRealTime.Add(p2);
            IPropItem p4 = new PropItem<int> { Category = Properties.Resources.SystemInformationPageView_1__Cycle__µs_, DisplayName = Properties.Resources.SystemInformationPage_Minimum, IsReadOnly = true, Name = "MinimumCycle", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.RTStat.dwMinCycleTime };
            PropertyListRealTime.Add(p4);
            IPropItem p6 = new PropItem<int> { Category = Properties.Resources.SystemInformationPageView_1__Cycle__µs_, DisplayName = Properties.Resources.SystemInformationPage_Average_jitter, IsReadOnly = true, Name = "AverageJitter", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.RTStat.dwAvgCycleJitter };
            PropertyListRealTime.Add(p6);

            IPropItem p7 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_2__Mailbox_Cycle__µs_, DisplayName = Properties.Resources.SystemInformationPage_Average, IsReadOnly = true, Name = "AverageMailboxCycle", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.RTStat.dwAvgSubCycleTime };
            PropertyListRealTime.Add(p7);
            IPropItem p8 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_2__Mailbox_Cycle__µs_, DisplayName = Properties.Resources.SystemInformationPage_Maximum, IsReadOnly = true, Name = "MaximumMailboxPropertyCycle", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.RTStat.dwMaxSubCycleTime };
            PropertyListRealTime.Add(p8);
            IPropItem p9 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_2__Mailbox_Cycle__µs_, DisplayName = Properties.Resources.SystemInformationPage_Minimum, IsReadOnly = true, Name = "MinimumMailboxPropertyCycle", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.RTStat.dwMinSubCycleTime };
            PropertyListRealTime.Add(p9);
            IPropItem p10 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_2__Mailbox_Cycle__µs_, DisplayName = Properties.Resources.SystemInformationPage_Average_jitter, IsReadOnly = true, Name = "AverageJitterMailboxCycle", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.RTStat.dwAvgSubCycleJitter };
            PropertyListRealTime.Add(p10);

            IPropItem p11 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_3__Errors, DisplayName = Properties.Resources.SystemInformationPage_Send, IsReadOnly = true, Name = "SendErrors", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.RTStat.dwSendErrors };
            PropertyListRealTime.Add(p11);
            IPropItem p12 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_3__Errors, DisplayName = Properties.Resources.SystemInformationPage_Receive, IsReadOnly = true, Name = "ReceiveErrors", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.RTStat.dwReceiveErrors };
            PropertyListRealTime.Add(p12);
            IPropItem p13 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_3__Errors, DisplayName = Properties.Resources.SystemInformationPage_Parse, IsReadOnly = true, Name = "ParseErrors", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.RTStat.dwParseErrors };
            PropertyListRealTime.Add(p13);
            IPropItem p14 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_3__Errors, DisplayName = Properties.Resources.SystemInformationPage_wrong_working_counter, IsReadOnly = true, Name = "WrongWworkingCounter", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.RTStat.dwWrongWC };
            PropertyListRealTime.Add(p14);
            // This last error-category item takes its value from SysStat rather than RTStat.
            IPropItem p15 = new PropItem<int> { Category = Properties.Resources.SystemInformationPage_3__Errors, DisplayName = Properties.Resources.SystemInformationPage_Slaves_Responds, IsReadOnly = true, Name = "SlavesResponds", Type = EPropertyType.TUInt32, Value = this.ecatStatistic.SysStat.dwRespondTimeUs };
            PropertyListRealTime.Add(p15);
        }

        /// <summary>
        /// All these fields go through the single int overload, and the Names must match those set
        /// in SetParametersRealTime.
        /// </summary>
        public void UpdateParametersRealTime()
        {
            this.SetValueParameterRealTime("Average", this.ecatStatistic.RTStat.dwAvgCycleTime);
            this.SetValueParameterRealTime("MaximumCycle", this.ecatStatistic.RTStat.dwMaxCycleTime);
            this.SetValueParameterRealTime("MinimumCycle", this.ecatStatistic.RTStat.dwMinCycleTime);
            this.SetValueParameterRealTime("AverageJitter", this.ecatStatistic.RTStat.dwAvgCycleJitter);

            this.SetValueParameterRealTime("AverageMailboxCycle", this.ecatStatistic.RTStat.dwAvgSubCycleTime);
            this.SetValueParameterRealTime("MaximumMailboxPropertyCycle", this.ecatStatistic.RTStat.dwMaxSubCycleTime);
            this.SetValueParameterRealTime("MinimumMailboxPropertyCycle", this.ecatStatistic.RTStat.dwMinSubCycleTime);
            this.SetValueParameterRealTime("AverageJitterMailboxCycle", this.ecatStatistic.RTStat.dwAvgSubCycleJitter);

            this.SetValueParameterRealTime("SendErrors", this.ecatStatistic.RTStat.dwSendErrors);
            this.SetValueParameterRealTime("ReceiveErrors", this.ecatStatistic.RTStat.dwReceiveErrors);
            this.SetValueParameterRealTime("ParseErrors", this.ecatStatistic.RTStat.dwParseErrors);
            this.SetValueParameterRealTime("WrongWworkingCounter", this.ecatStatistic.RTStat.dwWrongWC);
            this.SetValueParameterRealTime("SlavesResponds", this.ecatStatistic.SysStat.dwRespondTimeUs);
        }
        
        private void SetValueParameterRealTime(string name, int value)
        {
            // The first item with a matching Name is updated; a missing name is skipped.
            var item = PropertyListRealTime.FirstOrDefault(x => x.Name == name);
            if (item != null)
            {
                item.SetValue(value);
            } 
        }



		/// <summary>
		/// Worker Do Work
		/// </summary>
		/// <param name="sender"> sender </param>
		/// <param name="e">The argument</param>
		private void WorkerDoWork(object sender, DoWorkEventArgs e)
		{
			// The condition is checked again on every pass, so hiding the page or the master going
			// offline ends the run after the current sleep.
			while (this.Visible && this.EtherCATToolModel.OnlineMaster)
			{       
				// CancelAsync only raises this flag; it is checked once per pass, so a stop takes
				// effect within about one poll and a 500 ms sleep.
				if (this.worker.CancellationPending)
				{
					return;
				}

			    // The result is not checked; after a failed read the loop sleeps and polls again.
			    this.GetStatistics();
                Thread.Sleep(500);
			}
		}

		#endregion Private Methods

		#region Public Properties

		/// <summary>
		/// Get, set EtherCAT ToolModel.
		/// </summary>
		public EtherCATConfigToolModel EtherCATToolModel
		{
			get { return this.etherCATToolModel; }
			set { this.etherCATToolModel = value; }
		}

		///<summary>Visible PropertyGrid</summary>
		public bool Visible
		{
			get
			{
				return this.visible;
			}

			set
			{
				// Stored before the worker starts so the loop condition in WorkerDoWork already
				// sees true.
				this.visible = value;

				if (this.visible)
				{
					// This path needs etherCATToolModel to be set; a busy worker cannot be started
					// again.
					if (this.etherCATToolModel.OnlineMaster && !this.worker.IsBusy)
					{
						this.worker.RunWorkerAsync(); 
					}
					else if (this.worker.IsBusy)
					{
						// The worker may still be finishing a cancelled run, so a restart is left
						// to WorkerRunWorkerCompleted instead.
						this.restartWorker = true;
					}
				}
				else
				{
					// Clearing the flag drops any pending restart so a completing run does not
					// start a new one.
					this.restartWorker = false;
					if (this.worker.IsBusy)
					{
						// Cancellation is cooperative: the loop exits at its next check, or sooner
						// because Visible is already false.
						this.worker.CancelAsync();					
					}
				}
			}
		}

		/// <summary>
		/// Header view model
		/// </summary>
		public string Header
		{
			get
			{
				return Properties.Resources.SystemInformationPageHeader;
			}
		}

		///<summary>Page view model ID</summary>
		public EtherCATConfigPageModelID ID
		{
			get
			{
				return EtherCATConfigPageModelID.SystemInformation;
			}
		}

	    /// <summary>
        /// Gets or sets the PropertyListEthemetLink
        /// </summary>
        public ObservableCollection<IPropItem> PropertyListEthemetLink
        {
            get { return this.propertyListEthemetLink; }
            set 
            { 
                this.propertyListEthemetLink = value;
                // The notification lets a bound view rebind when SetParametersEthemetLink swaps in
                // a new list.
                OnPropertyChanged("PropertyListEthemetLink");
            }
        }

        /// <summary>
        /// Gets or sets the PropertyListRealTime
        /// </summary>
        public ObservableCollection<IPropItem> PropertyListRealTime
        {
            get { return this.propertyListRealTime; }
            set 
            { 
                this.propertyListRealTime = value;
                // Raised when SetParametersRealTime swaps in a new list.
                OnPropertyChanged("PropertyListRealTime");
            }
        }
		#endregion Public Properties

		/// <summary>
		/// Holds the scaled bus load computed in GetStatistics; the setter raises PropertyChanged
		/// even when the value is unchanged.
		/// </summary>
		public double BusLoadNum
		{
			get { return busLoadNum; }
			set
			{
				busLoadNum = value;
                OnPropertyChanged("BusLoadNum");
			}
		}

	    /// <summary>
	    /// Holds the raw CPU load value copied from the statistics.
	    /// </summary>
	    public int CpuLoadNum
		{
			get { return cpuLoadNum; }
			set
			{
				cpuLoadNum = value;
                OnPropertyChanged("CpuLoadNum");
			}
		}

	    #region Command

		/// <summary>
		/// Assigned in the constructor from CommandRepository.
		/// </summary>
		public ICommand SiResertAllCommand { get; set; }

		#endregion

        /// <summary>
        /// stop worker
        /// </summary>
        public void StopBackgroundWorker()
	    {
		    // Unlike hiding the page, this leaves Visible unchanged; clearing the flag keeps the
		    // completion handler from starting a new run.
		    this.restartWorker = false;
		    if (this.worker.IsBusy)
	        {
	            this.worker.CancelAsync();
	        }
	    }

		/// <summary>
		/// GetStatistics
		/// </summary>
		/// <returns>Successed or not</returns>
		private bool GetStatistics()
		{
			int errNum = 0;

			// The call fills ecatStatistic by reference for the master handle; any nonzero return
			// is treated as an error code.
			errNum = EtherCATClient.GetStatistics(etherCATToolModel.MasterHandle, ref ecatStatistic);
			if (errNum != 0)
			{
				// The error is reported and the lists and load values keep their previous
				// contents.
				this.etherCATToolModel.EtherCATErrors.ShowErrorOutput("GetStatistics", errNum);
				return false;
			}

			// The product is formed in the field's integer type and then converted to double; for
			// example dwBusLoad 125000 gives 125000 × 800 = 100000000, divided by 100000000.0 =
			// 1.0.
			var busload = (double)(this.ecatStatistic.SysStat.dwBusLoad * 800) / 100000000.0;
			// CPU load is passed on without scaling.
			var cpuload = this.ecatStatistic.SysStat.dwCPULoad;

			//update the value in Ethemet Link
            this.UpdateParametersEthemetLink();
            // Both lists are refreshed from the same snapshot before the load values are
            // published.
            this.UpdateParametersRealTime();
		    ViewRefresh(busload , cpuload);

			return true;
		}
		
		/// <summary>
		/// View Refresh
		/// </summary>
		/// <param name="busload">busload</param>
		/// <param name="cpuLoad">cpuLoad</param>
		private void ViewRefresh(double busload, int cpuLoad)
		{
			// Both setters raise PropertyChanged on the worker thread because this runs inside the
			// polling loop.
			this.BusLoadNum = busload;
			this.CpuLoadNum = cpuLoad;
		}

        /// <summary>
        /// Notifies that property has been changed
        /// </summary>
        /// <param name="name">Name of the changed property</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "need to alert the user")]
        private void OnPropertyChanged(string name)
        {
            // An exception thrown by a subscriber is logged and swallowed, so it cannot end the
            // worker's polling loop.
            try
            {
                if (null != this.PropertyChanged)
                {
                    this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception exception)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), exception);
            }
        }
        /// <summary>
        /// A single static logger is shared by all instances of this view model.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(SystemInformationPageViewModel));
	}
}
