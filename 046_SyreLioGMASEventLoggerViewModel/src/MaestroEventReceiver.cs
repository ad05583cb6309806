/*
 * Collects events from Maestro targets (connect and disconnect, operational-mode changes, and GMAS
 * device events) and turns each one into a MaestroEventData row. Each row is filtered, added to an
 * observable list, optionally written to a rotating trace file, and queued for a background task
 * that raises EventReceivedEvent. Setting LogActivate to true runs StartThread, which subscribes
 * the handlers, loads the mask flags from connected Maestro targets, creates a new queue and
 * starts the polling task; setting it to false cancels the task and unsubscribes. Colour and
 * filter choices are read from an XML file in the local application-data folder by the constructor
 * and written back by SaveEventLoggerList. Rows from every source meet in AddInTable under one
 * lock, and the queue is shared with the polling task under its own lock.
 */
namespace SyreLio.GMASEventLogger.ViewModel
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Text;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Xml;

	using Common.Logging;

	using SyreLio.Communication.Base;
	using SyreLio.Communication.GMAS;
	using SyreLio.Communication.GMAS.GMASEvents;
	using SyreLio.Controller.Command;
	using SyreLio.Core.Base.Collections;
	using SyreLio.Core.Base.Elements;
	using SyreLio.Core.Base.Prism;
	using SyreLio.Core.Model;
	using SyreLio.Core.XML;
	using DraleLix.GMAS.MMCLibDotNET;
	using SyreLio.GMASEventLogger.Model;
	using SyreLio.GMASEventLogger.Model.Data;
	using SyreLio.GMASEventLogger.ViewModel.Properties;
	using SyreLio.GMASEventLogger.ViewModel.XmlWrapper;
	using SyreLio.Main.Model;
	using SyreLio.Settings.Model;
	using SyreLio.Settings.Model.Properties;
	using SyreLio.Settings.Model.ToolSettings;
	using SyreLio.Target.Model;
	using SyreLio.Target.Model.TargetDevices;
	using SyreLio.Workspace.Command;
	using SyreLio.Workspace.Model;

	using Microsoft.Practices.Prism.Events;

	/// <summary>
	/// The constructor's workspace subscriptions stay active whether or not logging is on; only the
	/// communication subscriptions are added and removed when LogActivate changes.
	/// </summary>
	public class MaestroEventReceiver
	{
		/// <summary>
		/// Extension of the numbered rotated copies that PrepareLogFile builds and ClearAll
		/// deletes; the live trace file keeps whatever extension TraceFilePath has.
		/// </summary>
		private const string FileExtension = ".mev";
		/// <summary>
		/// Once the live trace file is larger than this many bytes (about 10 MB), the next write
		/// first rotates it into copy 1.
		/// </summary>
		private const long LogFileMaxSize = 10000000; /* bytes */
		/// <summary>
		/// Pause in milliseconds between passes of ReceivedEvent. At most one row is raised per
		/// pass, so a burst of 10 queued rows takes about 5 seconds to drain.
		/// </summary>
		private const int ItemsTimeoutBackground = 500;
		private const int ItemsTimeout = 500;

		/// <summary>
		/// Backing field for LogActivate, assigned only in its setter so that starting and stopping
		/// stay paired with the flag.
		/// </summary>
		private bool _logActivate;
		private MaestroEventLoggerToolSettingsModel _settingsModel;
		/// <summary>
		/// Created by StartThread, so it is null until logging is first switched on; AddInTable and
		/// ReceivedEvent both lock on this queue object itself.
		/// </summary>
		private Queue<MaestroEventData> _eventQueue;
		/// <summary>
		/// A new source and token are made on each StartThread; _token is kept separately so
		/// ReceivedEvent can test cancellation on every pass.
		/// </summary>
		private CancellationTokenSource _tokenSrc;
		private CancellationToken _token;
		/// <summary>
		/// Flags for the internally generated events 51 to 54 (connected, disconnected, moved to
		/// OP, moved to Pre-OP). MaestroEventMask fills them from the tool settings, and they stay
		/// false until it has run.
		/// </summary>
		private bool _mask51;
		private bool _mask52;
		private bool _mask53;
		private bool _mask54;

		private readonly ILog _log = LogManager.GetLogger(typeof(MaestroEventReceiver));
		/// <summary>
		/// _lockThis serializes AddInTable and ClearAll so the list and the trace files are not
		/// changed during a clear; _lockThis2 makes OnMaestroCommunicationEvent handle device
		/// events one at a time.
		/// </summary>
		private readonly object _lockThis = new object();
		private readonly object _lockThis2 = new object();

		// Save the data that will be handled in the TreeView
		private ObservableCollection<MaestroEventData> _eventList = new AsyncObservableCollection<MaestroEventData>();

		public event EventHandler EventReceivedEvent;
		/// <summary>
		/// Called from the background ReceivedEvent task, so handlers run on that thread rather
		/// than the one that received the event. The handler is copied to a local so that an
		/// unsubscribe between the null test and the call cannot cause a null call.
		/// </summary>
		public void InvokeEventReceivedEvent(MaestroEventDataEventArgs args)
		{
			var handler = this.EventReceivedEvent;
			if (handler != null)
			{
				handler.Invoke(this, args);
			}
		}

		/// <summary>
		/// Raised by the LogActivate setter after the start or stop has finished.
		/// </summary>
		public event EventHandler LogActivateEvent;

		public void InvokeLogActivateEventEvent(EventArgs args)
		{
			var handler = this.LogActivateEvent;
			if (handler != null)
			{
				handler.Invoke(this, args);
			}
		}

		public event EventHandler UpdateColorsEvent;

		public void InvokeUpdateColorsEventEvent(EventArgs args)
		{
			var handler = this.UpdateColorsEvent;
			if (handler != null)
			{
				handler.Invoke(this, args);
			}
		}

		/// <summary>
		/// Raised by ClearAll only after a successful clear, outside its lock.
		/// </summary>
		public event EventHandler ClearEvent;

		public void InvokeClearEventEvent(EventArgs args)
		{
			var handler = this.ClearEvent;
			if (handler != null)
			{
				handler.Invoke(this, args);
			}
		}
		/// <summary>
		/// Order matters: ColorsModel and EventFiltersModel must exist, and Initialize must have
		/// run, before ReadEventLoggerList, because that method only overwrites entries whose keys
		/// are already present.
		/// </summary>
		public MaestroEventReceiver()
		{
			// The commands are fetched from the shared repository; because of the 'as' casts, a
			// command of a different type leaves the property null.
			this.PreOpModeCommand = CommandRepository.Instance.GetCommand(PreOpModeCommand.PreOpModeId) as PreOpModeCommand;
			this.OpModeCommand = CommandRepository.Instance.GetCommand(OpModeCommand.OpModeId) as OpModeCommand;

			WorkspaceModel workspace = MainModel.GetInstance().Workspace;

			// Only MaestroTargetModel targets present at construction get their renames tracked
			// here; targets added later are hooked in workspace_AddTargetWorkspaceEvent.
			foreach (TargetModel target in workspace.Targets)
			{
				if (target is MaestroTargetModel)
				{
					target.NameChanged += this.target_NameChanged;
				}
			}

			workspace.RefreshWorkspaceTreeEvent += this.RefreshTreeNode;
			workspace.AddTargetWorkspaceEvent += this.workspace_AddTargetWorkspaceEvent;
			workspace.RemoveTargetWorkspaceEvent += this.workspace_RemoveTargetWorkspaceEvent;

			this.ColorsModel = new ConfigureColorsModel();
			this.EventFiltersModel = new EventFiltersModel();
			this.EventFiltersModel.Initialize();
			this.ReadEventLoggerList();
			// Each time the tool settings are saved, UpdateFiltersEvents reloads the mask flags
			// from the new settings.
			EASApplicationContext.Instance.CurrentSettingsModel.MaestroEventLoggerToolSettings.SettingsSavedEvent += this.SettingsSavedEvent;
		}

		public PreOpModeCommand PreOpModeCommand
		{
			get;
			set;
		}

		public OpModeCommand OpModeCommand
		{
			get;
			set;
		}

		public EventFiltersModel EventFiltersModel
		{
			get;
			set;
		}
		public ConfigureColorsModel ColorsModel
		{
			get;
			set;
		}

		/// <summary>
		/// The setter replaces the collection, and AddInTable and ClearAll then work on whichever
		/// collection is current.
		/// </summary>
		public ObservableCollection<MaestroEventData> EventList
		{
			get
			{
				return this._eventList; 
			}

			set
			{
				this._eventList = value; 
			}
		}
		
		/// <summary>
		/// Reads four sections in a fixed order: EventColor, CategoryColor, EventFilters,
		/// CategoryEventFilters. It stops at the first missing section, so a file without
		/// CategoryColor also leaves both filter sections unread. Keys that the models do not
		/// already contain are ignored, and nothing new is added to the models.
		/// </summary>
		private void ReadEventLoggerList()
		{
			// check is file is exist
			string path = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
				@"SyreLio\Application Studio\",
				"EventLogger.xml");

			// With no file, the colours and filters keep the defaults set up by the models in the
			// constructor.
			if (!System.IO.File.Exists(path))
			{
				return;
			}

			EventLoggerXmlWrapper eventLoggerXmlWrapper = new EventLoggerXmlWrapper(path);
			XmlNode root = eventLoggerXmlWrapper.SelectSingleNode(eventLoggerXmlWrapper.RootString);
			if (root == null)
			{
				return;
			}

			XmlNode eventColor = root.SelectSingleNode("EventColor");
			if (eventColor == null)
			{
				return;
			}

			XmlNodeList colorsList = eventColor.SelectNodes("Color");

			if (colorsList != null)
			{
				// Only colour keys already in EventColor are updated. Values are compared
				// case-insensitively, so "#ff0000" against a stored "#FF0000" counts as equal and
				// no assignment is made.
				foreach (XmlNode node in colorsList)
				{
					string key = node.GetAttributeText("EventName");
					string value = node.GetAttributeText("ColorValue");

					// update color
					if (this.ColorsModel.EventColor.ContainsKey(key) &&
						this.ColorsModel.EventColor[key].Value.ToUpper() != value.ToUpper())
					{
						this.ColorsModel.EventColor[key].Value = value;
					}
				}
			}

			XmlNode categoryColor = root.SelectSingleNode("CategoryColor");
			if (categoryColor == null)
			{
				return;
			}

			colorsList = categoryColor.SelectNodes("Color");

			if (colorsList != null)
			{
				foreach (XmlNode node in colorsList)
				{
					string key = node.GetAttributeText("CategoryName");
					string value = node.GetAttributeText("ColorValue");

					// update color
					if (this.ColorsModel.CategoryColor.ContainsKey(key) &&
						this.ColorsModel.CategoryColor[key].Value.ToUpper() != value.ToUpper())
					{
						this.ColorsModel.CategoryColor[key].Value = value;
					}
				}
			}

			XmlNode eventFiltersList = root.SelectSingleNode("EventFilters");
			if (eventFiltersList == null)
			{
				return;
			}

			XmlNodeList filterList = eventFiltersList.SelectNodes("Event");
			if (filterList != null)
			{
				// Only event numbers that are already keys of EventFilters have their selection
				// replaced; other numbers in the file are skipped.
				foreach (XmlNode node in filterList)
				{
					int eventNumber = node.GetAttributeInt("EventNumber");
					bool selectEventValue = node.GetAttributeBool("SelectEventValue", false);

					if (this.EventFiltersModel.EventFilters.ContainsKey(eventNumber))
					{
						this.EventFiltersModel.EventFilters[eventNumber].SelectEvent = selectEventValue;
					}
				}
			}

			XmlNode categoryFilterList = root.SelectSingleNode("CategoryEventFilters");
			if (categoryFilterList == null)
			{
				return;
			}

			filterList = categoryFilterList.SelectNodes("Event");
			if (filterList != null)
			{
				// Category entries are matched by name against CategoryFilters in the same way;
				// unknown names are skipped.
				foreach (XmlNode node in filterList)
				{
					string categoryName = node.GetAttributeText("CategoryName");
					bool selectEventValue = node.GetAttributeBool("SelectEventValue", false);

					if (this.EventFiltersModel.CategoryFilters.ContainsKey(categoryName))
					{
						this.EventFiltersModel.CategoryFilters[categoryName].SelectEvent = selectEventValue;
					}
				}
			}
		}

		/// <summary>
		/// Deletes any existing file and then builds the same four sections that
		/// ReadEventLoggerList reads, with the same element and attribute names, so the two methods
		/// must be changed together. The file is written in ASCII encoding.
		/// </summary>
		public void SaveEventLoggerList()
		{
			string path = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
				@"SyreLio\Application Studio\",
				"EventLogger.xml");

			if (System.IO.File.Exists(path))
			{
				System.IO.File.Delete(path);
			}

			EventLoggerXmlWrapper eventLoggerXmlWrapper = new EventLoggerXmlWrapper(path);
			XmlNode root = eventLoggerXmlWrapper.SelectSingleNode(eventLoggerXmlWrapper.RootString);
			if (root == null)
			{
				return;
			}

			// save event colors
			XmlNode colorsList = eventLoggerXmlWrapper.CreateNode(XmlNodeType.Element, "EventColor", null);
			// One Color element per entry, holding the event name and the Value of its colour
			// entry.
			foreach (var item in this.ColorsModel.EventColor)
			{
				XmlNode colorNode = eventLoggerXmlWrapper.CreateNode(XmlNodeType.Element, "Color", null);

				eventLoggerXmlWrapper.AppendObjectAttribute(colorNode, "EventName", item.Key);
				eventLoggerXmlWrapper.AppendObjectAttribute(colorNode, "ColorValue", item.Value.Value);

				colorsList.AppendChild(colorNode);
			}

			root.AppendChild(colorsList);

			// save category colors
			colorsList = eventLoggerXmlWrapper.CreateNode(XmlNodeType.Element, "CategoryColor", null);
			foreach (var item in this.ColorsModel.CategoryColor)
			{
				XmlNode colorNode = eventLoggerXmlWrapper.CreateNode(XmlNodeType.Element, "Color", null);

				eventLoggerXmlWrapper.AppendObjectAttribute(colorNode, "CategoryName", item.Key);
				eventLoggerXmlWrapper.AppendObjectAttribute(colorNode, "ColorValue", item.Value.Value);

				colorsList.AppendChild(colorNode);
			}

			root.AppendChild(colorsList);

			// save Event's lists
			XmlNode eventFiltersList = eventLoggerXmlWrapper.CreateNode(XmlNodeType.Element, "EventFilters", null);
			// Filter entries are written by number and selection; ReadEventLoggerList reads these
			// numbers back with GetAttributeInt.
			foreach (var item in this.EventFiltersModel.EventFilters.Values)
			{
				XmlNode colorNode = eventLoggerXmlWrapper.CreateNode(XmlNodeType.Element, "Event", null);

				eventLoggerXmlWrapper.AppendObjectAttribute(colorNode, "EventNumber", item.NumberEvent);
				eventLoggerXmlWrapper.AppendObjectAttribute(colorNode, "SelectEventValue", item.SelectEvent);

				eventFiltersList.AppendChild(colorNode);
			}

			root.AppendChild(eventFiltersList);

			// save Category's lists
			XmlNode categoryFiltersList = eventLoggerXmlWrapper.CreateNode(XmlNodeType.Element, "CategoryEventFilters", null);
			// Category filters are keyed by NameEvent, which ReadEventLoggerList matches against
			// CategoryFilters keys.
			foreach (var item in this.EventFiltersModel.CategoryFilters.Values)
			{
				XmlNode colorNode = eventLoggerXmlWrapper.CreateNode(XmlNodeType.Element, "Event", null);

				eventLoggerXmlWrapper.AppendObjectAttribute(colorNode, "CategoryName", item.NameEvent);
				eventLoggerXmlWrapper.AppendObjectAttribute(colorNode, "SelectEventValue", item.SelectEvent);

				categoryFiltersList.AppendChild(colorNode);
			}

			root.AppendChild(categoryFiltersList);

			eventLoggerXmlWrapper.Save(Encoding.ASCII);
		}

		/// <summary>
		/// Only a real change starts or stops anything, so setting true twice does not start a
		/// second polling task or add the handlers twice. LogActivateEvent is raised after
		/// StartThread or StopThread has returned.
		/// </summary>
		public bool LogActivate
		{
			get
			{
				return this._logActivate;
			}

			set
			{
				if (this._logActivate != value)
				{
					this._logActivate = value;
					if (this._logActivate)
					{
						this.StartThread();
					}
					else
					{
						this.StopThread();
					}

					this.InvokeLogActivateEventEvent(new EventArgs());
				}
			}
		}

		/// <summary>
		/// Each read fetches the current logger settings from the application context, resets their
		/// folders from the user-file settings, and creates the default event filters if the list
		/// is empty. Whatever the setter stored is replaced on the next read. SaveInLog and
		/// GetLogFilePath go through this getter on every call.
		/// </summary>
		public ToolSettingsModel SettingsModel
		{
			get
			{
				this._settingsModel = EASApplicationContext.Instance.CurrentSettingsModel.MaestroEventLoggerToolSettings;
				SettingsModel settings = EASApplicationContext.Instance.CurrentSettingsModel;
				this._settingsModel.ResetFolders(settings.UserFilesSettings);

				if (this._settingsModel != null && this._settingsModel.EventFiltersLineList.Count == 0)
				{
					this._settingsModel.CreateEventFilters();
				}

				return this._settingsModel;
			}

			set
			{
				this._settingsModel = value as MaestroEventLoggerToolSettingsModel;
			}
		}

		/// <summary>
		/// Occurs when a Maestro Communication event event is received 
		/// </summary>
		/// <param name="data"></param>
		private void CommunicationEventHandler(CommunicationEventData data)
		{
			if (data.TargetModel == null)
			{
				return;
			}

			if (!data.TargetModel.IsMaestro())
			{
				return;
			}

			var lineMaestroEvent = new MaestroEventData
			{
				GmasName = data.TargetModel.Name,
				CategoryName = Resources.Internally_Generated
			};
			switch (data.CommunicationEventType)
			{
			case CommunicationEventType.Connect:
				// On connect the masks are reloaded from the current settings before _mask51 is
				// tested, so a newly connected target uses the latest filter choices; disconnect
				// uses the flags last loaded.
				this.MaestroEventMask(data.TargetModel);
				if (!this._mask51)
				{
					return;
				}

				lineMaestroEvent.EventName = SettingsModelResources.Maestro_Connected;
				lineMaestroEvent.EventId = 51;
				break;

			case CommunicationEventType.Disconnect:
				if (!this._mask52)
				{
					return;
				}

				lineMaestroEvent.EventName = SettingsModelResources.Maestro_Disconnected;
				lineMaestroEvent.EventId = 52;
				break;

			default:
				return;
			}

			// Tested only after the switch, so a connect that arrives while logging is off still
			// reloads the masks but adds no row.
			if (!this.LogActivate)
			{
				return;
			}

			this.AddInTable(lineMaestroEvent);
		}

		/// <summary>
		/// Copies the selection of events 51 to 54 from the tool settings into the mask fields.
		/// These flags are shared by all targets, so the latest call sets them for every target.
		/// Event 100 is skipped, and the other numbers are set or cleared in a local BitHelper32
		/// that starts at 0. If the target's Communication is not an IGMASCommunication, the method
		/// returns before any flag changes.
		/// </summary>
		private void MaestroEventMask(TargetModel maestro)
		{
			MaestroEventLoggerToolSettingsModel mevSettings = EASApplicationContext.Instance.CurrentSettingsModel.MaestroEventLoggerToolSettings;
			IGMASCommunication imaestro = maestro.Communication as IGMASCommunication;
			if (imaestro == null)
			{
				return;
			}

			Core.Base.Utils.BitHelper32 bitHelper = new Core.Base.Utils.BitHelper32(0);

			// Set events
			foreach (var pair in mevSettings.EventFiltersLineList)
			{
				switch (pair.NumberEvent)
				{
				case 51:
					this._mask51 = pair.SelectEvent;
					break;
				case 52:
					this._mask52 = pair.SelectEvent;
					break;
				case 53:
					this._mask53 = pair.SelectEvent;
					break;
				case 54:
					this._mask54 = pair.SelectEvent;
					break;
				case 100:
					break;
				default:
					if (pair.SelectEvent)
					{
						bitHelper.SetBit(pair.NumberEvent);
					}
					else
					{
						bitHelper.ClearBit(pair.NumberEvent);
					}

					break;
				}
			}
		}

		/// <summary>
		/// Entry point for GMAS device events, subscribed by StartThread. Under _lockThis2 it
		/// matches the sender to a workspace target, logs the function ID, and passes the event to
		/// the On...Event builder for that ID. The command IDs listed first, and IDs not defined in
		/// MC_FUNC_IDS, produce no row.
		/// </summary>
		private void OnMaestroCommunicationEvent(GMASCommunicationEventData obj)
		{
			lock (this._lockThis2)
			{ // each event is received in serializable mode

				if (!this.LogActivate)
				{
					return;
				}

				if (obj == null)
				{
					return;
				}

				string name = string.Empty;
				MaestroTargetModel maestroTargetModel = null;
				ICommunication communication = obj.Communication;
				ICommunicationInfo info = communication.GetInfo();
				// The sender is matched to a workspace target by IP address; only connected
				// Maestro targets count. If none matches, the event is ignored.
				string addressCan = info.IpInfo.Address.ToString();
				WorkspaceModel workspace = MainModel.GetInstance().Workspace;
				foreach (TargetModel target in workspace.Targets)
				{
					if (target.Connected && target.IsMaestro() && target.CommunicationInfo.IpInfo.Address.ToString().Equals(addressCan))
					{
						maestroTargetModel = (MaestroTargetModel)target;
						name = target.Name;
						break;
					}
				}

				if (maestroTargetModel == null)
				{
					return;
				}

				this._log.Debug($"Maestro Name={name}  FunctionID={(MC_FUNC_IDS)obj.FunctionID}");

				// The IsEnumDefined test means an undefined numeric ID falls through without a
				// row; the Debug line above only prints it.
				if (typeof(MC_FUNC_IDS).IsEnumDefined((int)obj.FunctionID))
				{
					switch ((MC_FUNC_IDS)obj.FunctionID)
					{
					case MC_FUNC_IDS.MC_AXIS_REF_FUNC_ID:
					case MC_FUNC_IDS.MC_MOVE_BUFFERED_FUNC_ID:
					case MC_FUNC_IDS.MC_MOVE_VELOCITY_FUNC_ID:
					case MC_FUNC_IDS.MC_MOVE_RELATIVE_FUNC_ID:
					case MC_FUNC_IDS.MC_NODE_FAULT_RESET_FUNC_ID:
					case MC_FUNC_IDS.MC_NODE_HALT_FUNC_ID:
					case MC_FUNC_IDS.MC_NODE_STOP_FUNC_ID:
					case MC_FUNC_IDS.MC_RESERVED_FOR_NODE_SPECIFIC:
					case MC_FUNC_IDS.MC_UNKNOWN_FUNC_ID:
						break;
					// The group of the async reply.                                                               
					case MC_FUNC_IDS.MC_ASYNC_REPLY_FUNC_ID:
						this.OnAsyncReplayEvent(obj as GMASComAsyncReplyEventData, maestroTargetModel);
						break;
					// Emergency event is the function's group                                                                 
					case MC_FUNC_IDS.MC_EMERGENCY_FUNC_ID:
						this.OnEmergencyEvent(obj as GMASComEmergencyEvent, maestroTargetModel);
						break;
					// Motion ended event is the function's group                                                                 
					case MC_FUNC_IDS.MC_MOTION_ENDED_FUNC_ID:
						this.OnMotionEndedEvent(obj as GMASComMotionEndedEvent, maestroTargetModel);
						break;
					// The group of heartbeat event is the function's group                                                                 
					case MC_FUNC_IDS.MC_HEARTBEAT_FUNC_ID:
						this.OnHBeatEvent(obj as GMASComHBeatEvent, maestroTargetModel);
						break;
					// The group of pdo and deco event is the function's group
					case MC_FUNC_IDS.MC_PDORECEIVE_FUNC_ID:
						this.OnPDOReceiveEvent(obj as GMASComPDOReceiveEventData, maestroTargetModel);
						break;
					// The group of home ended event is the function's group
					case MC_FUNC_IDS.MC_HOME_ENDED_FUNC_ID:
						this.OnHomeEndedEvent(obj as GMASComHomeEndedEvent, maestroTargetModel);
						break;
					// The group of touch probe ended event is the function's group
					case MC_FUNC_IDS.MC_TOUCH_PROBE_ENDED_FUNC_ID:
						this.OnTouchProbeEndedEvent(obj as GMASComTouchProbeEndedEvent, maestroTargetModel);
						break;
					// The group of node error is the node's error code group
					case MC_FUNC_IDS.MC_NODE_ERROR_FUNC_ID:
						this.OnNodeErrorEvent(obj as GMASComNodeErrorEventData, maestroTargetModel);
						break;
					// The group of on limit event  is the function's group
					case MC_FUNC_IDS.MC_STOP_ON_LIMIT_FUNC_ID:
						this.OnComStopOnLimitEvent(obj as GMASComStopOnLimitEventData, maestroTargetModel);
						break;
					// The group of node underflow is the notification event
					case MC_FUNC_IDS.MC_TABLE_UNDERFLOW_FUNC_ID:
						this.OnNodeTableUnderflowEvent(obj as GMASComTableUnderflowEvent, maestroTargetModel);
						break;
					// The group of node connected is the notification event
					case MC_FUNC_IDS.MC_NODE_CONNECTED_FUNC_ID:
						this.OnNodeConnectedEvent(obj as GMASComNodeConnectedEvent, maestroTargetModel);
						break;
					// The group of global async reply event is the function's group
					case MC_FUNC_IDS.MC_GLOBAL_ASYNC_REPLY_FUNC_ID:
						this.OnGlobalAsyncReplayEvent(obj as GMASComGlobalAsyncReplyEventData, maestroTargetModel);
						break;
					// The group of node init finished event is the function's group
					case MC_FUNC_IDS.MC_NODE_INIT_FINISHED_FUNC_ID:
						this.OnNodeInitFinishedEvent(obj as GMASComNodeInitFinishedEventData, maestroTargetModel);
						break;
					// The group of fb notification event is the function's group
					case MC_FUNC_IDS.MC_FBNOTIFICATION_FUNC_ID:
						this.OnFbNotificationEvent(obj as GMASComFBNotificationEventData, maestroTargetModel);
						break;
					// The group of node policy ended event is the function's group
					case MC_FUNC_IDS.MC_POLICY_ENDED_FUNC_ID:
						this.OnNodePolicyEvent(obj as GMASPolicyEndedEventData, maestroTargetModel);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Hooked to the workspace refresh event in the constructor, so it is called even while
		/// logging is off, and the LogActivate test makes it return then. IsOperationalMode selects
		/// event 53 (moved to OP) or 54 (moved to Pre-OP), each gated by its mask flag. No earlier
		/// mode is compared, so each refresh of a Maestro target adds a row for its current mode.
		/// </summary>
		private void RefreshTreeNode(object sender, TargetModelEventArgs eventArgs)
		{
			if (!this.LogActivate)
			{
				return;
			}

			MaestroTargetModel maestro = eventArgs.Target as MaestroTargetModel;
			if (maestro != null)
			{
				var lineMaestroEvent = new MaestroEventData { GmasName = maestro.Name, CategoryName = Resources.Internally_Generated };
				if (maestro.IsOperationalMode)
				{
					if (!this._mask53)
					{
						return;
					}

					lineMaestroEvent.EventName = SettingsModelResources.Maestro_Moved_to_OP;
					lineMaestroEvent.EventId = 53;
				}
				else
				{
					if (!this._mask54)
					{
						return;
					}

					lineMaestroEvent.EventName = SettingsModelResources.Maestro_Moved_to_Pre_OP;
					lineMaestroEvent.EventId = 54;
				}

				this.AddInTable(lineMaestroEvent);
			}
		}

		/// <summary>
		/// Renames the first filter entry whose name equals the old name, so the per-Maestro
		/// selection follows the renamed target. Rows already in EventList keep the old GmasName.
		/// </summary>
		private void target_NameChanged(object sender, NamedElementEventArgs e)
		{
			foreach (MaestroFiltersData item in this.EventFiltersModel.MaestroList)
			{
				if (item.NameMaestro.Equals(e.OldName))
				{
					item.NameMaestro = e.NewName;
					break;
				}
			}
		}

		/// <summary>
		/// Unhooks the rename handler and removes the first filter entry with the target's name.
		/// The loop exits right after Remove, so enumeration does not continue over a changed
		/// collection.
		/// </summary>
		private void workspace_RemoveTargetWorkspaceEvent(TargetModel value)
		{
			if (!(value is MaestroTargetModel))
			{
				return;
			}

			value.NameChanged -= this.target_NameChanged;

			foreach (MaestroFiltersData item in this.EventFiltersModel.MaestroList)
			{
				if (item.NameMaestro.Equals(value.Name))
				{
					this.EventFiltersModel.MaestroList.Remove(item);
					break;
				}
			}
		}

		/// <summary>
		/// A target of any of the four GMAS and PMAS types gets a new filter entry, constructed
		/// with true, and a rename hook; other target types are ignored.
		/// </summary>
		private void workspace_AddTargetWorkspaceEvent(TargetModel value)
		{
			switch (value.TargetType)
			{
			case TargetType.GMAS:
			case TargetType.GMASCAN:
			case TargetType.PMAS:
			case TargetType.PMASCAN:
				var lineMaestroFiltersData = new MaestroFiltersData(value.Name, true);
				value.NameChanged += this.target_NameChanged;
				this.EventFiltersModel.MaestroList.Add(lineMaestroFiltersData);
				break;
			}
		}

		private void SettingsSavedEvent(object sender, EventArgs e)
		{
			this.UpdateFiltersEvents();
		}

		/// <summary>
		/// For each selected filter entry whose target is connected, reloads the masks.
		/// MaestroEventMask reads the global settings, so one connected and selected target is
		/// enough to refresh all four flags.
		/// </summary>
		private void UpdateFiltersEvents()
		{
			WorkspaceModel workspace = MainModel.GetInstance().Workspace;

			TargetModel targetModel;
			foreach (MaestroFiltersData item in this.EventFiltersModel.MaestroList)
			{
				if (item.SelectMaestro)
				{
					targetModel = workspace.Targets.GetTarget(item.NameMaestro);
					if (targetModel.Connected)
					{
						this.MaestroEventMask(targetModel);
					}
				}
			}
		}

		/// <summary>
		/// Runs inside AddInTable's lock, so trace writes are serialized with ClearAll. The file is
		/// opened, appended with one line and closed for each row, which lets PrepareLogFile check
		/// the size before every write. When IsTraceMaestroEvents is false, no file is touched.
		/// </summary>
		private void SaveInLog(MaestroEventData line)
		{
			var settingsModel = this.SettingsModel as MaestroEventLoggerToolSettingsModel;
			if (settingsModel != null && settingsModel.IsTraceMaestroEvents)
			{
				using (StreamWriter file = this.PrepareLogFile())
				{
					if (file != null)
					{ 
						file.WriteLine(line.ToLogExelString());
					}
				}
			}
		}

		/// <summary>
		/// Returns TraceFilePath and creates its folder when the file does not yet exist. Returns
		/// an empty string when there are no settings, when the path has no directory part, or when
		/// the folder cannot be created; ClearAll treats the empty string as failure.
		/// </summary>
		private string GetLogFilePath()
		{
			var settingsModel = this.SettingsModel as MaestroEventLoggerToolSettingsModel;
			if (settingsModel == null)
			{
				this._log.Error($"settingsModel == null");
				return string.Empty;
			}

			string filePath = settingsModel.TraceFilePath;
			if (!System.IO.File.Exists(filePath))
			{
				string directoryPath = Path.GetDirectoryName(filePath);
				if (string.IsNullOrEmpty(directoryPath))
				{
					this._log.Error($"Invalid directory - {filePath}");
					return string.Empty;
				}

				if (!Directory.Exists(directoryPath))
				{
					try
					{
						Directory.CreateDirectory(directoryPath);
					}
					catch (Exception)
					{
						this._log.Error($"Exception filePath - {filePath}");
						return string.Empty;
					}
				}
			}

			return filePath;
		}

		/// <summary>
		/// Cuts at the last dot in the path, for example logs\trace.mev gives logs\trace; a path
		/// without any dot is returned unchanged.
		/// </summary>
		private string GetFilePathWithoutExtension(string path)
		{
			int lastDotIndex = path.LastIndexOf('.');
			return lastDotIndex < 0 ? path : path.Substring(0, lastDotIndex);
		}

		/// <summary>
		/// Makes sure the trace file exists, rotates it when it is larger than LogFileMaxSize, and
		/// returns an appending ASCII writer that the caller must dispose. Rotation keeps up to ten
		/// numbered copies: copy 10 is deleted, 9 moves to 10, 8 to 9 and so on down to 1 to 2,
		/// then the live file becomes copy 1 and an empty live file is created in its place.
		/// </summary>
		private StreamWriter PrepareLogFile()
		{
			string filePath = this.GetLogFilePath();

			if (!System.IO.File.Exists(filePath))
			{
				using (System.IO.File.Create(filePath))
				{
				}
			}

			string filePathWithoutExtension = this.GetFilePathWithoutExtension(filePath);

			var fi = new FileInfo(filePath); 
			if (fi.Length > LogFileMaxSize)
			{
				// Copy 10 is removed first because the two-argument File.Copy throws when the
				// target file already exists.
				if (System.IO.File.Exists($"{filePathWithoutExtension}10{FileExtension}")) 
				{
					System.IO.File.Delete($"{filePathWithoutExtension}10{FileExtension}"); 
				}

				// Counting down matters: counting up would copy 1 onto 2 before the old 2 had
				// moved out of the way.
				for (int i = 9; i > 0; i--)
				{
					string fileName = $"{filePathWithoutExtension}{i}{FileExtension}"; 
					if (System.IO.File.Exists(fileName))
					{
						System.IO.File.Copy(fileName, $"{filePathWithoutExtension}{i + 1}{FileExtension}");
						System.IO.File.Delete(fileName);
					}
				}

				// For example, trace.mev at 10,000,001 bytes becomes trace1.mev, and the new line
				// goes into a fresh empty trace.mev.
				System.IO.File.Copy(filePath, $"{filePathWithoutExtension}1{FileExtension}");
				System.IO.File.Delete(filePath);
				using (System.IO.File.Create(filePath))
				{
				}
			}

			// The size is checked only before opening, so the file can go past the limit by the
			// one line written in this call before it is rotated.
			return new StreamWriter(filePath, true, Encoding.ASCII);
		}

		/// <summary>
		/// Shared sink for every row. Under _lockThis it asks EventFiltersModel whether the event
		/// ID and category are enabled and whether the row's Maestro is selected. Only when both
		/// are true is the row added to EventList, written to the trace file and queued for
		/// ReceivedEvent. An exception is logged, and the steps after the one that threw do not
		/// run.
		/// </summary>
		private void AddInTable(MaestroEventData line)
		{
			lock (this._lockThis)
			{
				try
				{
					bool eventIsEnable = this.EventFiltersModel.GetFiltersValue(line.EventId, line.CategoryName);
					bool selectMaestro = this.EventFiltersModel.IsMaestroSelect(line.GmasName);

					// verified that this event should be displayed
					if (eventIsEnable)
					{
						// verified that this Maestro is filtered
						if (selectMaestro)
						{
							this.EventList.Add(line);
							this.SaveInLog(line);
							// The queue has its own lock because ReceivedEvent takes it without
							// holding _lockThis.
							lock (this._eventQueue)
							{
								this._eventQueue.Enqueue(line);
							}
						}
					}
				}
				catch (Exception ex)
				{
					this._log.Error(ex.ToString());
				}
			}
		}

		/// <summary>
		/// Builds event 15 in the Error category with the node error code. Like most builders here,
		/// it returns without a row when the target has no axes. For integer elements, the payload
		/// becomes EventData as concatenated uppercase hex without padding or separators; for
		/// example {0x0A, 0x01} gives "A1".
		/// </summary>
		private void OnNodeErrorEvent(GMASComNodeErrorEventData data, MaestroTargetModel targetModel)
		{
			this._log.Debug(data.ToString());

			if (targetModel.Axes == null || targetModel.Axes.Count == 0)
			{
				return;
			}

			string axisName = GetAxisName(data.AxisRef, targetModel);

			var lineMaestroEvent = new MaestroEventData { GmasName = targetModel.Name, EventId = 15, EventName = SettingsModelResources.Node_Error, CategoryName = Resources.Error, AxisName = axisName, ErrorId = (int)data.ErrorCode };

			if (data.Data != null && data.Data.Length != 0)
			{
				lineMaestroEvent.EventData = string.Empty;

				for (int i = 0; i < data.Data.Length; i++)
				{
					lineMaestroEvent.EventData += data.Data[i].ToString("X");
				}
			}

			this.AddInTable(lineMaestroEvent);
		}

		/// <summary>
		/// Builds event 0 in the API category. The axis comes from EventReplySwapped.usAxisRef and
		/// the error from EventReplyErrorID, and the payload is turned into hex in the same way as
		/// node errors.
		/// </summary>
		private void OnAsyncReplayEvent(GMASComAsyncReplyEventData data, MaestroTargetModel targetModel)
		{
			this._log.Debug(data.ToString());

			if (targetModel.Axes == null || targetModel.Axes.Count == 0)
			{
				return;
			}

			string axisName = GetAxisName(data.EventReplySwapped.usAxisRef, targetModel);

			var lineMaestroEvent = new MaestroEventData { GmasName = targetModel.Name, EventId = 0, EventName = SettingsModelResources.Async__Event, CategoryName = Resources.API, ErrorId = (int)data.EventReplyErrorID, AxisName = axisName };

			if (data.Data != null && data.Data.Length != 0)
			{
				lineMaestroEvent.EventData = string.Empty;

				for (int i = 0; i < data.Data.Length; i++)
				{
					lineMaestroEvent.EventData += data.Data[i].ToString("X");
				}
			}

			this.AddInTable(lineMaestroEvent);
		}

		/// <summary>
		/// Returns the name of the first axis whose AxisReference equals axisRef, skipping elements
		/// that are not GMASNetworkTargetModel or that have no Axis. When nothing matches it logs
		/// an error and returns an empty string, and the caller still adds the row with a blank
		/// axis name. It is static, so it gets its own logger instead of using _log.
		/// </summary>
		private static string GetAxisName(int axisRef, MaestroTargetModel targetModel)
		{
			string nameAxis = string.Empty;

			GMASNetworkTargetModel axisModel;
			foreach (var element in targetModel.Axes)
			{
				axisModel = element as GMASNetworkTargetModel;
				if (axisModel != null && axisModel.Axis != null && axisModel.Axis.AxisReference == axisRef)
				{
					nameAxis = axisModel.Name;
					break;
				}
			}

			if (string.IsNullOrEmpty(nameAxis))
			{
				ILog log = LogManager.GetLogger(typeof(MaestroEventReceiver));
				log.Error($"Error axisRef={axisRef}");
			}

			return nameAxis;
		}

		/// <summary>
		/// Builds event 19 in the General category. It has no axis lookup, so unlike the other
		/// builders it adds a row even for a target without axes.
		/// </summary>
		private void OnGlobalAsyncReplayEvent(GMASComGlobalAsyncReplyEventData data, MaestroTargetModel targetModel)
		{
			this._log.Debug(data.ToString());

			var lineMaestroEvent = new MaestroEventData
			{
				GmasName = targetModel.Name,
				EventId = 19,
				EventName = SettingsModelResources.Global_Async__Reply,
				CategoryName = Resources.General,
				ErrorId = (int)data.EventReplyError
			};

			if (data.Data != null && data.Data.Length != 0)
			{
				lineMaestroEvent.EventData = string.Empty;

				for (var i = 0; i < data.Data.Length; i++)
				{
					lineMaestroEvent.EventData += data.Data[i].ToString("X");
				}
			}

			this.AddInTable(lineMaestroEvent);
		}

		/// <summary>
		/// Builds event 22 in the General category, taking the axis and the error ID from
		/// PolicyEndData, with the payload turned into hex.
		/// </summary>
		private void OnNodePolicyEvent(GMASPolicyEndedEventData data, MaestroTargetModel targetModel)
		{
			this._log.Debug(data.ToString());

			if (targetModel.Axes == null || targetModel.Axes.Count == 0)
			{
				return;
			}

			string axisName = GetAxisName(data.PolicyEndData.AxisReference, targetModel);

			var lineMaestroEvent = new MaestroEventData { GmasName = targetModel.Name, EventId = 22, EventName = SettingsModelResources.Error_Policy_Event, CategoryName = Resources.General, AxisName = axisName, ErrorId = (int)data.PolicyEndData.ErrorID };

			if (data.Data != null && data.Data.Length != 0)
			{
				lineMaestroEvent.EventData = string.Empty;

				for (int i = 0; i < data.Data.Length; i++)
				{
					lineMaestroEvent.EventData += data.Data[i].ToString("X");
				}
			}

			this.AddInTable(lineMaestroEvent);
		}

		/// <summary>
		/// Builds event 5 in the Error category, carrying the emergency error code and no payload.
		/// </summary>
		private void OnEmergencyEvent(GMASComEmergencyEvent data, MaestroTargetModel targetModel)
		{
			this._log.Debug(data.ToString());

			if (targetModel.Axes == null || targetModel.Axes.Count == 0)
			{
				return;
			}

			string axisName = GetAxisName(data.AxisRef, targetModel);

			var lineMaestroEvent = new MaestroEventData { GmasName = targetModel.Name, EventId = 5, EventName = SettingsModelResources.Emergency_Event, CategoryName = Resources.Error, AxisName = axisName, ErrorId = (int)data.ErrorCode };

			this.AddInTable(lineMaestroEvent);
		}

		/// <summary>
		/// Builds event 6 in the Motion category, with only the axis name and no payload or error.
		/// </summary>
		private void OnMotionEndedEvent(GMASComMotionEndedEvent data, MaestroTargetModel targetModel)
		{
			this._log.Debug(data.ToString());

			if (targetModel.Axes == null || targetModel.Axes.Count == 0)
			{
				return;
			}

			string axisName = GetAxisName(data.AxisRef, targetModel);

			var lineMaestroEvent = new MaestroEventData { GmasName = targetModel.Name, EventId = 6, EventName = SettingsModelResources.Motion_Ended, CategoryName = Resources.Motion, AxisName = axisName };

			this.AddInTable(lineMaestroEvent);
		}

		/// <summary>
		/// Builds event 7 in the General category, with the axis name only.
		/// </summary>
		private void OnHBeatEvent(GMASComHBeatEvent data, MaestroTargetModel targetModel)
		{
			this._log.Debug(data.ToString());

			if (targetModel.Axes == null || targetModel.Axes.Count == 0)
			{
				return;
			}

			string axisName = GetAxisName(data.AxisRef, targetModel);

			var lineMaestroEvent = new MaestroEventData { GmasName = targetModel.Name, EventId = 7, EventName = SettingsModelResources.Heartbeat_Event, CategoryName = Resources.General, AxisName = axisName };

			this.AddInTable(lineMaestroEvent);
		}

		/// <summary>
		/// Builds a General-category row whose EventData is made from the two PDO data values.
		/// </summary>
		private void OnPDOReceiveEvent(GMASComPDOReceiveEventData data, MaestroTargetModel targetModel)
		{
			this._log.Debug(data.ToString());

			if (targetModel.Axes == null || targetModel.Axes.Count == 0)
			{
				return;
			}

			string axisName = GetAxisName(data.AxisRef, targetModel);

			var lineMaestroEvent = new MaestroEventData { GmasName = targetModel.Name, EventId = 7, EventName = SettingsModelResources.PDO_Received, CategoryName = Resources.General, AxisName = axisName };

			// Every group formats the data as "Data1,Data2" except group 11, which keeps only
			// Data1; for example Data1 3 and Data2 7 give "3,7", but "3" for group 11.
			switch (data.GrpID)
			{
			// The group of PTP Move and the axis's groups
			case 5:
			case 6:
				lineMaestroEvent.EventData = string.Format("{0},{1}", data.Data1, data.Data2);
				break;
			// The axis's groups
			case 11:
				lineMaestroEvent.EventData = string.Format("{0}", data.Data1);
				break;
			// The group of News.current_cmd_pos The group of News.current_cmd_state
			case 16:
			case 17:
				lineMaestroEvent.EventData = string.Format("{0},{1}", data.Data1, data.Data2);
				break;
			default:
				lineMaestroEvent.EventData = string.Format("{0},{1}", data.Data1, data.Data2);
				break;
			}

			this.AddInTable(lineMaestroEvent);
		}

		/// <summary>
		/// Builds event 11 in the Motion category, with the axis name only.
		/// </summary>
		private void OnHomeEndedEvent(GMASComHomeEndedEvent data, MaestroTargetModel targetModel)
		{
			this._log.Debug(data.ToString());

			if (targetModel.Axes == null || targetModel.Axes.Count == 0)
			{
				return;
			}

			string axisName = GetAxisName(data.AxisRef, targetModel);

			var lineMaestroEvent = new MaestroEventData { GmasName = targetModel.Name, EventId = 11, EventName = SettingsModelResources.Home_Ended, CategoryName = Resources.Motion, AxisName = axisName };

			this.AddInTable(lineMaestroEvent);
		}

		/// <summary>
		/// Builds event 11 in the Notification category, with the axis name only.
		/// </summary>
		private void OnTouchProbeEndedEvent(GMASComTouchProbeEndedEvent data, MaestroTargetModel targetModel)
		{
			this._log.Debug(data.ToString());

			if (targetModel.Axes == null || targetModel.Axes.Count == 0)
			{
				return;
			}

			string axisName = GetAxisName(data.AxisRef, targetModel);

			var lineMaestroEvent = new MaestroEventData { GmasName = targetModel.Name, EventId = 11, EventName = SettingsModelResources.Touch_Probe_Ended, CategoryName = Resources.Notification, AxisName = axisName };

			this.AddInTable(lineMaestroEvent);
		}

		/// <summary>
		/// Builds event 7 in the Notification category, with the axis name only.
		/// </summary>
		private void OnNodeTableUnderflowEvent(GMASComTableUnderflowEvent data, MaestroTargetModel targetModel)
		{
			this._log.Debug(data.ToString());

			if (targetModel.Axes == null || targetModel.Axes.Count == 0)
			{
				return;
			}

			string axisName = GetAxisName(data.AxisRef, targetModel);

			var lineMaestroEvent = new MaestroEventData { GmasName = targetModel.Name, EventId = 7, EventName = SettingsModelResources.Table_Underflow, CategoryName = Resources.Notification, AxisName = axisName };

			this.AddInTable(lineMaestroEvent);
		}

		/// <summary>
		/// Builds event 18 in the Notification category, with the axis name only.
		/// </summary>
		private void OnNodeConnectedEvent(GMASComNodeConnectedEvent data, MaestroTargetModel targetModel)
		{
			this._log.Debug(data.ToString());

			if (targetModel.Axes == null || targetModel.Axes.Count == 0)
			{
				return;
			}

			string axisName = GetAxisName(data.AxisRef, targetModel);

			var lineMaestroEvent = new MaestroEventData { GmasName = targetModel.Name, EventId = 18, EventName = SettingsModelResources.Node_Connected, CategoryName = Resources.Notification, AxisName = axisName };

			this.AddInTable(lineMaestroEvent);
		}

		/// <summary>
		/// Builds event 20 in the Notification category, with the axis name only.
		/// </summary>
		private void OnNodeInitFinishedEvent(GMASComNodeInitFinishedEventData data, MaestroTargetModel targetModel)
		{
			this._log.Debug(data.ToString());

			if (targetModel.Axes == null || targetModel.Axes.Count == 0)
			{
				return;
			}

			string axisName = GetAxisName(data.AxisRef, targetModel);

			var lineMaestroEvent = new MaestroEventData { GmasName = targetModel.Name, EventId = 20, EventName = SettingsModelResources.Node_Init_Finished, CategoryName = Resources.Notification, AxisName = axisName };

			this.AddInTable(lineMaestroEvent);
		}

		/// <summary>
		/// Builds event 16 in the Motion category, with the axis name only.
		/// </summary>
		private void OnComStopOnLimitEvent(GMASComStopOnLimitEventData data, MaestroTargetModel targetModel)
		{
			this._log.Debug(data.ToString());

			if (targetModel.Axes == null || targetModel.Axes.Count == 0)
			{
				return;
			}

			string axisName = GetAxisName(data.AxisRef, targetModel);

			var lineMaestroEvent = new MaestroEventData { GmasName = targetModel.Name, EventId = 16, EventName = SettingsModelResources.Stop_on_Limit, CategoryName = Resources.Motion, AxisName = axisName };

			this.AddInTable(lineMaestroEvent);
		}

		/// <summary>
		/// Builds event 21 in the Notification category, with the axis name only.
		/// </summary>
		private void OnFbNotificationEvent(GMASComFBNotificationEventData data, MaestroTargetModel targetModel)
		{
			this._log.Debug(data.ToString());

			if (targetModel.Axes == null || targetModel.Axes.Count == 0)
			{
				return;
			}

			string axisName = GetAxisName(data.AxisRef, targetModel);

			var lineMaestroEvent = new MaestroEventData { GmasName = targetModel.Name, EventId = 21, EventName = SettingsModelResources.Notification_Event, CategoryName = Resources.Notification, AxisName = axisName };

			this.AddInTable(lineMaestroEvent);
		}

		/// <summary>
		/// Deletes the live trace file and rotated copies 1 to 10 and empties EventList. An empty
		/// live file is recreated only if one existed before the clear. Returns false without
		/// clearing anything when no log path can be found; when a file operation throws it also
		/// returns false, and EventList is left unchanged if the throw came before Clear.
		/// ClearEvent is raised only on success.
		/// </summary>
		public bool ClearAll()
		{
			string filePath = this.GetLogFilePath();
			if (filePath.Equals(string.Empty))
			{
				return false;
			}

			bool flagExist = true;
			if (!System.IO.File.Exists(filePath))
			{
				flagExist = false;
			}

			lock (this._lockThis)
			{
				try
				{
					// File.Delete does not throw for a missing file, so this step runs even when
					// flagExist is false.
					System.IO.File.Delete(filePath);
					string filePathWithoutExtension = this.GetFilePathWithoutExtension(filePath);
					for (int i = 1; i <= 10; i++)
					{
						string fileName = $"{filePathWithoutExtension}{i}{FileExtension}";
						if (System.IO.File.Exists(fileName))
						{
							System.IO.File.Delete(fileName);
						}
					}

					this.EventList.Clear();

					if (flagExist)
					{
						using (System.IO.File.Create(filePath))
						{
						}
					}
				}
				catch (Exception ex)
				{
					this._log.Error(ex.ToString());
					return false;
				}
			}

			this.InvokeClearEventEvent(new EventArgs());

			return true;
		}

		/// <summary>
		/// Subscribes both event sources, loads the masks from every connected Maestro target, then
		/// creates a new queue and token source and starts ReceivedEvent as a task. The queue is
		/// replaced on each start, so rows not yet raised from an earlier run are dropped.
		/// </summary>
		public void StartThread()
		{
			// ThreadOption.UIThread has Prism deliver connect and disconnect on the UI thread;
			// GMAS device events arrive on whichever thread GMASCommunicationEventData raises them
			// on, which is why that handler takes _lockThis2.
			Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(
				this.CommunicationEventHandler,
				ThreadOption.UIThread);
			GMASCommunicationEventData.Subscribe(this.OnMaestroCommunicationEvent);

			WorkspaceModel workspace = MainModel.GetInstance().Workspace;
			foreach (TargetModel target in workspace.Targets)
			{
				if (target is MaestroTargetModel && target.Connected)
				{
					this.MaestroEventMask(target);
				}
			}

			this._eventQueue = new Queue<MaestroEventData>();

			this._tokenSrc = new CancellationTokenSource();
			this._token = this._tokenSrc.Token;
			Task.Factory.StartNew(this.ReceivedEvent, this._token);
		}

		/// <summary>
		/// Cancels the polling task and removes both subscriptions. The task stops at its next
		/// cancellation test, so at most one more queued row can still be raised. The queue and
		/// token source are kept until the next StartThread replaces them.
		/// </summary>
		public void StopThread()
		{
			if (this._tokenSrc != null)
			{
				this._tokenSrc.Cancel();
			}

			GMASCommunicationEventData.Unsubscribe(this.OnMaestroCommunicationEvent);
			Messenger.Instance.GetEvent<CommunicationEvent>().Unsubscribe(this.CommunicationEventHandler);
		}

		/// <summary>
		/// Polling loop run by the task from StartThread. Each pass takes at most one row under the
		/// queue lock, raises EventReceivedEvent outside that lock so slow handlers do not hold up
		/// AddInTable, and then sleeps ItemsTimeoutBackground milliseconds.
		/// </summary>
		private void ReceivedEvent()
		{
			while (!this._token.IsCancellationRequested)
			{
				MaestroEventData value = null;
				lock (this._eventQueue)
				{
					if (this._eventQueue.Count > 0)
					{
						value = this._eventQueue.Dequeue();
					}
				}

				if (value != null)
				{
					this.InvokeEventReceivedEvent(new MaestroEventDataEventArgs { Data = value });
				}

				Thread.Sleep(ItemsTimeoutBackground);
			}
		}
	}
}
