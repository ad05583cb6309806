/*
 * Drives a window that uploads parameters from the targets chosen in a workspace tree and merges
 * them into one XML file. Tree check and selection events go through SelectedTargetsChanged, which
 * adds or removes entries in UpDownloadList. Upload splits the entries into non-IsMaestro targets,
 * whose workers all start at once, and IsMaestro targets, which run one at a time, chained by a
 * 500 ms timer. Every worker reports to uw_UploadWorkerCompleted, which updates the shared success
 * flags, counters and progress. When the last worker ends, the per-device files are merged into
 * UpDownloadFilePath and a result message is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using SyreLio.UploadsAndDownloads.Model.ParametersHandling;
using System.Xml;
using System.IO;
using SyreLio.Core.UI.ContextMenus;
using Microsoft.Practices.Prism.Events;
using SyreLio.Workspace.ViewModel;
using SyreLio.Target.Model;
using DraleLix.Common.EASComponents.Personality;
using GalaSoft.MvvmLight.Command;
using SyreLio.Core.UI.Tree;
using SyreLio.Workspace.Model.WorkspaceTree;
using System.Windows;
using SyreLio.Core.UI.Selection;
using System.ComponentModel;
using System.Text;
using SyreLio.Core.UI;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Communication.Base;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Model;
using SyreLio.Settings.Model.ToolSettings;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using SyreLio.Core.UI.WPF.UploadTxtParametersFilter;
using System.Windows.Forms;
using DialogResult = System.Windows.Forms.DialogResult;
using System.Timers;
using SyreLio.Core.Base.Elements;
using SyreLio.Tools.Action.Drive;
using SyreLio.Main.Model;


namespace SyreLio.UploadsAndDownloads.ViewModel.ParametersHandling
{
	/// <summary>
	/// UpDownloadList, IsInProgress, UpDownloadMessage and the other status properties written here
	/// are inherited from HandlingParametersViewModel; this class adds the upload sequence and
	/// keeps the list in step with the tree.
	/// </summary>
	public class UploadHandlingParametersViewModel : HandlingParametersViewModel
	{
		#region Constants

		/// <summary>
		/// Element and attribute names used when writing the merged file; ROOT is the first-child
		/// name kept when a MasterPegasus device file is embedded.
		/// </summary>
		private const string DEVICE = "Device";
		private const string ROOT = "root";
		private const string VERSION = "Version";
		private const string DRIVE_VERSION = "% Drive FW Version";
		private const string PARENT = "Parent";
		private const string NETWORKTYPE = "NetworkType";		
		#endregion

		#region Fields

		/// <summary>
		/// Reset to true by each Upload. Cleared by a failed worker, a device file that cannot be
		/// read, or a failed write of the merged file. UploadEndSucess turns it into the final
		/// message.
		/// </summary>
		private bool uploadCompletedSuccessfully = true;

		/// <summary>
		/// Holds every running worker, drive and GMAS alike; the completion handler removes each
		/// one, and an empty list is half of the end-of-run test.
		/// </summary>
		private List<UploadDownloadWorker> _workersList = new List<UploadDownloadWorker>();

		/// <summary>
		/// Recreated for each GMAS worker and polls uploadInProgress every 500 ms to start the next
		/// one.
		/// </summary>
		private System.Timers.Timer tm;
		/// <summary>
		/// True while a GMAS worker runs; the completion handler clears it so the next timer tick
		/// can start the following entry.
		/// </summary>
		private bool uploadInProgress;
		/// <summary>
		/// Set when any worker ends without Failure status. If every worker fails it stays false
		/// and the message reports a full failure instead of a partial one.
		/// </summary>
		private bool uploadPartialSuccess;
		/// <summary>
		/// Number of GMAS entries not yet finished, so the next index is Count minus this value:
		/// with 3 entries it starts at 3 (index 0), then 2 (index 1), then 1 (index 2).
		/// </summary>
		private int uploadGmasProgressAmount;

		/// <summary>
		/// Set while RemoveFormList unchecks a tree node, so SelectedTargetsChanged ignores the
		/// resulting change event.
		/// </summary>
		private bool removeFromList;

		private WorkspaceTreeModel _worksapceTreeModel;
		private List<UploadDownloadViewModel> _gmasUpDownloadList = new List<UploadDownloadViewModel>();

		#endregion

		#region Properties

		public WorkspaceTreeModel WorksapceTreeModel
		{
			get { return _worksapceTreeModel; }
			set
			{
				_worksapceTreeModel = value;
				OnPropertyChanged("WorksapceTreeModel");
			}
		}

		/// <summary>
		/// Replaced by each Upload with the IsMaestro entries that have no connection error; the
		/// completion handler uses its order and count.
		/// </summary>
		public List<UploadDownloadViewModel> GmasUpDownloadList
		{
			get { return _gmasUpDownloadList; }
			set { _gmasUpDownloadList = value; }
		}

		#endregion

		#region Commands

		public RelayCommand<Window> CloseWindowCommand { get; private set; }

		public RelayCommand<UploadDownloadViewModel> RemoveFormListCommand { get; private set; }

		#endregion

		#region Ctor

		public UploadHandlingParametersViewModel()
		{
			UpDownloadBtnName = Properties.Resource.UploadMessage;
			BrowseFileTitle = Properties.Resource.UploadBrowseFileMessage;
			initializeTreeViewModel();
			// The default view over UpDownloadList gets SortCustom only when no custom sort is
			// set, so an existing comparer is kept.
			CvsDownloadList = (ListCollectionView)CollectionViewSource.GetDefaultView(UpDownloadList);
			if (CvsDownloadList != null)
			{
				if (CvsDownloadList.CustomSort == null)
				{
					CvsDownloadList.CustomSort = new SortCustom();
				}
				CvsDownloadList.Refresh();
			}
			// A second default view, taken over CvsDownloadList itself; each list change below
			// refreshes both views.
			LcvSourceTargetList = (ListCollectionView)CollectionViewSource.GetDefaultView(CvsDownloadList);
			if (LcvSourceTargetList != null)
			{
				LcvSourceTargetList.Refresh();
			}
			UpDownloadFilePath = SetDefaultPathFile();

			CloseWindowCommand = new RelayCommand<Window>(CloseMyWindow);
			UpDownloadCommand = new RelayCommand(Upload);
			CancelCommand = new RelayCommand(Cancel);
			RemoveFormListCommand = new RelayCommand<UploadDownloadViewModel>(RemoveFormList);
			// Runs after initializeTreeViewModel has attached the tree handlers, so change events
			// raised by checking the root reach SelectedTargetsChanged.
			if (WorksapceTreeModel != null && WorksapceTreeModel.Root != null)
			{
				WorksapceTreeModel.Root.IsChecked = true;
			}

			// Delivered on the UI thread; the handler reacts only to disconnect events.
			Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(Target_CommunicationEvent, ThreadOption.UIThread);
		}

		public string SetDefaultPathFile()
		{
			// The default output is WorkspaceParameters.xml in the settings' load/save folder.
			return Path.Combine(SettingsModel.LoadSavePath, "WorkspaceParameters.xml");
		}

		private void initializeTreeViewModel()
		{
			// Only four items from the first context menu of the current toolset are copied:
			// connect, disconnect, connect-all-gateways and disconnect-all-gateways. Both tree
			// events end in SelectedTargetsChanged. Selection is multi-select, filtered by
			// SystemParameterSelectionFilter.
			WorksapceTreeModel = new WorkspaceTreeModel();
			WorksapceTreeModel.ShowCheckBoxes = true;
			WorksapceTreeModel.ContextMenuList = new System.Collections.ObjectModel.ObservableCollection<MenuItemModel>();
			foreach (var item in MainModel.Instance.CurrentActivity.CurrentToolset.TreeContextMenus[0].Items)
			{
				if (item.Text == Properties.Resource.ConnectOption
				    || item.Text == Properties.Resource.DisconnectOption
				    || item.Text == Properties.Resource.ConnectAllGatewaysOption
				    || item.Text == Properties.Resource.DisconnectAllGatewaysOption)
				{
					WorksapceTreeModel.ContextMenuList.Add(item);
				}
			}
			WorksapceTreeModel.SelectedTargetsChanged += WorkspaceTreeNodeModelChanged;
			WorksapceTreeModel.TreeNodeChanged += WorkspaceTreeModelChanged;
			WorksapceTreeModel.TreeSelectionModel = new TreeSelectionModel();
			WorksapceTreeModel.TreeSelectionModel.IsMultiSelect = true;
			(WorksapceTreeModel.TreeSelectionModel as TreeSelectionModel).SelectionFilter = new SystemParameterSelectionFilter();
			ExpandConnectedTargets(WorksapceTreeModel);
		}

		/// <summary>
		/// Works only on the root's direct children: a connected target is expanded together with
		/// its direct children, and every other child is collapsed. Deeper levels are left as they
		/// are.
		/// </summary>
		private void ExpandConnectedTargets(TreeModel treeModel)
		{
			if (treeModel == null || treeModel.Root == null)
			{
				return;
			}
			treeModel.Root.Expanded = true;
			foreach (var child in treeModel.Root.Children)
			{
				if (child is WorkspaceTreeNodeModel && ((WorkspaceTreeNodeModel)child).Target != null)
				{
					if (((WorkspaceTreeNodeModel)child).Target.Connected)
					{
						child.Expanded = true;
						foreach (var childNode in child.Children)
						{
							childNode.Expanded = true;
						}
					}
					else
					{
						child.Expanded = false;
					}
				}
				else
				{
					child.Expanded = false;
				}
			}
		}

		#endregion

		#region Methods

		private void Upload()
		{
			// A pending cancel makes a new Upload do nothing.
			if (IsCancelUpDownload)
			{
				return;
			}

			uploadCompletedSuccessfully = true;
			uploadPartialSuccess = false;

			IsInProgress = true;
			IsWorsapceTreeModelEnabled = false;

			// Entries flagged IsConnectionError are left out of both groups and get no worker.
			var driveUploadList = UpDownloadList.Where(x => !x.UpDownloadParamsModel.Target.IsMaestro() && !x.IsConnectionError).ToList();
			GmasUpDownloadList = UpDownloadList.Where(x => x.UpDownloadParamsModel.Target.IsMaestro() && !x.IsConnectionError).ToList();
			uploadGmasProgressAmount = GmasUpDownloadList.Count;

			// With nothing eligible, the run ends at once with the failure message and no workers
			// start.
			if (driveUploadList.Count == 0 && GmasUpDownloadList.Count == 0)
			{
				uploadCompletedSuccessfully = false;
				UploadEndSucess();
				return;
			}

			// Each drive entry gets a fresh model and cleared messages, and its worker starts
			// immediately, so these uploads run in parallel.
			foreach (var item in driveUploadList)
			{
				item.IsCancelProgress = false;
				item.UploadFailedMessage = string.Empty;
				item.ExpandFailedMessage = string.Empty;
				item.UpDownloadModel = new UpDownloadHandlingParamsModel();

				UploadDownloadWorker uw = new DriveUploadWorker();
				uw.UploadHandlingParamsVM = item;
				uw.UploadWorkerCompleted += uw_UploadWorkerCompleted;
				_workersList.Add(uw);

				((DriveUploadWorker)uw).setting = GetSettings(item);


				uw.startWorker();
			}
			// Update Gmas status to waiting
			foreach (var item in GmasUpDownloadList)
			{
				item.IsProgressVisible = true;
				item.UpDownloadModel = new UpDownloadHandlingParamsModel();
				item.UpDownloadModel.Progress = 0;
			}

			StartUploadGmasWorker();
		}

		/// <summary>
		/// Builds the upload filters from the array-filter tool settings: the Gold/Plat set for
		/// targets where IsGoldOrPlatDrive holds, the SimpleIQ set otherwise. If the overall state
		/// is Defaults, or is not one of the three cases handled, no filters are added. NoArrays
		/// turns every array into a Partial filter. Custom decides per array.
		/// </summary>
		private UploadTxtSettings GetSettings(UploadDownloadViewModel item)
		{
			UploadTxtSettings settings = new UploadTxtSettings();

			List<ArrayFilter> arrayFilterList = new List<ArrayFilter>();

			UploadArrayFilterToolSettingsModel toolSettingsModel = EASApplicationContext.Instance.CurrentSettingsModel.UploadArrayFilterToolSettingsModel;

			List<ArrayFiltersWrapper> ArrayFilters;
			ArrayState Array;

			if (item.UpDownloadParamsModel.Target.IsGoldOrPlatDrive())
			{
				ArrayFilters = toolSettingsModel.ArrayFiltersGold;
				Array = toolSettingsModel.ArrayStateGold;
			}
			else
			{
				ArrayFilters = toolSettingsModel.ArrayFiltersSimpleIQ;
				Array = toolSettingsModel.ArrayStateSimpleIQ;
			}

			// When no filters are configured, OnFirstSetting is called and the filters and state
			// are read again before the loop below iterates them.
			if (ArrayFilters == null || ArrayFilters.Count == 0)
			{
				toolSettingsModel.OnFirstSetting();
				ArrayFilters = item.UpDownloadParamsModel.Target.IsGoldOrPlatDrive() ? toolSettingsModel.ArrayFiltersGold : toolSettingsModel.ArrayFiltersSimpleIQ;
				Array = item.UpDownloadParamsModel.Target.IsGoldOrPlatDrive() ? toolSettingsModel.ArrayStateGold : toolSettingsModel.ArrayStateSimpleIQ;
			}

			foreach (var arrayFilter in ArrayFilters)
			{
				// The last argument is true when this array's own state is NoArrays.
				arrayFilterList.Add(new ArrayFilter(arrayFilter.ArrayFilter.ArrayName, arrayFilter.MinIndex, arrayFilter.CustomFirstIndex, arrayFilter.MaxIndex, arrayFilter.CustomLastIndex, arrayFilter.ArrayState == ArrayState.NoArrays));
			}

			switch (Array)
			{
				case ArrayState.Defaults:
					{
						foreach (var arrayFilter in arrayFilterList)
						{
							arrayFilter.SetArrayState(ArrayCurrentState.Defaults);
						}
						break;
					}
				case ArrayState.NoArrays:
					{
						foreach (var arrayFilter in arrayFilterList)
						{
							arrayFilter.SetArrayState(ArrayCurrentState.CustomArrays);
							settings.Filters.Add(new ParametersFilter(arrayFilter.ArrayName, ArrayFilterType.Partial));
						}
						break;
					}
				case ArrayState.Custom:
					{
						foreach (var filterFromSettings in ArrayFilters)
						{
							var arrayFilter = arrayFilterList.Where(x => x.ArrayName == filterFromSettings.ArrayFilter.ArrayName).FirstOrDefault();
							if (arrayFilter != null)
							{
								if (filterFromSettings.ArrayState == ArrayState.Defaults)
								{
									arrayFilter.RangeStartSelected = filterFromSettings.MinIndex;
									// The default stop index is capped at the array's RangeStop:
									// MaxIndex 200 with RangeStop 127 gives 127.
									arrayFilter.RangeStopSelected = filterFromSettings.MaxIndex > arrayFilter.RangeStop ? arrayFilter.RangeStop : filterFromSettings.MaxIndex;
								}
								else if (filterFromSettings.ArrayState == ArrayState.Custom)

								{
									arrayFilter.RangeStartSelected = filterFromSettings.CustomFirstIndex;
									arrayFilter.RangeStopSelected = filterFromSettings.CustomLastIndex;
								}
								// This check is separate from the two above, so a per-array
								// NoArrays state always becomes a Partial filter without a range.
								if (filterFromSettings.ArrayState == ArrayState.NoArrays)
								{
									settings.Filters.Add(new ParametersFilter(arrayFilter.ArrayName, ArrayFilterType.Partial));
								}
								else
								{
									settings.Filters.Add(new ParametersFilter(arrayFilter.ArrayName, ArrayFilterType.Array, arrayFilter.RangeStartSelected, arrayFilter.RangeStopSelected));
								}
							}
						}
						break;
					}
			}
			return settings;
		}

		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread. The timer keeps ticking
		/// until the running GMAS worker clears uploadInProgress; it then stops and starts the next
		/// entry. When no entries remain, nothing new starts and the timer stays stopped.
		/// </summary>
		private void tm_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (uploadInProgress == false)
			{
				tm.Stop();
				StartUploadGmasWorker();
			}
		}

		private void StartUploadGmasWorker()
		{
			// Index example: 4 entries with 1 left selects index 3, the last entry.
			if (GmasUpDownloadList.Count > 0 && uploadGmasProgressAmount > 0)
			{
				uploadInProgress = true;
				GmasUpDownloadList[GmasUpDownloadList.Count - uploadGmasProgressAmount].IsCancelProgress = false;
				UploadDownloadWorker uw = new GMASUploadWorker();
				uw.UploadHandlingParamsVM = GmasUpDownloadList[GmasUpDownloadList.Count - uploadGmasProgressAmount];
				uw.UploadHandlingParamsVM.UploadFailedMessage = "";
				uw.UploadHandlingParamsVM.ExpandFailedMessage = "";
				uw.UploadWorkerCompleted += uw_UploadWorkerCompleted;
				_workersList.Add(uw);
				uw.startWorker();


				tm = new System.Timers.Timer();
				tm.Interval = 500;
				tm.Elapsed += tm_Elapsed; ;
				tm.Enabled = true;
				tm.Start();
			}
		}

		/// <summary>
		/// Validates UpDownloadFilePath before an upload. An empty path shows an error. An existing
		/// file is kept only if the user does not answer No to the overwrite question. Otherwise
		/// the folder must exist; the path is forced to a .xml extension and an empty file is
		/// created and deleted there to prove it can be written. Any exception is shown and returns
		/// false.
		/// </summary>
		public override bool CheckPathExists()
		{
			if (UpDownloadFilePath.Length > 0)
			{
				if (File.Exists(UpDownloadFilePath))
				{
					if (File.Exists(UpDownloadFilePath))
					{
						if (MessagePanel.ShowQuestionMessagePanel(Properties.Resource.UploadParametersFileTitle, String.Format(Properties.Resource.ImportParametersFileMessage, Path.GetFileName(UpDownloadFilePath)), MessageBoxButtons.YesNo) != DialogResult.No)
						{
							return true;
						}
					}
					return false;
				}
				try
				{
					string directory = Path.GetDirectoryName(UpDownloadFilePath);
					if (directory != null)
					{
						if (Directory.Exists(directory))
						{
							UpDownloadFilePath = Path.ChangeExtension(UpDownloadFilePath, ".xml");
							using (File.Create(UpDownloadFilePath))
							{
							}
							File.Delete(UpDownloadFilePath);
							return true;
						}
						ShowMessageDialog(Properties.Resource.UploadParametersFileTitle, Path.GetFileName(directory) + "\n" + Properties.Resource.PathDoseNotExistMesssage, MessageBoxIcon.Error, MessageBoxButtons.OK);
					}
					// Also reached when the path has no folder part; in that case no message is
					// shown.
					return false;
				}
				catch (Exception ex)
				{
					ShowMessageDialog(Properties.Resource.UploadParametersFileTitle, ex.Message, MessageBoxIcon.Error, MessageBoxButtons.OK);
					return false;
				}
			}
			else
			{
				ShowMessageDialog(Properties.Resource.DownloadParamsFileTitle, Path.GetFileName(UpDownloadFilePath) + "\n" + Properties.Resource.FileNotFoundMessage, MessageBoxIcon.Error, MessageBoxButtons.OK);
				return false;
			}
		}

		/// <summary>
		/// Three outcomes: full success; partial success, when something failed but at least one
		/// worker did not; or failure.
		/// </summary>
		private void UploadEndSucess()
		{
			IsInProgress = false;
			IsWorsapceTreeModelEnabled = true;

			if (uploadCompletedSuccessfully)
			{
				IsSuccess = true;
				UpDownloadMessage = Properties.Resource.UploadParamsCompletedSuccessfully;
			}
			else
			{
				IsSuccess = false;
				if (uploadPartialSuccess)
				{
					UpDownloadMessage = Properties.Resource.UploadParamsCompletedPartialSuccess;
				}
				else
				{
					UpDownloadMessage = Properties.Resource.UploadParamsFailed;
				}
			}
		}

		/// <summary>
		/// Save updated parameters as saving they were received on upload from external files
		/// </summary>
		private void SaveUploadParamsToFile()
		{
			// The root element uses PARAMETERS_FILE. Only entries that have a FilePath and were
			// not cancelled become Device elements.
			bool isAddedToFile = false;
			XmlDocument document = new XmlDocument();
			XmlNode pdoRootElem = document.CreateElement(PARAMETERS_FILE);
			document.AppendChild(pdoRootElem);
			foreach (var item in UpDownloadList)
			{
				if (!string.IsNullOrEmpty(item.FilePath) && !item.IsCancelProgress)
				{
					var target = item.UpDownloadParamsModel.Target;
					//Slave Device Element
					XmlNode deviceElem = document.CreateNode(XmlNodeType.Element, DEVICE, "");

					//Name
					DriveParametersFileAction.CreateAttribute(NAME, target.Name, deviceElem, document);

					//Version
					DriveParametersFileAction.CreateAttribute(VERSION, item.UpDownloadParamsModel.DeviceVersion, deviceElem, document);

					//Type
					string deviceType = "";
					DeviceType type = target.GetTargetDeviceType();
					if (type != DeviceType.None)
					{
						deviceType = type.ToString();
					}
					DriveParametersFileAction.CreateAttribute(TYPE, deviceType, deviceElem, document);

					//Parent Name
					if (!string.IsNullOrEmpty(target.ParentGMASName))
					{
						DriveParametersFileAction.CreateAttribute(PARENT, target.ParentGMASName, deviceElem, document);
						// The ds402 device type gets network type CAN; every other type gets
						// EtherCAT. The network attributes are written only for targets with a
						// parent GMAS name.
						string networkType = target.DeviceType == SyreLio.Target.Model.TargetDevices.DeviceTypeEnum.ds402 ? "CAN" : "EtherCAT";
						DriveParametersFileAction.CreateAttribute(NETWORKTYPE, networkType, deviceElem, document);
						DriveParametersFileAction.CreateAttribute(NETWORKID, GetTargetId(target), deviceElem, document);
					}

					if (File.Exists(item.FilePath))
					{
						try
						{
							// A MasterPegasus file is parsed, and a first node not named root
							// (such as an XML declaration) is dropped before its XML is embedded.
							// Other device files are embedded as raw text.
							if (deviceType == DeviceType.MasterPegasus.ToString())
							{
								XmlDocument deviceDocument = new XmlDocument();
								using (var reader = XmlReader.Create(item.FilePath))
								{
									deviceDocument.Load(reader);
									reader.Close();
								}
								if (deviceDocument.FirstChild.Name != ROOT)
								{
									deviceDocument.RemoveChild(deviceDocument.FirstChild);
								}
								deviceElem.InnerXml = deviceDocument.InnerXml;
							}
							else
							{
								deviceElem.InnerXml = File.ReadAllText(item.FilePath);
							}
							// The temporary per-device file is deleted only after its content has
							// been appended. If reading fails, both steps are skipped and the run
							// is marked as not fully successful.
							pdoRootElem.AppendChild(deviceElem);
							File.Delete(item.FilePath);
						}
						catch
						{
							uploadCompletedSuccessfully = false;
						}
						// Set even when reading failed, so the merged file is still written with
						// the devices that did succeed.
						isAddedToFile = true;
					}
				}
			}
			if (isAddedToFile)
			{
				// The old file is deleted before writing. If the delete fails, the run is marked
				// failed and nothing is written.
				if (File.Exists(UpDownloadFilePath))
				{
					try
					{
						File.Delete(UpDownloadFilePath);
					}
					catch (Exception exException)
					{
						ShowMessageDialog(Properties.Resource.SaveBrowseCommandTitle, (exException.Message), MessageBoxIcon.Error, MessageBoxButtons.OK);
						uploadCompletedSuccessfully = false;
						uploadPartialSuccess = false;
						return;
					}
				}
				// Written as ASCII with tab indentation and an XML declaration; the finally block
				// closes the writer even when saving throws.
				var settings = new XmlWriterSettings()
				{
					OmitXmlDeclaration = false,
					ConformanceLevel = ConformanceLevel.Document,
					Indent = true,
					IndentChars = "\t",
					Encoding = Encoding.ASCII
				};
				XmlWriter writer = null;
				try
				{
					writer = XmlWriter.Create(UpDownloadFilePath, settings);
					document.Save(writer);
				}
				catch (Exception exception)
				{
					ShowMessageDialog(Properties.Resource.SaveBrowseCommandTitle, (exception.Message), MessageBoxIcon.Error, MessageBoxButtons.OK);
					uploadCompletedSuccessfully = false;
					uploadPartialSuccess = false;
				}
				finally
				{
					if (writer != null)
					{
						writer.Close();
					}
				}
			}
		}

		public void CloseMyWindow(Window window)
		{
			// Per-target handlers are detached and the list cleared before the tree is torn down,
			// so later target or tree events find nothing to act on.
			foreach (var item in UpDownloadList)
			{
				item.UpDownloadParamsModel.Target.PropertyChanged -= Target_PropertyChanged;
			}
			UpDownloadList.Clear();
			WorksapceTreeModel.SelectedTargetsChanged -= WorkspaceTreeNodeModelChanged;
			WorksapceTreeModel.TreeNodeChanged -= WorkspaceTreeModelChanged;
			WorksapceTreeModel.RemoveAllTreeNodes(WorksapceTreeModel.Root as WorkspaceTreeNodeModel);
			WorksapceTreeModel.Workspace = null;
			WorksapceTreeModel.TreeSelectionModel = null;
			CloseWindow(window);
		}

		void RemoveFormList(UploadDownloadViewModel udViewModel)
		{
			// The flag stays set for the whole method, covering the uncheck below, and is cleared
			// even when nothing was removed.
			removeFromList = true;
			if (udViewModel != null && UpDownloadList.Contains(udViewModel))
			{
				WorkspaceTreeNodeModel node = WorksapceTreeModel.GetTreeNode(udViewModel.UpDownloadParamsModel.Target);
				UpDownloadList.Remove(udViewModel);
				node.Target.PropertyChanged -= Target_PropertyChanged;
				if (node.IsChecked)
				{
					node.IsChecked = false;
				}
				CvsDownloadList.Refresh();
				if (LcvSourceTargetList != null)
				{
					LcvSourceTargetList.Refresh();
				}
			}
			removeFromList = false;
		}

		void uw_UploadWorkerCompleted(object sender, EventArgs e)
		{
			UploadDownloadWorker w = sender as UploadDownloadWorker;
			if (w != null)
			{
				if (w.UploadHandlingParamsVM.UpDownloadParamsModel.Target.IsMaestro())
				{//Only for Gmas Update Status
					// GMAS completion frees the chain: the count drops and uploadInProgress
					// clears, so the next timer tick starts the following entry.
					uploadGmasProgressAmount--;
					uploadInProgress = false;
					int currentElementIndex = GmasUpDownloadList.Count - uploadGmasProgressAmount; // current is 0 based

					foreach (var upDownVM in GmasUpDownloadList)
					{
						if (upDownVM.UpDownloadModel.Status != UpDownloadStaus.Failure
						    && upDownVM.UpDownloadModel.Status != UpDownloadStaus.Canceled)
						{
							if (uploadGmasProgressAmount > 0)
							{
								// Integer division: with 3 entries each step is 33, so progress
								// reads 33, 66 and then 100 on the last completion. It is applied
								// to every GMAS entry not failed or canceled, including entries
								// still waiting.
								upDownVM.UpDownloadModel.Progress = (100 / GmasUpDownloadList.Count) * currentElementIndex;
							}
							else
							{
								upDownVM.UpDownloadModel.Progress = 100;
							}
						}
					}
				}

				_workersList.Remove(w);
				w.UploadWorkerCompleted -= uw_UploadWorkerCompleted;

				if (w.UploadHandlingParamsVM.UpDownloadModel.Status == UpDownloadStaus.Failure)
				{
					// A failed entry hides its progress bar and shows a fixed failure text.
					w.UploadHandlingParamsVM.UploadFailedMessage = "Upload failed!";
					uploadCompletedSuccessfully = false;
					w.UploadHandlingParamsVM.IsProgressVisible = false;
				}
				else
				{
					uploadPartialSuccess = true;
				}

				// The run ends only when no worker of either kind is left. A cancelled run writes
				// no file and only sets the cancel message.
				if (_workersList.Count == 0 && uploadGmasProgressAmount == 0)
				{
					if (!IsCancelUpDownload)
					{
						SaveUploadParamsToFile();
						UploadEndSucess();
					}
					else
					{
						UpDownloadMessage = "Upload Cancelled";
						IsSuccess = false;
					}
				}
			}
		}

		/// <summary>
		/// Tree node events and selected-target events both end in SelectedTargetsChanged.
		/// </summary>
		public void WorkspaceTreeModelChanged(object sender, TreeNodeModelEventArgs e)
		{
			if (e != null && e.NodeModel is WorkspaceTreeNodeModel)
			{
				SelectedTargetsChanged(e.NodeModel as WorkspaceTreeNodeModel);
			}
		}

		public void WorkspaceTreeNodeModelChanged(object sender, EventArgs e)
		{
			SelectedTargetsChanged(sender as WorkspaceTreeNodeModel);
		}

		public void SelectedTargetsChanged(WorkspaceTreeNodeModel node)
		{
			// Changes are ignored while an upload runs or while RemoveFormList is unchecking a
			// node.
			if (IsInProgress || removeFromList)
			{
				return;
			}
			if (node != null && CheckNodeType(node.NodeType))
			{
				// The list is edited on the UI dispatcher because the event can come from another
				// thread.
				System.Windows.Application.Current.Dispatcher.Invoke(() =>
				{
					if (CanAddedNode(node))
					{
						UpDownloadList.Add(GetNewUpDownloadVM(node.Target));
						node.Target.PropertyChanged += Target_PropertyChanged;
						CvsDownloadList.Refresh();
						if (LcvSourceTargetList != null)
						{
							LcvSourceTargetList.Refresh();
						}
					}
					else
					{
						UploadDownloadViewModel udViewModel = UpDownloadList.Where(i => i.UpDownloadParamsModel.Target == node.Target).FirstOrDefault();
						if (CanRemovedNode(node) && udViewModel != null)
						{
							UpDownloadList.Remove(udViewModel);
							node.Target.PropertyChanged -= Target_PropertyChanged;
							CvsDownloadList.Refresh();
							if (LcvSourceTargetList != null)
							{
								LcvSourceTargetList.Refresh();
							}
						}
					}
				});
				// The node's check state is copied to all of its descendants; the children are
				// copied into a new list first, so changes raised during the walk do not disturb
				// the enumeration.
				SetChildrenBySelectedTarget(new List<TreeNodeModel>(node.Children), node.IsChecked);
			}
		}

		private void Target_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			TargetModel target = sender as TargetModel;
			// Only the communication-fault flag matters; it is copied to IsConnectionError, which
			// keeps the entry out of the next Upload.
			if (e.PropertyName != "IsDisconnectedDueToCommunicationFault" || target == null)
			{
				return;
			}
			else
			{
				UploadDownloadViewModel udViewModel = UpDownloadList.Where(i => i.UpDownloadParamsModel.Target == target).FirstOrDefault();
				if (target != null && udViewModel != null)
				{
					udViewModel.IsConnectionError = target.IsDisconnectedDueToCommunicationFault;
				}
			}
		}

		private void Target_CommunicationEvent(CommunicationEventData data)
		{
			if (data.TargetModel != null && data.CommunicationEventType == CommunicationEventType.Disconnect)
			{
				System.Windows.Application.Current.Dispatcher.Invoke(() =>
				{
					// On disconnect, the entry with the same target name is replaced at the same
					// position by a fresh view model, which clears its progress and messages.
					UploadDownloadViewModel udViewModel = UpDownloadList.Where(u => u.UpDownloadParamsModel.Target.Name == data.TargetModel.Name).FirstOrDefault();
					if (udViewModel != null)
					{
						int index = UpDownloadList.IndexOf(udViewModel);
						UpDownloadList.Remove(udViewModel);
						UpDownloadList.Insert(index, GetNewUpDownloadVM(data.TargetModel));
					}
				});
			}
		}

		/// <summary>
		/// Recursive: every descendant at any depth receives the same value.
		/// </summary>
		public void SetChildrenBySelectedTarget(List<TreeNodeModel> TargetList, bool value)
		{
			foreach (var element in TargetList)
			{
				element.IsChecked = value;
				if (element.Children != null && element.Children.Count != 0)
				{
					SetChildrenBySelectedTarget(new List<TreeNodeModel>(element.Children), value);
				}
			}
		}

		private UploadDownloadViewModel GetNewUpDownloadVM(TargetModel target)
		{
			// Each new entry starts with an empty progress model and the version returned by
			// GetDeviceVersion.
			UploadDownloadViewModel UpDownloadVM = new UploadDownloadViewModel();
			UpDownloadVM.UpDownloadParamsModel = new DownloadParamsModel()
			{
				Target = target,
				DeviceVersion = GetDeviceVersion(target),
			};
			UpDownloadVM.UpDownloadModel = new UpDownloadHandlingParamsModel();
			return UpDownloadVM;
		}

		private bool CheckNodeType(TreeNodeType type)
		{
			// Only drive, GMAS and gateway nodes can add or remove list entries; IOGMASNetwork,
			// Slave and every other type return false.
			if (type == TreeNodeType.DirectAccessDrive
				|| type == TreeNodeType.GMAS
				|| type == TreeNodeType.EtherCATNetworkDrive
				|| type == TreeNodeType.CANNetworkDrive
				|| type == TreeNodeType.Gateway)
			{
				return true;
			}
			else if (type == TreeNodeType.IOGMASNetwork || type == TreeNodeType.Slave)
			{
				return false;
			}
			return false;
		}

		private bool CanAddedNode(WorkspaceTreeNodeModel node)
		{
			// Targets are matched by Name, not by reference, so a target whose name is already
			// listed is never added twice.
			var removeTarget = UpDownloadList.Where(
				up =>
					up.UpDownloadParamsModel.Target.Name == node.Target.Name).FirstOrDefault();

			if (node.IsChecked && node.Connected && node.Target != null && removeTarget == null)
			{
				return true;
			}
			return false;
		}

		private bool CanRemovedNode(WorkspaceTreeNodeModel node)
		{
			var removeTarget = UpDownloadList.Where(
				up =>
					up.UpDownloadParamsModel.Target.Name == node.Target.Name).FirstOrDefault();

			// An entry is removed when its node is unchecked or disconnected, but not when the
			// disconnect was caused by a communication fault. Such an entry stays listed and is
			// flagged through IsConnectionError.
			if (node.Target != null && !node.Target.IsDisconnectedDueToCommunicationFault && removeTarget != null && (!node.Connected || !node.IsChecked))
			{
				return true;
			}

			return false;
		}

		public override string HelpKey
		{
			get
			{
				return "UploadWorkspaceParameters";
			}
		}

		#endregion
	}
}
