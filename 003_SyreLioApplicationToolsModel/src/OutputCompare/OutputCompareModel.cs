/*
 * Holds the settings and run state of one output-compare channel, identified by OCNumber, and
 * mirrors them to a drive. Most setters push their new value through RaiseParameterChanged. Values
 * are read back through the selected target in ToolModel. Changing Mode or the table range
 * properties rebuilds TableItems, and edits to each row are forwarded as commands by
 * item_TableEntryChanged. StartOutputCompare runs a BackgroundWorker that writes the mode to the
 * run command and then polls the drive every 500 ms until a stop is requested. OutputSelection
 * coordinates with the sibling channel obtained from Parent, and LoadTableData and
 * DownloadTableData copy table positions between the rows and the drive.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.ComponentModel.DataAnnotations;
using Common.Logging;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Feedback;
using SyreLio.Core.UI.WPF.ValidationRules;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.Base.Prism;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model.Validation;

namespace SyreLio.ApplicationTools.Model.OutputCompare
{
	public class OutputCompareModel : OutputCompareModelBase
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(OutputCompareModel));
		/// <summary>
		/// Created on the first StartOutputCompare call and reused for every later run.
		/// </summary>
		private BackgroundWorker _worker;
		private IOutputCompareVM _pageModel;
		private OutputComparePageModel _parent;
		/// <summary>
		/// Set by PrepareToStopRun; it ends the polling loop in _worker_DoWork and makes
		/// UpdateModel skip its drive reads. It is cleared by RunModule(true) and by the worker's
		/// completion handler.
		/// </summary>
		private bool _prepareToStop;
		private bool _isRunning;

		private SocketItem _sensorSelectionItem;
		private OutputCompareOutput _outputSelection;
		private bool _outputSelectionLogic;
		/// <summary>
		/// Flat snapshot of table positions taken when Mode leaves a table mode; used to refill the
		/// rows under the new mode.
		/// </summary>
		private List<int> _backupArray;
		private OutputCompareMode _mode;
		private OutputCompareModeStatus _modeStatus;
		private int _StartAbsolutePosition, _StartAbsolutePositionMax, _StartAbsolutePositionMin;
		private int _deltaPosition, _deltaPositionMax, _deltaPositionMin;

		private int _pulseDuration, _pulseDurationMax, _pulseDurationMin;
		private int _numberOfPulses, _numberOfPulsesMax, _numberOfPulsesMin;
		private int _pulsesGenerated;

		private OutputCompareTableSelect _tableSelect;
		
		private int _MinTableIndx, _MaxTableIndx, _tableFirstIndex, _numberOfPoints;
		private OutputCompareAxisDirection _axisDirection;
		private ObservableCollection<TableEntry> _tableItems;
		
		private bool _convertTablePositions;
		private int _socketNumberForPositionLoop;
		/// <summary>
		/// Built on first access of SocketList with five entries; GetSensorSelection returns null
		/// until then.
		/// </summary>
		private SocketItem[] _socketList;

		public OutputCompareModel(int num, OutputComparePageModel parent) : base(num)
		{
			// OutputSelectionLogic is set before _parent is assigned, so its setter sends the
			// logic command for the default OutputSelection.
			OutputSelectionLogic = true;
			Mode = OutputCompareMode.Off;
			_parent = parent;
			Init();
		}

		public IOutputCompareVM PageModel
		{
			get { return _pageModel; }
			set { _pageModel = value; }
		}


		public OutputComparePageModel Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

		private void Init()
		{
			// Init resets the ranges and table state; it runs after _parent is set in the
			// constructor.
			StartAbsolutePosition = 0;
			StartAbsolutePositionMax = Int32.MaxValue;
			StartAbsolutePositionMin = Int32.MinValue;
			
			TableSelect = OutputCompareTableSelect.None;
			
			// A fresh dictionary is created here, so any earlier entries are dropped, and only
			// StartAbsolutePosition is mapped explicitly, to index 2.
			_commandIndex = new Dictionary<string, int>();
			_commandIndex.Add("StartAbsolutePosition", 2);

			TableItems = new ObservableCollection<TableEntry>();

			IsRunning = false;
			_prepareToStop = false;
			TableFirstIndex = 0;
			NumberOfPoints = 0;
			// Called explicitly because the TableSelect setter skips UpdateTableIndxRange when the
			// value is already None. None hits the default case and gives the range
			// 1..Int32.MaxValue.
			UpdateTableIndxRange();
		}
		public bool IsRunning
		{
			get { return _isRunning; }
			set
			{
				// Notifies only on a real change, and raises IsNotRunning too because that
				// property is derived from the same field.
				if (_isRunning != value)
				{
					_isRunning = value;
					RaisePropertyChanged("IsRunning");
					RaisePropertyChanged("IsNotRunning");
				}
			}
		}
		public bool IsNotRunning
		{
			get { return !_isRunning; }
		}
		public ParametersToolModelWithPages ToolModel { get; set; }

		public string SensorSelectionCmd
		{
			get { return GetCommandString("SensorSelectionItem"); }
		}

		[SensorSelectionValidation]
		public SocketItem SensorSelectionItem
		{
			get
			{
				return _sensorSelectionItem;
			}
			set 
			{
				
				// The value is stored unconditionally. Only a non-null item sends its sensor
				// number to the drive, so assigning null clears the selection locally without
				// sending anything.
				_sensorSelectionItem = value;
				
				if(_sensorSelectionItem != null)
				{
					int val = (int)_sensorSelectionItem.Value;
					RaiseParameterChanged("SensorSelectionItem", val);
				}
			}
		}

		public OutputCompareSensorSelection SensorSelection
		{
			get
			{
				// With no item selected the channel reports MainPositionFeedback.
				if(SensorSelectionItem != null)
				{
					return SensorSelectionItem.Value;
				}

				return OutputCompareSensorSelection.MainPositionFeedback;
			}
		}

		[CompareValidation(OutputCompareOutput.None, ExpressionType.NotEqual)]
		[OutputSelectionValidation]
		public OutputCompareOutput OutputSelection
		{
			get
			{ 
				return _outputSelection;
			}
			set
			{ 
				if (_outputSelection != value)
				{
					OutputCompareModel otherOCModel = this.Parent.GetOtherOCModel(this);
					// An output that the running sibling channel already uses is refused. The
					// deferred notification at ContextIdle fires after the binding update
					// finishes, so the UI shows the old value again.
					if (otherOCModel.IsRunning && otherOCModel.OutputSelection == value)
					{
						MessagePanel.ShowWarningMessagePanel(Properties.Resources.OutputCompareWarningCaption,
							Properties.Resources.DigitalOutputSelectionWillBeRevertedWarningText, System.Windows.Forms.MessageBoxButtons.OK);
						
						System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
						{
                            OnPropertyChanged("OutputSelection", true);
						}), System.Windows.Threading.DispatcherPriority.ContextIdle, null);

						return;
					}
					//Revert the another OC only if it was already overriden
					string cmd = OutputCompareUtils.GetGOCmd(this);
					if (Parent != null && otherOCModel != null && otherOCModel.OutputSelection != OutputSelection)
					{
						RaiseParameterChanged("OutputSelection", cmd, 0);
					}

					_outputSelection = value;
					cmd = OutputCompareUtils.GetGOCmd(this);
					int val = OutputCompareUtils.GetGOValue(this);
					// The new output is sent using its own command and value from
					// OutputCompareUtils.
					RaiseParameterChanged("OutputSelection", cmd, val);

					cmd = OutputCompareUtils.GetOLCmd(OutputSelection);
					// Reads the new output's logic setting from the drive. A failed read or a
					// disconnected target returns 0, so OutputSelectionLogic becomes false; its
					// setter sends this back only if the value differs from the stored one.
					int ol = GetIntegerValueOfParamByFullName(cmd, true);
					OutputSelectionLogic = ol != 0;

					if (Parent != null)
					{
						// Parent is given the last word so it can reset the sibling when this
						// selection overrides it.
						Parent.ResetOtherOutputSelectionIfOverride(this);
					}
				}
			}
		}
		public bool OutputSelectionLogic
		{
			get
			{
				return _outputSelectionLogic; 
			}
			set 
			{
				// Sends 1 or 0 to the logic command of the currently selected output, and only
				// when the value changes.
				if (_outputSelectionLogic != value)
				{
					_outputSelectionLogic = value;
					string cmd = OutputCompareUtils.GetOLCmd(OutputSelection);
					RaiseParameterChanged("OutputSelectionLogic", cmd, _outputSelectionLogic ? 1 : 0);
				}
			}
		}

		public OutputCompareMode Mode
		{
			get{ return _mode; }
			// Private; callers use either SetMode overload.
			private set 
			{
				if(_mode != value)
				{
					// CreateDataArray reads Mode, so the snapshot must be taken before _mode
					// changes to capture the rows in the old layout. When the old mode is not a
					// table mode, the previous snapshot stays, so entering a table mode restores
					// the rows saved the last time a table mode was left.
					if (IsTableMode)
					{
						_backupArray = CreateDataArray();
					}
					
					_mode = value;

					// Self-assignment runs the NumberOfPoints setter, which resends TableLastIndex
					// and rebuilds the rows for the new mode.
					NumberOfPoints = NumberOfPoints;
					if (IsTableMode && _backupArray != null)
					{
						// Repacks the old values into the new layout. Example: TablePositionTime
						// rows 10, 20, 30, 40 with indices 1..4 become TablePosOnPosOff rows (10,
						// 20) at index 1 and (30, 40) at index 3.
						FillItemsFromArray(_backupArray);
					}

					GetCommandString("Mode");
					RaisePropertyChanged("Mode");
					RaisePropertyChanged("IsTableMode");
					RaisePropertyChanged("SensorSelectionItem");//Mode affect item list box. need update it on UI.
				}
			}
		}
		public bool IsTableMode
		{
			get
			{
				return _mode == OutputCompareMode.TablePositionTime || _mode == OutputCompareMode.TablePosOnPosOff;
			}
		}

		public OutputCompareModeStatus ModeStatus
		{
			get { return _modeStatus; }
			// Raises the notification on every assignment and sends nothing to the drive.
			set
			{
				_modeStatus = value;
				RaisePropertyChanged("ModeStatus");
			}
		}


		public string StartAbsolutePositionCmd
		{
			get { return GetCommandString("StartAbsolutePosition"); }
		}
		public int StartAbsolutePosition
		{
			get { return _StartAbsolutePosition; }
			set
			{
				// Sent only when the value changes.
				if (_StartAbsolutePosition != value)
				{
					_StartAbsolutePosition = value;
					RaiseParameterChanged("StartAbsolutePosition", value);
				}
			}
		}
		/// <summary>
		/// The Min and Max properties here only notify bindings; no setter in this class clamps a
		/// value against them.
		/// </summary>
		public int StartAbsolutePositionMax
		{
			get { return _StartAbsolutePositionMax; }
			set
			{
				_StartAbsolutePositionMax = value;
				RaisePropertyChanged("StartAbsolutePositionMax");
			}
		}
		public int StartAbsolutePositionMin
		{
			get { return _StartAbsolutePositionMin; }
			set
			{
				_StartAbsolutePositionMin = value;
				RaisePropertyChanged("StartAbsolutePositionMin");
			}
		}

		public string DeltaPositionCmd
		{
			get { return GetCommandString("DeltaPosition"); }
		}
		public int DeltaPosition
		{
			get
			{
				return _deltaPosition;
			}
			set
			{
				if (_deltaPosition != value)
				{
					_deltaPosition = value;
					RaiseParameterChanged("DeltaPosition", value);
				}
			}
		}
		public int DeltaPositionMax
		{
			get { return _deltaPositionMax; }
			set
			{
				_deltaPositionMax = value;
				RaisePropertyChanged("DeltaPositionMax");
			}
		}
		public int DeltaPositionMin
		{
			get { return _deltaPositionMin; }
			set
			{
				_deltaPositionMin = value;
				RaisePropertyChanged("DeltaPositionMin");
			}
		}

		public string PulseDurationCmd
		{
			get { return GetCommandString("PulseDuration"); }
		}


        [System.ComponentModel.DataAnnotations.Range(1, 12700)]
        [PropertyValidated]
		public int PulseDuration
		{
			get
			{
				return _pulseDuration;
			}
			set
			{
				if (_pulseDuration != value)
				{
					// The raw value is kept first. GetPulseDuration returns the value the drive
					// accepts, and CalcPulseDuration converts it back to the duration that value
					// really gives.
					_pulseDuration = value;
					
					int validPulseDuration = OutputCompareUtils.GetPulseDuration(this, value); 

					if (validPulseDuration != _pulseDuration)
					{
						int caclulatedPulseDuration = OutputCompareUtils.CalcPulseDuration(this, validPulseDuration);

						// The warning is shown only when the user typed a value that cannot be
						// kept exactly. It is suppressed while IsLoading is true.
						if (!IsLoading && caclulatedPulseDuration != value)
						{
                            string message = string.Format(Properties.Resources.PulseDurationOver127WarningText, value, caclulatedPulseDuration);
							MessagePanel.ShowWarningMessagePanel(Properties.Resources.OutputCompareWarningCaption, message,
								System.Windows.Forms.MessageBoxButtons.OK);
						}
							
						_pulseDuration = caclulatedPulseDuration;
					}

					// The drive always gets validPulseDuration, while _pulseDuration holds the
					// displayed equivalent.
					RaiseParameterChanged("PulseDuration", validPulseDuration);
				}
			}
		}
		public int PulseDurationMax
		{
			get { return _pulseDurationMax; }
			set
			{
				_pulseDurationMax = value;
				RaisePropertyChanged("PulseDurationMax");
			}
		}
		public int PulseDurationMin
		{
			get { return _pulseDurationMin; }
			set
			{
				_pulseDurationMin = value;
				RaisePropertyChanged("PulseDurationMin");
			}
		}

		public string NumberOfPulsesCmd
        {
            get { return GetCommandString("NumberOfPulses"); }
        }

        [System.ComponentModel.DataAnnotations.Range(0, Int32.MaxValue)]
		public int NumberOfPulses
		{
			get
			{
				return _numberOfPulses;
			}
			set
			{
				// Sent on every assignment, even if the value is unchanged. A value of 0 disables
				// the count-based stop in UpdateModel.
				_numberOfPulses = value;
				RaiseParameterChanged("NumberOfPulses", value);
			}
		}
		public int NumberOfPulsesMax
		{
			get { return _numberOfPulsesMax; }
			set
			{
				_numberOfPulsesMax = value;
				RaisePropertyChanged("NumberOfPulsesMax");
			}
		}
		public int NumberOfPulsesMin
		{
			get { return _numberOfPulsesMin; }
			set
			{
				_numberOfPulsesMin = value;
				RaisePropertyChanged("NumberOfPulsesMin");
			}
		}

		public string PulsesGeneratedCmd
		{
			get { return GetCommandString("PulsesGenerated"); }
		}
		public int PulsesGenerated
		{
			get
			{
				return _pulsesGenerated;
			}
			set
			{
				// Only updated locally, by UpdateModel polling the drive.
				_pulsesGenerated = value;
				RaisePropertyChanged("PulsesGenerated");
			}
		}

		public string TableSelectCmd
		{
			get { return GetCommandString("TableSelect"); }
		}

		
		/// <summary>
		/// Values 1..5 are the real tables; None fails validation.
		/// </summary>
		[System.ComponentModel.DataAnnotations.Range(1, 5, ErrorMessage = "Table selection is required.")]
		[SyreLio.Tuner.Model.Validation.Param("OC[7]")]
		public OutputCompareTableSelect TableSelect
		{
			get
			{
				return this._tableSelect;
			}
			set
			{
				if ((this._tableSelect != value))
				{
					this._tableSelect = value;
					// The index range must be updated before the indexes are re-checked and before
					// TableFirstIndex and TableLastIndex are re-notified against the new bounds.
					this.UpdateTableIndxRange();
					this.SetTableIndexes(this.TableFirstIndex, this.TableLastIndex, false);
					this.RaiseParameterChanged("TableSelect", value);
					this.RaisePropertyChanged("TableFirstIndex");
					this.RaisePropertyChanged("TableLastIndex");
				}
			}
		}
		
		public int MinTableIndx
		{
			get { return _MinTableIndx; }
			set
			{
				_MinTableIndx = value;
				RaisePropertyChanged("MinTableIndx");
			}
		}

		public int MaxTableIndx
		{
			get { return _MaxTableIndx; }
			set
			{
				_MaxTableIndx = value;
				RaisePropertyChanged("MaxTableIndx");
			}
		}

		public string TableFirstIndexCmd
		{
			get { return GetCommandString("TableFirstIndex"); }
		}


		[IntDynamicRange("MinTableIndx", "MaxTableIndx", CustomErrorMessageSet = false)]
		[SyreLio.Tuner.Model.Validation.Param("OC[8]")]
		[CompareValidation(1, ExpressionType.GreaterThanOrEqual)]
		public int TableFirstIndex
		{
			get
			{
				return _tableFirstIndex;
			}
			set
			{
				// With NumberOfPoints fixed, moving the first index shifts the last one. For
				// example, first 1 with 10 points gives last 10; setting first to 5 gives last 14,
				// and both values are sent.
				if (_tableFirstIndex != value)
				{
					int oldFirstIndex = _tableFirstIndex;
					_tableFirstIndex = value;
					RaiseParameterChanged("TableFirstIndex", value);
					RaiseParameterChanged("TableLastIndex", TableLastIndex);
					UpdateTable(oldFirstIndex, TableLastIndex);
				}
			}
		}
		public string TableLastIndexCmd
		{
			get { return GetCommandString("TableLastIndex"); }
		}


		[IntDynamicRange("MinTableIndx", "MaxTableIndx", CustomErrorMessageSet = false)]
		[SyreLio.Tuner.Model.Validation.Param("OC[9]")]		
		[CompareValidation("TableFirstIndex", ExpressionType.GreaterThan)]
		public int TableLastIndex
		{
			get
			{
				// Derived value, never stored: first index plus point count minus 1, floored at 0.
				// Example: first 0 with 0 points would give -1 and returns 0.
				int numberOfPoints = NumberOfPoints;
				int retValue = TableFirstIndex + numberOfPoints - 1;
				if (retValue < 0)
					retValue = 0;
				return retValue;
			}
		}

		[IntDynamicRange(1, "RemainingPointsAfterSubrtactFirstIndx")]		
		public int NumberOfPoints
		{
			get
			{
				return _numberOfPoints;
			}
			set
			{
				// No equality check here, so every assignment resends TableLastIndex and rebuilds
				// the table. The Mode setter relies on this.
				_numberOfPoints = value;
				
				RaiseParameterChanged("TableLastIndex", TableLastIndex);
				UpdateTable(TableFirstIndex, TableLastIndex);
				RaisePropertyChanged("NumberOfPoints");
				RaisePropertyChanged("TableLastIndex");
			}
		}
		public int RemainingPointsAfterSubrtactFirstIndx
		{
			get
			{
				// The number of indices left up to MaxTableIndx, counting the first one. Example:
				// max 254 and first 250 give 5 points (250..254).
				return MaxTableIndx - TableFirstIndex + 1;
			
			}
		}

		public string AxisDirectionCmd
		{
			get { return GetCommandString("AxisDirection"); }
		}
		public OutputCompareAxisDirection AxisDirection
		{
			get
			{
				return _axisDirection;
			}
			set
			{
				_axisDirection = value;
				// TableItems is re-notified because its ArrayValidation attribute names
				// AxisDirection.
				RaiseParameterChanged("AxisDirection", value);
                RaisePropertyChanged("TableItems");
			}
		}

		[ArrayValidation("AxisDirection", "Mode")]
		public ObservableCollection<TableEntry> TableItems
		{
			get
			{
				return _tableItems;
			}
			set
			{
				_tableItems = value;
				RaisePropertyChanged("TableItems");
			}
		}

		public string ConvertTablePositionsCmd
		{
			get { return GetCommandString("ConvertTablePositions"); }
		}
		public bool ConvertTablePositions
		{
			get
			{
				return _convertTablePositions;				
			}
			set 
			{
				_convertTablePositions = value;
				// The drive value is inverted: true sends 0 and false sends 1.
				int val = value ? 0 : 1;
				RaiseParameterChanged("ConvertTablePositions", val);
			}
		}
		#region private

		private void UpdateTable(int firstIndex, int lastIndex)
		{
			log.Debug("Start UpdateTable");
			// Rebuilds only in a table mode and only when last is greater than first, so a
			// single-point table is not rebuilt. The notifications at the end are raised in every
			// case.
			if (IsTableMode && TableLastIndex - TableFirstIndex > 0)
			{
				int step = 1;
				// In TablePosOnPosOff each row covers two consecutive indices (Pos1 at Index, Pos2
				// at Index+1), so row indices advance by 2 and the row count is half the points.
				// Example: 8 points from index 1 give rows 1, 3, 5 and 7.
				if(Mode == OutputCompareMode.TablePosOnPosOff)
					step = 2;
				ObservableCollection<TableEntry> items = new ObservableCollection<TableEntry>();
				SetTableIndexes(TableFirstIndex, TableLastIndex, false);
				if (NumberOfPoints > 0)
				{
					int maxLines = Mode == OutputCompareMode.TablePosOnPosOff ? NumberOfPoints / 2 : NumberOfPoints;
					for (int i = 0; i < maxLines; i++)
					{
						TableEntry newItem = new TableEntry() { Index = TableFirstIndex + i * step };
						// Looks in the old TableItems, before it is replaced, so positions at
						// matching indices survive a resize.
						var existedRow = GetItemByIndx(newItem.Index);
						if (existedRow != null)
						{
							newItem.Pos1 = existedRow.Pos1;
							newItem.Pos2 = existedRow.Pos2;
						}
						SetTableEntryChngedEvent(newItem);
						items.Add(newItem);
					}
				}
				TableItems = items;
			}
			RaisePropertyChanged("TableFirstIndex");
			RaisePropertyChanged("TableLastIndex");
			RaisePropertyChanged("IndexRange");
			RaisePropertyChanged("TableItems");
			log.Debug("End UpdateTable");
		}

		private List<int> CreateDataArray()
		{
			// Flattens the rows in drive order: one value per row in TablePositionTime, and Pos1
			// then Pos2 in TablePosOnPosOff. Any other mode gives an empty list.
			List<int> pointsInTable = new List<int>();
			foreach (TableEntry entry in TableItems)
			{
				if (Mode == OutputCompareMode.TablePositionTime)
				{
					pointsInTable.Add(entry.Pos1);
				}
				else if (Mode == OutputCompareMode.TablePosOnPosOff)
				{
					pointsInTable.Add(entry.Pos1);
					pointsInTable.Add(entry.Pos2);
				}
			}
			return pointsInTable;
		}

		private void FillItemsFromArray(List<int> points)
		{
			// A null or empty list leaves the rows untouched. Missing values become 0, and values
			// beyond the row count are dropped.
			if (points != null && points.Count > 0)
			{
				ObservableCollection<TableEntry> newItems = new ObservableCollection<TableEntry>();
				int maxLines = GetNumberOfRows();
				int indx = 0;
				for (int i = 0; i < maxLines; i++)
				{
					int pos1 = 0;
					if (indx < points.Count)
						pos1 = points[indx++];
					int pos2 = 0;
					if (indx < points.Count && Mode == OutputCompareMode.TablePosOnPosOff)
						pos2 = points[indx++];

					TableEntry newItem = new TableEntry() { Index = GetIndexOfRow(i), Pos1 = pos1, Pos2 = pos2 };
					SetTableEntryChngedEvent(newItem);
					newItems.Add(newItem);
				}
				TableItems = newItems;
			}
		}

		/// <summary>
		/// Maps row position j to a table index. Example: with first index 1 and j = 2,
		/// TablePositionTime gives 3 and TablePosOnPosOff gives 5. Non-table modes give 0.
		/// </summary>
		private int GetIndexOfRow(int j)
		{
			if (Mode == OutputCompareMode.TablePositionTime)
			{
				return j + TableFirstIndex;
			}
			else if (Mode == OutputCompareMode.TablePosOnPosOff)
			{
				return j*2 + TableFirstIndex;
			}
			return 0;
		}
		/// <summary>
		/// Example: first 1 and last 8 give 8 rows in TablePositionTime and 7 / 2 + 1 = 4 rows in
		/// TablePosOnPosOff.
		/// </summary>
		private int GetNumberOfRows()
		{
			if (Mode == OutputCompareMode.TablePositionTime)
			{
				return TableLastIndex - TableFirstIndex + 1;
			}
			else if (Mode == OutputCompareMode.TablePosOnPosOff)
			{
				return ((TableLastIndex - TableFirstIndex) / 2) + 1;
			}
			return 0;
		}
		/// <summary>
		/// Linear scan that returns the first row with the given index, or null.
		/// </summary>
		private TableEntry GetItemByIndx(int indx)
		{
			foreach (var item in TableItems)
			{
				if (item.Index == indx)
				{
					return item;
				}
			}
			return null;
		}

		private void AddItem(int i)
		{
			TableEntry newItem = new TableEntry() { Index = i };
			SetTableEntryChngedEvent(newItem);
			TableItems.Add(newItem);
		}

		public void SetTableEntryChngedEvent(TableEntry item)
		{
			// Every row must be hooked here, or edits to it never reach the drive. Calling this
			// twice on the same row subscribes the handler twice.
			item.TableEntryChanged += item_TableEntryChanged;
		}
		private void RemoveItem()
		{
			// On an empty collection, the index Count - 1 is -1 and the indexer throws.
			TableEntry item = TableItems[TableItems.Count - 1];
			if (item != null)
			{
				item.TableEntryChanged -= item_TableEntryChanged;
				TableItems.Remove(item);
			}
		}

		private void item_TableEntryChanged(TableEntry entry, string propName)
		{
			log.Debug("item_TableEntryChanged");
			if (entry != null)
			{
				// An empty command means the changed field has no drive counterpart, and the edit
				// is ignored.
				string cmd = OutputCompareUtils.GetEntryCmd(this, entry, propName);
				if(!string.IsNullOrEmpty(cmd))
				{
					int val = OutputCompareUtils.GetEntryValue(entry, propName);
					string param = "NULL";
	
					// Passes the literal name "NULL" together with the command built for the
					// entry.
					RaiseParameterChanged(param, cmd, val);

					// Position edits re-notify TableItems so its validation sees the new values.
					if (propName == "Pos1" || propName == "Pos2")
					{
						RaisePropertyChanged("TableItems");
					}
				}
			}
		}

		public bool IsRaedyToApplay
		{
			get
			{
				// True only for a non-Off mode that has an output selected. Off and any other mode
				// fall through as false.
				bool ret = false;
				switch (Mode)
				{
					case OutputCompareMode.StartPositionDelta:
						ret = CheckBasic() && CheckStartPositionDelta();
						break;
					case OutputCompareMode.TablePositionTime:
						ret = CheckBasic() && CheckTablePositionTime();
						break;
					case OutputCompareMode.TablePosOnPosOff:
						ret = CheckBasic() && CheckTablePosOnPosOff();
						break;
				}
				return ret;
			}
		}

		private bool CheckBasic()
		{
			if (Mode != OutputCompareMode.Off && OutputSelection != OutputCompareOutput.None)
				return true;
			else
				return false;
		}
		private bool CheckStartPositionDelta()
		{
			bool ret = false;
			if (Mode == OutputCompareMode.StartPositionDelta)
			{
				ret = true;
			}
			return ret;
		}
		private bool CheckTablePositionTime()
		{
			bool ret = false;
			if (Mode == OutputCompareMode.TablePositionTime)
			{
				ret = true;
			}
			return ret;
		}
		private bool CheckTablePosOnPosOff()
		{
			bool ret = false;
			if (Mode == OutputCompareMode.TablePosOnPosOff)
			{
				ret = true;
			}
			return ret;
		}

		
		private void UpdateTableIndxRange()
		{
			switch (_tableSelect)
			{
				case OutputCompareTableSelect.ZX:
					{
						SetTableIndexRange(1, 1022);
						break;
					}
				case OutputCompareTableSelect.NT:
					{
						SetTableIndexRange(1, 254);
						break;
					}
				case OutputCompareTableSelect.ET:
					{
						SetTableIndexRange(1, 2048);
						break;
					}
				case OutputCompareTableSelect.UI:
					{
						SetTableIndexRange(1, 24);
						break;
					}
				case OutputCompareTableSelect.BH:
					{
						SetTableIndexRange(1, 16382);
						break;
					}
				default:
					SetTableIndexRange(1, Int32.MaxValue);
					break;
			}
		}

		private void SetTableIndexRange(int min, int max)
		{
			MinTableIndx = min;
			MaxTableIndx = max;
		}
		private void SwitchItems(TableEntry row1, TableEntry row2)
		{
			if (row1 != null && row2 != null)
			{
				if (Mode == OutputCompareMode.TablePositionTime)
				{
					int temp = row1.Pos1;
					row1.Pos1 = row2.Pos1;
					row2.Pos1 = temp;
				}
				else if (Mode == OutputCompareMode.TablePosOnPosOff)
				{
					int temp = row1.Pos1;
					row1.Pos1 = row2.Pos2;
					row2.Pos2 = temp;
					temp = row1.Pos2;
					row1.Pos2 = row2.Pos1;
					row2.Pos1 = temp;
				}
			}
		}
		#endregion

		internal IEnumerable<string> GetPropertyNames()
		{
			HashSet<string> propertyNames = new HashSet<string>();
			// Lists the properties that matter for the current mode. Off returns an empty set, and
			// TablePosOnPosOff omits PulseDuration.
			switch (Mode)
			{
				case OutputCompareMode.StartPositionDelta:
					
					propertyNames.Add("OutputSelection");
					propertyNames.Add("StartAbsolutePosition");
					propertyNames.Add("DeltaPosition");
					propertyNames.Add("PulseDuration");
					propertyNames.Add("NumberOfPulses");
					propertyNames.Add("PulsesGenerated");
					break;
				case OutputCompareMode.TablePositionTime:
					propertyNames.Add("OutputSelection");
					propertyNames.Add("PulseDuration");
					propertyNames.Add("TableSelect");
					propertyNames.Add("TableFirstIndex");
					propertyNames.Add("TableLastIndex");
					propertyNames.Add("AxisDirection");
					propertyNames.Add("ConvertTablePositions");
					propertyNames.Add("TableItems");
					propertyNames.Add("NumberOfPoints");
					break;
				case OutputCompareMode.TablePosOnPosOff:
					propertyNames.Add("OutputSelection");
					propertyNames.Add("TableSelect");
					propertyNames.Add("TableFirstIndex");
					propertyNames.Add("TableLastIndex");
					propertyNames.Add("AxisDirection");
					propertyNames.Add("ConvertTablePositions");
					propertyNames.Add("TableItems");
					propertyNames.Add("NumberOfPoints");
					break;
			}
            return propertyNames;
		}
        public void SetMode(OutputCompareMode mode)
        {
            Mode = mode;
        }

		public void SetMode(int value)
		{
			// The mode arrives bit-packed: channel 1 uses bits 0-1 and channel 2 uses bits 2-3.
			// Example: a value of 9 gives channel 1 9 & 3 = 1 (StartPositionDelta) and channel 2 9
			// & 12 = 8 (TablePositionTime). Any other OCNumber leaves Mode unchanged.
			if (OCNumber == 1)
			{
				int t = value & 3;
				if (t == 0)
					Mode = OutputCompareMode.Off;
				else if (t == 1)
					Mode = OutputCompareMode.StartPositionDelta;
				else if (t == 2)
					Mode = OutputCompareMode.TablePositionTime;
				else if (t == 3)
					Mode = OutputCompareMode.TablePosOnPosOff;
			}
			else if (OCNumber == 2)
			{
				int t = value & (4+8);
				if (t == 0)
					Mode = OutputCompareMode.Off;
				else if (t == 4)
					Mode = OutputCompareMode.StartPositionDelta;
				else if (t == 8)
					Mode = OutputCompareMode.TablePositionTime;
				else if (t == (4+8))
					Mode = OutputCompareMode.TablePosOnPosOff;
			}
		}
		
		#region Run Module 

		public void StartOutputCompare()
		{
			if(_worker == null)
			{
				_worker = new BackgroundWorker();
				_worker.DoWork += _worker_DoWork;
				_worker.RunWorkerCompleted += _worker_RunWorkerCompleted;
			}
			
			// Blocks the calling thread for up to 10 × 100 ms while a previous run finishes. If
			// the worker is still busy after that, or a run is marked active, nothing starts and
			// no error is reported.
			int retryCounter = 10;
			while(_worker != null && _worker.IsBusy)
			{
				Thread.Sleep(100);
				retryCounter--;
				if(retryCounter <= 0)
				{
					break;
				}
			}

			if(_worker != null && !IsRunning && !_worker.IsBusy)
			{
				_worker.RunWorkerAsync();
			}
		}
		void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			log.Debug(string.Format("Stop OC {0}", OCNumber));
			// The flags are cleared before UpdateModel, so that call skips the drive reads and
			// only publishes the UI refresh.
			IsRunning = false;
			_prepareToStop = false;
			UpdateModel();
		}

		private void _worker_DoWork(object sender, DoWorkEventArgs e)
		{
			log.Debug(string.Format("Start OC {0}", OCNumber));
			// If the channel is not ready, IsRunning stays as it was, and normally the loop below
			// exits at once.
			if (IsRaedyToApplay)
			{
				RunModule(true);
			}
			//Polling for remain steps.
			while (IsRunning && !_prepareToStop)
			{
				Thread.Sleep(500);
				UpdateModel();
			}
		}
		

		private bool UpdateModel()
		{
			try
			{
				int pulseGenerated = 0;
				int numberOfPulses = 1;
				// The drive's run-command value doubles as a liveness check. A value of 0 or -1
				// (and 0 is also what a failed read returns) is treated as an unexpected stop.
				if (IsRunning && !_prepareToStop)
				{
					string cmd = GetRunCommand();
					numberOfPulses = GetIntegerValueOfParamByFullName(cmd, true);

					cmd = GetCommandString("PulsesGenerated");
					pulseGenerated = GetIntegerValueOfParamByFullName(cmd, true);

					if (pulseGenerated != -1)
						PulsesGenerated = pulseGenerated;

					// Example: with NumberOfPulses 5, once the drive reports 5 pulses generated,
					// the run command is set to 0 and a stop is requested. With NumberOfPulses 0
					// the run continues until stopped.
					if (numberOfPulses != 0 && numberOfPulses != -1)
					{
						if (NumberOfPulses != 0 && NumberOfPulses == PulsesGenerated)
						{
							SendParameter(GetRunCommand(), 0, false); 
							PrepareToStopRun();
						}
					}
					else
					{
						//Unexpected stop
						PrepareToStopRun();
					}
				}
			}
			catch (Exception ex)
			{
				log.Error(ex.ToString());
			}
			Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
			return true;
		}

		private string GetRunCommand()
		{
			// Each channel has its own run command; an unknown OCNumber gives an empty string.
			if (OCNumber == 1)
				return "OC[1]";
			else if (OCNumber == 2)
				return "OC[21]";
			return string.Empty;
		}

		
		public void RunModule(bool on)
		{
			string cmd = GetRunCommand();
			if (on)
			{
				// Mode is written only when the drive reports 0 or -1, so a run already active on
				// the drive is not rewritten. IsRunning is set in every case.
				int mode = GetIntegerValueOfParamByFullName(cmd, true);
				
				if (mode == 0 || mode == -1)
				{
					SendParameter(cmd, Mode, false);
				}
                IsRunning = true;
				_prepareToStop = false;
			}
			else
			{
                // IsRunning is not cleared here; the worker's completion handler clears it after
                // the polling loop sees the stop request.
                SendParameter(cmd, 0, false);
				PrepareToStopRun();
			}
			Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
		}
		public void PrepareToStopRun()
		{
			_prepareToStop = true;
		}

		public void SendParameter(string name, object val, bool refresh = false)
		{
			log.Debug(string.Format("SendParameter {0}={1}", name, val));

			if(ToolModel != null && ToolModel.SelectedDrive != null)
			{
				// A failed send marks the page model through HasFailedParam instead of throwing.
				if (!ToolModel.SendParamCheckErr(name, val, refresh) && _pageModel != null)
				{
					_pageModel.HasFailedParam = true;
				}
			}
			else
			{
				log.Error("ToolModel is NULL. can not send Parameter");
			}
		}
		public int GetIntegerValueOfParamByFullName(string cmd, bool refresh)
		{
			// Returns 0 when the target is not a connected SingleAxisTargetModel or when the read
			// fails, so these cases look the same as a real 0.
			int ret = 0;
			SingleAxisTargetModel t = ToolModel.SelectedTarget as SingleAxisTargetModel;
			if (t != null && t.Connected)
			{
				string error;
				object val;
				if (t.GetValueOfParamByFullName(cmd, out val, out error, refresh))
				{
					ret = Convert.ToInt32(val);
				}
			}
			return ret;
		}

		#region Table
		public void LoadTableData()
		{			
			if (ToolModel.SelectedTarget != null && ToolModel.SelectedTarget.Connected)
			{

				SingleAxisTargetModel t = ToolModel.SelectedTarget as SingleAxisTargetModel;
				// The table selection must match the drive before the reads, so the values come
				// from the selected table.
				if(NeedToSendTableSelect())
				{
					SendParameter(TableSelectCmd, TableSelect);
				}
				if (Mode == OutputCompareMode.TablePositionTime)
				{
					foreach (TableEntry entry in TableItems)
					{
						string cmd = OutputCompareUtils.GetVirtualArrayCommand(this, entry.Index);
						entry.Pos1 = SendCommandReturnInt(t, cmd);
					}
				}
				else if (Mode == OutputCompareMode.TablePosOnPosOff)
				{
					int index = 0;
					foreach (TableEntry entry in TableItems)
					{
						index = entry.Index;
						string cmd = OutputCompareUtils.GetVirtualArrayCommand(this, index);
						entry.Pos1 = SendCommandReturnInt(t, cmd);
						cmd = OutputCompareUtils.GetVirtualArrayCommand(this, index + 1);
						entry.Pos2 = SendCommandReturnInt(t, cmd);
					}
				}
			}
		}


		public int SendCommandReturnInt(string cmd)
		{
			SingleAxisTargetModel t = ToolModel.SelectedTarget as SingleAxisTargetModel;
			return SendCommandReturnInt(t, cmd);
		}
		private static int SendCommandReturnInt(SingleAxisTargetModel target, string cmd)
		{
			log.Debug(String.Format("SendCommandReturnInt - cmd='{0}'", cmd));

			if (target != null)
			{
				string ret, error;
				// Returns 0 when there is no target or the reply has an error. A reply that is not
				// numeric makes int.Parse throw.
				target.SendCommandCheckErr(cmd, out ret, out error, 500);
				log.Debug(String.Format("SendCommandReturnInt - ret='{0}', error='{1}'", ret, error));
				if (String.IsNullOrEmpty(error))
					return int.Parse(ret);
				else
				{
					log.Error(string.Format("SendCommandAsInt as error: {0}", error));
					return 0;
				}
			}
			return 0;
		}

		public bool SendCommandSetValue(string cmd, int val)
		{
			return SendCommandSetValue(ToolModel.SelectedTarget, cmd, val);
		}
		private static bool SendCommandSetValue(TargetModel target, string cmd, int val)
		{
			string ret, error;
			// Writes are sent as "name=value"; for example, a command cmd with a value of 42
			// becomes "cmd=42". The call returns true only when the reply has no error.
			string cmdWriteVal = string.Format("{0}={1}", cmd, val);
			SingleAxisTargetModel t = target as SingleAxisTargetModel;
			if (t != null)
			{
				log.Debug(cmdWriteVal);
				t.SendCommandCheckErr(cmdWriteVal, out ret, out error, 500);
				if (String.IsNullOrEmpty(error))
					return true;
				else
				{
					log.Error(string.Format("SendCommandAsInt as error: {0}", error));
				}
			}
			return false;
		}

		public bool NeedToSendTableSelect()
		{
			bool ret = false;
			SingleAxisTargetModel t = ToolModel.SelectedDrive;
			if (t != null)
			{
				string cmd = GetCommandString("TableSelect");
				// Compares against the drive's best-known value for the table selection. With no
				// drive it returns false and nothing is sent.
				int val = t.GetBestParamValueAsInteger(cmd);
				if(val != (int)TableSelect)
				{
					ret = true;
				}
			}
			return ret;
		}
		public void DownloadTableData()
		{	
			// Writing the table during a run is refused, with only a warning logged.
			if (IsRunning)
			{
				log.Warn(string.Format("Cannot send table to drive when 'Output Compare {0}' is running", OCNumber));
				return;
			}

			if(NeedToSendTableSelect())
			{
				SendParameter(TableSelectCmd, TableSelect);
			}
			//Save the tab, Table pane, to Controller Memory.
			string cmd;
			// Each position is written separately, and failures are only logged by
			// SendCommandSetValue, so a partial download is possible.
			foreach (TableEntry entry in TableItems)
			{
				if (Mode == OutputCompareMode.TablePositionTime)
				{
					cmd = OutputCompareUtils.GetVirtualArrayCommand(this, entry.Index);
					SendCommandSetValue(ToolModel.SelectedTarget, cmd, entry.Pos1);
				}
				else if (Mode == OutputCompareMode.TablePosOnPosOff)
				{
					cmd = OutputCompareUtils.GetVirtualArrayCommand(this, entry.Index);
					SendCommandSetValue(ToolModel.SelectedTarget, cmd, entry.Pos1);
					cmd = OutputCompareUtils.GetVirtualArrayCommand(this, entry.Index + 1);
					SendCommandSetValue(ToolModel.SelectedTarget, cmd, entry.Pos2);
				}
			}
		}

		#endregion
		#endregion //Run Module
		public void RaiseAllPropertyChanged()
		{
			// Refreshes bindings only; nothing is sent to the drive.
			RaisePropertyChanged("Mode");
			RaisePropertyChanged("SensorSelectionItem");
			RaisePropertyChanged("IsTableMode");
			RaisePropertyChanged("ModeStatus");
			RaisePropertyChanged("OutputSelection");
			RaisePropertyChanged("TableItems");
			

			//StartPositionDelta
			RaisePropertyChanged("StartAbsolutePosition");
			RaisePropertyChanged("PulseDuration");
			RaisePropertyChanged("DeltaPosition");
			RaisePropertyChanged("NumberOfPulses");
			//Table Select
			RaisePropertyChanged("TableSelect");
			RaisePropertyChanged("TableFirstIndex");
			RaisePropertyChanged("TableLastIndex");

			RaisePropertyChanged("SocketNumberForPositionLoop");//Controller's property
			RaisePropertyChanged("SocketList");//Controller's property
			RaisePropertyChanged("OutputSelectionLogic");
		}

        public int SocketNumberForPositionLoop
		{
			get { return _socketNumberForPositionLoop; }
			set 
			{
				_socketNumberForPositionLoop = value;
				RaisePropertyChanged("SocketNumberForPositionLoop");
				// SocketList is re-notified because its getter recomputes the labels from this
				// value.
				RaisePropertyChanged("SocketList");//update the list of sensors
			}
		}
		public SocketItem[] SocketList
        {
			get
			{
				// The five items are created once, with values 0..4. Later calls reuse the same
				// array and update its items in place.
				if (_socketList == null)
				{
					_socketList = new SocketItem[5];
					for (int i = 0; i <= 4; i++)
					{
						_socketList[i] = new SocketItem { Value = (OutputCompareSensorSelection)i };
					}
					_socketList[0].Name = "Main Position Feedback";
				}
				for (var i = 1; i <= 4; i++)
				{
					SensorID sensorId = default(SensorID);
					if (ToolModel.SelectedTarget != null && ToolModel.SelectedTarget.Connected)
					{
						// Sockets 1..4 read their sensor IDs from CA[41]..CA[44] when the target
						// is connected; otherwise they get the default SensorID.
						int val = ToolModel.GetBestParamValueAsInteger(String.Format("CA[{0}]", (40 + i)));
						sensorId = (SensorID)val;
					}
					var si = _socketList[i];
					if (SocketNumberForPositionLoop == i)
					{
						si.Name = String.Format("Socket {0} (Position)", i);
						// The position-loop socket's sensor is copied to item 0, so the
						// main-feedback entry reports that sensor.
						_socketList[0].SensorID = sensorId;
					}
					else
					{
						si.Name = String.Format("Socket {0}", i);
					}
					si.SensorID = sensorId;
				}

				return _socketList;
			}
		}

		public SocketItem GetSensorSelection(int num)
		{
			if(_socketList != null && num >= 0 && num < _socketList.Count())
			{
				return _socketList[num];
			}
			return null;
		}

		public void SetTableIndexes(int firstIndx, int lastIndx, bool force)
		{
			// Setting the first index first shifts TableLastIndex, so the check below compares
			// against the shifted value. Example: first 1 with 4 points, then a call with (3, 10),
			// sets first to 3, making last 6; since 10 differs, NumberOfPoints becomes 8.
			if(TableFirstIndex != firstIndx)
			{
				TableFirstIndex = firstIndx;
			}
			if(lastIndx != TableLastIndex || force)
			{
				int numOfPoints = lastIndx - firstIndx + 1;
				if(NumberOfPoints != numOfPoints)
				{
					NumberOfPoints = numOfPoints;
				}
			}
		}

		public void InvalidatePoints()
		{
			// Needs at least two rows. It sends TableItems[1]'s Pos1 to the drive again through
			// the row handler, which also re-notifies TableItems.
			if (TableItems != null && TableItems.Count > 1)
			{
				if (Mode == OutputCompareMode.TablePositionTime || Mode == OutputCompareMode.TablePosOnPosOff)
				{
					item_TableEntryChanged(TableItems[1], "Pos1");
				}
			}
		}
		public void ClearErrors(int activeOC)
		{
			// Errors are cleared only when the active channel is the other one.
			if(activeOC != OCNumber)
				InvalidProperties.Clear();
		}
        /// <summary>
        /// While true, the PulseDuration setter still corrects the value but shows no warning.
        /// </summary>
        public bool IsLoading { get; set; }
    }
}
