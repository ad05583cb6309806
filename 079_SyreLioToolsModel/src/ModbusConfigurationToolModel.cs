/*
 * Keeps one ModbusConfigurationGmasModel per Maestro target and tracks which one is selected. It
 * keeps the ExtraInfo status text (running, stopped, target disconnected, no target) in step with
 * the selected gateway's Modbus server state and with connect and disconnect messages. When the
 * server becomes active, it opens a new ModbusMaster to the selected target's IP address. The hex
 * display mode is stored in the tool settings. Loading and saving run commands fetched by name
 * from ClassFactory, and each save publishes a ModbusUpdateEvent so that every other instance of
 * this tool reloads.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.ModbusConfiguration;
using SyreLio.Tools.Model.Properties;
using Microsoft.Practices.Prism.Events;

namespace SyreLio.Tools.Model
{
	public class ModbusConfigurationToolModel : ToolModel
	{
		private bool isHexMode = false;
		private bool needRefresh = false;
		private bool isRefreshMode = true;
        private bool isServerActive = false;
		private ModbusConfigurationToolSettingsModel _settingsModel;

		private static readonly ILog log = LogManager.GetLogger(typeof(ModbusConfigurationToolModel));

		public object thisLock = new object();
        public object thisTimeLock = new object();

        public ModbusConfigurationToolModel()
		{
		    // Gateway models are keyed by target object and kept after deselection, so reselecting
		    // a target brings back the same model with its state.
		    GmasModels = new Dictionary<MaestroTargetModel, ModbusConfigurationGmasModel>();

            //create first Maestro on initialize if there is selectedTarget
		    MaestroTargetModel target = SelectedTarget as MaestroTargetModel;
            if(target != null)
            {
                var gateway = new ModbusConfigurationGmasModel(target);
                // The target added here is found again by ChangeSelectedTarget below, so it is not
                // created a second time.
                GmasModels.Add(target, gateway);

                SelectedGmas = gateway;
            }

            // This must exist before ChangeSelectedTarget runs, because a null target makes that
            // method select EmptyGmasModel.
            EmptyGmasModel = new ModbusConfigurationGmasModel();
		    // ChangeSelectedTarget reaches OnServerActivationChanged through IsServerActive while
		    // Modbus is still null, and the null checks there allow for that.
		    ChangeSelectedTarget(SelectedTarget as MaestroTargetModel);

		    Modbus = new ModbusMaster();
            AddModbusDataModel = new AddModbusDataModel();

            // Both handlers run on the UI thread, so the ExtraInfo changes they make happen there.
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(ConnectionChanged, ThreadOption.UIThread);

            Messenger.Instance.GetEvent<ModbusUpdateEvent>().Subscribe(OnUpdtaeModel, ThreadOption.UIThread);

            log.Debug(String.Format("ModbusConfigurationToolModel #{0}", this.GetHashCode()));
		}

		public override void Activate()
		{
			// This is paired with the removal in Deactivate, so hex mode follows settings changes
			// only while the tool is active.
			EASApplicationContext.Instance.CurrentSettingsModelChanged += Instance_CurrentSettingsModelChanged;

			base.Activate();
		}

		public override void Deactivate()
		{
			EASApplicationContext.Instance.CurrentSettingsModelChanged -= Instance_CurrentSettingsModelChanged;

			base.Deactivate();
		}


		protected override void OnActiveChanged(EventArgs e)
		{
			base.OnActiveChanged(e);
            if (Active == true)
			{
				// Hex mode is read back from the settings each time the tool becomes active, in
				// case another instance changed it.
				InitHexMode();
			}
		}

		

		private void InitHexMode()
		{
			var settingsModel = SettingsModel as ModbusConfigurationToolSettingsModel;
			if (settingsModel != null)
			{
				IsHexMode = settingsModel.IsHexMode;
			}
		}

		void Instance_CurrentSettingsModelChanged(object sender, EventArgs e)
		{
			InitHexMode();
		}

		#region Public Properties

         /// <summary>
         /// Maximum number of read/write bits in request
         /// </summary>
        public static int BitMaxRequestCount
        {
            // A 32-bit request limit of 62 values takes 124 registers, the most that fit within
            // the 125-register limit below.
            get {return 1024;}
        }
        /// <summary>
        /// Maximum number of read/write registers in request
        /// </summary>
       public static int RegisterMaxRequestCount
       {
           get { return 125; }
       }

         /// <summary>
         /// Maximum number of read/write 32-bit in request
         /// </summary>
        public static int Bit32MaxRequestCount
        {
            get { return 62; }
        }

		public bool IsRefreshMode
		{
			get
			{
				return isRefreshMode;
			}
			set
			{
				isRefreshMode = value;
				// RefreshChanged is raised on every assignment, even when the value is unchanged.
				OnRefreshChanged();
			}
		}

		public AddModbusDataModel AddModbusDataModel { get; set; }

		public bool IsHexMode
		{
			get
			{
				return isHexMode;
			}
            set
            {
                isHexMode = value;
                (SettingsModel as ModbusConfigurationToolSettingsModel).IsHexMode = value;
                if (IsHexModeChanged != null)
                {
                    IsHexModeChanged(this, EventArgs.Empty);
                }
            }
		}

		public bool RequestClose { get; set; }

		public bool NeedRefresh
		{
			get
			{
				return needRefresh;
			}
			set
			{
				needRefresh = value;
				OnNeedRefreshChanged();
			}
		}

        public bool IsServerActive
        {
            get
            {
                return isServerActive;
            }
            set
            {
                isServerActive = value; 
                // This runs on every assignment, so setting true while already true closes and
                // reopens the Modbus connection.
                OnServerActivationChanged();
            }
        }

        #endregion //Public Properties

		#region NeedRefresh event

		public event EventHandler NeedRefreshChanged;
		public event EventHandler RefreshChanged;
		public event EventHandler IsHexModeChanged;
        public event EventHandler ServerActiveChanged;

		private void OnNeedRefreshChanged()
		{
			if (NeedRefreshChanged != null)
			{
				NeedRefreshChanged(this, EventArgs.Empty);
			}
		}

        private void OnServerActivationChanged()
        {
            if (IsServerActive)
            {
                ExtraInfo = Resources.Running;
                // Any open master is closed before it is replaced, so at most one connection to a
                // target stays open at a time.
                if (Modbus != null && Modbus.IsOpen())
                {
                    Modbus.CloseProtocol();
                }
                Modbus = new ModbusMaster();
                // This relies on SelectedGmas having a target. In the shown code that is reached
                // only after a HostComm reported its server as running.
                Modbus.Init(1, SelectedGmas.Target.CommunicationInfo.IpInfo.Address);
            }
            else
            {
                //save status if target is disconencted - for not overwrite it
                if (ExtraInfo == Resources.Running)
                {
                    ExtraInfo = Resources.Stopped;
                }

                if (Modbus != null && Modbus.IsOpen())
                    Modbus.CloseProtocol(); 
            }

            if (ServerActiveChanged != null)
            {
                ServerActiveChanged(this, EventArgs.Empty);
            }
        }

		public void OnRefreshChanged()
		{
			if (RefreshChanged != null)
			{
				RefreshChanged(this, EventArgs.Empty);
			}
		}

		#endregion //NeedRefresh event

		#region Target selection

		private ModbusConfigurationGmasModel selectedMaestro;

        /// <summary>
		/// Selected Gmas which is related to the device
		/// </summary>
		public ModbusConfigurationGmasModel SelectedGmas
		{
			get
			{
				return selectedMaestro;
			}
            set 
            { 
                selectedMaestro = value;
                // Status example: connected and active gives Running, connected and inactive gives
                // Stopped, disconnected gives TargetDisconnected. A null gateway or target leaves
                // ExtraInfo as it was.
                if (selectedMaestro != null && selectedMaestro.Target != null)
                {
                    if (selectedMaestro.Target.Connected)
                    {
                        if(IsServerActive)
                            ExtraInfo = Resources.Running;
                        else
                            ExtraInfo = Resources.Stopped;
                    }
                    else
                        ExtraInfo = Resources.TargetDisconnected;
                }
            }
		}


       

	    public ModbusMaster Modbus { get; private set; }

	    /// <summary>
		/// Gmas models which are related to the devices
		/// </summary>
		public Dictionary<MaestroTargetModel, ModbusConfigurationGmasModel> GmasModels { get; set; }

		/// <summary>
		/// Target was changed in target selection
		/// </summary>
		/// <param name="e">New target</param>
		protected override void OnSelectedTargetChanged(TargetSelectionEventArgs e)
		{
			base.OnSelectedTargetChanged(e);
            ChangeSelectedTarget(e.NewTarget as MaestroTargetModel);
		}

		/// <summary>
		/// The order is: raise Changing, move the HostCommChanged subscription, select the gateway,
		/// read its server state, raise Changed.
		/// </summary>
		public void ChangeSelectedTarget(MaestroTargetModel target)
        {
	
            if (target == null)
            {
                OnSelectedMaestroChanging();
                SelectedGmas = this.EmptyGmasModel;
                InitIsServerActive();
                SelectedGmas.HostCommChanged += SelectedMaestro_HostCommChanged;
                // This is set after InitIsServerActive so that NoTarget replaces any text the
                // server-state change wrote.
                ExtraInfo = Resources.NoTarget;
                OnSelectedMaestroChanged();
                return;
            }

            OnSelectedMaestroChanging();
            // A gateway model is created the first time a target is selected.
            if (!GmasModels.ContainsKey(target))
            {
                GmasModels.Add(target, new ModbusConfigurationGmasModel(target));
            }

			if (SelectedGmas != null)
			{
				// Unsubscribing first stops host-communication changes on the old gateway from
				// resetting server state for the new one.
				SelectedGmas.HostCommChanged -= SelectedMaestro_HostCommChanged;
			}

			SelectedGmas = GmasModels[target];
            
            // The status text is set in two steps. For example, if the old server was active and
            // the new target is connected but not running, the SelectedGmas setter writes Running,
            // and then IsServerActive = false turns that into Stopped.
            InitIsServerActive();
		    SelectedGmas.HostCommChanged += SelectedMaestro_HostCommChanged;
			OnSelectedMaestroChanged();
		}

        void ConnectionChanged(CommunicationEventData data)
        {
            // Targets are compared by reference, and events for any other target are ignored.
            if (data.TargetModel != null && data.TargetModel == SelectedGmas.Target)
            {

                if (data.CommunicationEventType == CommunicationEventType.Connect)
                {
                    if (IsServerActive)
                        ExtraInfo = Resources.Running;
                    else
                        ExtraInfo = Resources.Stopped;
                }
                else if (data.CommunicationEventType == CommunicationEventType.Disconnect)
                    ExtraInfo = Resources.TargetDisconnected;
            }
        }

        private void InitIsServerActive()
        {
            // With no host communication the server counts as inactive. Otherwise the GMAS is
            // asked whether its Modbus server is running.
            if (SelectedGmas.HostComm != null)

                IsServerActive = SelectedGmas.HostComm.GMASModbusServerIsRunning();
            else
            {
                IsServerActive = false;
            }
        }

        void SelectedMaestro_HostCommChanged(object sender, EventArgs e)
        {
           InitIsServerActive();
        }
		/// <summary>
		/// the selected Maestro is changing
		/// </summary>
		public event EventHandler SelectedMaestroChanging;

        
		public ModbusConfigurationGmasModel EmptyGmasModel { get; set; }

		/// <summary>
		/// the selected Maestro was changed
		/// </summary>
		public event EventHandler SelectedMaestroChanged;

		/// <summary>
		/// Raise SelectedMaestroChanged event
		/// </summary>
		private void OnSelectedMaestroChanged()
		{
			if (SelectedMaestroChanged != null)
			{
				SelectedMaestroChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raise SelectedMaestroChanging event
		/// </summary>
		private void OnSelectedMaestroChanging()
		{
			if (SelectedMaestroChanging != null)
			{
				SelectedMaestroChanging(this, EventArgs.Empty);
			}
		}
		#endregion //Target selection

      
		#region Tool Settings Methods

		public override ToolSettingsModel SettingsModel
		{
			get
			{
				if (_settingsModel == null)
				{
					var appSettings = EASApplicationContext.Instance.CurrentSettingsModel;
					// Settings are keyed by the tool ID and cached in _settingsModel after the
					// first lookup.
					if (appSettings.ToolSettings.ContainsKey(ID))//if there are stored settings then load them
						_settingsModel = appSettings.ToolSettings[ID] as ModbusConfigurationToolSettingsModel;
					else//if there are not stored settings - create new one
					{
						_settingsModel = new ModbusConfigurationToolSettingsModel();
						// New settings get their folders from the user-files settings and are
						// stored back so that they persist with the application settings.
						_settingsModel.ResetFolders(appSettings.UserFilesSettings);
						//save settings object reference in application settings
						appSettings.ToolSettings[ID] = _settingsModel;
					}
				}
				return _settingsModel;
			}
			// A value of another type stores null, so the next get loads or creates the settings
			// again.
			set { _settingsModel = value as ModbusConfigurationToolSettingsModel; }
		}

		#endregion //Tool Settings Methods

        #region Help

        public override string HelpKey
        {
            get
            {
                if (IsFloating)
                {
                    return "FloatingModbusToolModel";
                }
                return "ModbusConfigurationToolModel";
            }
        }

        #endregion //Help
        public static string ModbusFileName
        {
            get { return "\\ModbusConfiguration.mcf"; }
        }

        public static string TargetFolder
        {
            get { return "\\Targets\\"; }
        }

        private void OnUpdtaeModel(ModbusUpdateData data)
        {
            // Save publishes with ToolModel set to its own instance, so the saving instance skips
            // the reload and every other instance reloads.
            if (data.ToolModel != this)
            {
                Load();
            }
        
        }

        private void Load()
        {
            // If no command is registered under this name, nothing is loaded and no event is
            // raised.
            ICommand loadCommand = ClassFactory.Instance.GetObject("ModbusLoadCommand") as ICommand;
            if (loadCommand != null)
            {
                loadCommand.Execute(this);
                // SelectedMaestroChanged is raised after the load so that listeners rebuild their
                // views from the loaded data.
                OnSelectedMaestroChanged();
            }
        }

        public void Save()
        {
            ICommand saveCommand = ClassFactory.Instance.GetObject("ModbusSaveCommand") as ICommand;
            if (saveCommand != null)
            {
                saveCommand.Execute(this);
                // The update is published only after the save command has run.
                Messenger.Instance.GetEvent<ModbusUpdateEvent>().Publish(new ModbusUpdateData{ToolModel =this});
            }
        }
    }  

    public class ModbusUpdateData
    {
        public TargetModel TargetModel { get; set; }
        public ModbusConfigurationToolModel ToolModel { get; set; }
    }

    /// <summary>
    /// This is the Prism event that carries ModbusUpdateData between tool instances through
    /// Messenger.
    /// </summary>
    public class ModbusUpdateEvent : CompositePresentationEvent<ModbusUpdateData>
    {
    }
    		
}
