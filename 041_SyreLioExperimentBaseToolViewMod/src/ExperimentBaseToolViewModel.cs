/*
 * Keeps one experiment model per selected controller target and binds the editing UI to whichever
 * model belongs to the current selection. When the selection or visibility changes, TargetChanged
 * reuses a cached ExperimentTarget, loads one, or creates one. SetModel then swaps Model, which
 * moves every change handler from the old settings, steps, values and motion parameters to the new
 * ones. Those handlers mark the target as changed and feed the undo manager. Changes to the base
 * target list flow into a flattened target list, with groups expanded to their network axes, and
 * into the axis position polling thread. Subclasses supply loading, file naming, tree building and
 * the four experiment commands, and InitExperimentCommands must assign those commands before
 * InitCommands sets their ToolModel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.EventsArgs;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Undo;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.UI;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.Tools;
using SyreLio.Core.UI.Tree;
using JetBrains.Annotations;
using SyreLio.ErrorProcessing;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.ExperimentBaseTool.ViewModel.Commands;
using SyreLio.ExperimentBaseTool.ViewModel.Properties;
using SyreLio.ExperimentBaseTool.ViewModel.UndoableActions;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Prism.Events;
using SyreLio.ErrorProcessing;
using SyreLio.Tools.Model;
using SyreLio.View.Model;
using SyreLio.Main.Model;
using SyreLio.Workspace.Model;
using SyreLio.Workspace.Model.WorkspaceTree;
using SyreLio.Workspace.ViewModel;

namespace SyreLio.ExperimentBaseTool.ViewModel
{
	public abstract partial class ExperimentBaseToolViewModel : ToolModel
	{
		#region Private Properties...
		/// <summary>
		/// The same instance is kept for the view model's lifetime. Delete, cut, copy and move act
		/// on it, and paste clears it and refills it with the pasted rows.
		/// </summary>
		private readonly ObservableCollection<ExpStepModel> _selectedExpStepRows = new ObservableCollection<ExpStepModel>();
		/// <summary>
		/// Starts at 1. Nothing shown here reads it other than its own property.
		/// </summary>
		private int _experimentFilterIndex = 1;
		#endregion

		#region Events
		/// <summary>
		/// Raised at the end of OnModelChanged with only OldValue filled in, so receivers read the
		/// new model from Model.
		/// </summary>
		public event EventHandler<ValueChangedEventArgs<ExperimentBaseModel>> ModelChangedEvent;
		#endregion

		#region Public Properties...

		/// <summary>
		/// Replaced as a whole by FillAvailableTargets. GetFlatTargetsByTargets,
		/// RefreshAxesPositions and UpdateUsedTargets resolve group axes and base targets against
		/// it by name or Equals, so it has to be filled before they run.
		/// </summary>
		public BetterObservableCollection<ITargetModel> AvailableTargets
		{
			get { return _availableTargets; }
			// Raises PropertyChanged even when the same collection is assigned again.
			protected set
			{
				_availableTargets = value; 
				OnPropertyChanged("AvailableTargets");
			}
		}

		public ObservableCollection<ExpStepModel> SelectedExpStepRows
		{
			get { return _selectedExpStepRows; }
		}

		/// <summary>
		/// Cache keyed by controller target, so each target's model, file path and HasChanges flag
		/// survive switching to another target and back. The setter ignores a repeated reference
		/// and raises no change notification.
		/// </summary>
		public Dictionary<TargetModel, ExperimentTarget> ExperimentModelForTargets
		{
			get { return _experimentModelForTargets; }
			set
			{
				if (!ReferenceEquals(_experimentModelForTargets, value))
				{
					_experimentModelForTargets = value;
				}
			}
		}

		/// <summary>
		/// Forwards to the base implementation. Selection changes reach this class through
		/// OnSelectedTargetChanged.
		/// </summary>
		public override TargetModel SelectedTarget
		{
			get { return base.SelectedTarget; }
			set { base.SelectedTarget = value; }
		}

		/// <summary>
		/// When true, a workspace-tree selection reloads the model through TargetChanged, and a
		/// tree selection change can be vetoed while an experiment runs. Subclasses returning false
		/// skip both.
		/// </summary>
		public virtual bool SelectedTargetFromWorkspaceTree
		{
			get { return true; }
		}

		/// <summary>
		/// Null when nothing is selected or when the selected target has no cached entry yet, for
		/// example inside TargetChanged before SetModel stores the pair.
		/// </summary>
		public virtual ExperimentTargetVM SelectedTargetVM
		{
			get
			{
				return SelectedTarget != null && ExperimentModelForTargets.ContainsKey(SelectedTarget)
						   ? ExperimentModelForTargets[SelectedTarget].VM
						   : null;
			}
		}

		/// <summary>
		/// A new reference is passed to OnModelChanged, which moves all handler subscriptions. Any
		/// exception thrown there is caught and dropped, so PropertyChanged for Model is raised in
		/// every case.
		/// </summary>
		[NotNull]
		public ExperimentBaseModel Model
		{
			get { return _model; }
			set
			{
				if (!ReferenceEquals(_model, value))
				{
					// Captured before the field is overwritten so that OnModelChanged can
					// unsubscribe from the previous model.
					ExperimentBaseModel oldModel = _model;
					_model = value;
					try
					{
						OnModelChanged(oldModel, value);
					}
					catch (Exception e)
					{
						
					}
					OnPropertyChanged("Model");
				}
			}
		}

		/// <summary>
		/// Null unless the selection is a MaestroTargetModel. RefreshAxesPositions hands this value
		/// to the position collection.
		/// </summary>
		public virtual MaestroTargetModel SelectedMaestro
		{
			get { return SelectedTarget as MaestroTargetModel; }
		}

		#region ModelProperties

		/// <summary>
		/// Used as the prefix in RefreshExtraInfo. A title "Experiment" and file "run1.xml" give
		/// "Experiment: run1".
		/// </summary>
		public string ExperimentNameTitle { get; set; }

		public string ExperimentPathTitle { get; set; }

		public string CurrentProgressTitle { get; set; }

		public string EntireProgressTitle { get; set; }

		public string CurrentPositionsTitle { get; set; }

		/// <summary>
		/// Created in the constructor. Move, paste and step value changes push actions onto it, and
		/// undo and redo replay them against ExperimentSteps.
		/// </summary>
		public UndoModel UndoManager { get; set; }

		#endregion

		/// <summary>
		/// Raises PropertyChanged on every assignment, even the same value. The group flag is then
		/// updated, and SetMotionParametersByAxis re-resolves SelectedAxisMotionParams. That call
		/// must come after the field is set, because it reads this property.
		/// </summary>
		public TargetModel SelectedTargetMotionParams
		{
			get { return _selectedTargetMotionParams; }
			set
			{
				_selectedTargetMotionParams = value;
				OnPropertyChanged("SelectedTargetMotionParams");
				SelectedTargetMotionParamsIsGroup = value is GMASGroupTargetModel;
				SetMotionParametersByAxis();
			}
		}

		/// <summary>
		/// Tracks whether the motion-parameter target is a GMASGroupTargetModel. The setter only
		/// raises PropertyChanged when the value flips.
		/// </summary>
		public bool SelectedTargetMotionParamsIsGroup
		{
			get { return _selectedTargetMotionParamsIsGroup; }
			set
			{
				if (_selectedTargetMotionParamsIsGroup != value)
				{
					_selectedTargetMotionParamsIsGroup = value;
					OnPropertyChanged("SelectedTargetMotionParamsIsGroup");
				}
			}
		}

		/// <summary>
		/// Holds the entry object from AxesMotionParamsDic itself, not a copy. Edits made through
		/// it therefore write straight into the model and fire axisMotionParams_PropertyChanged.
		/// </summary>
		public AxisMotionParams SelectedAxisMotionParams
		{
			get { return _selectedAxisMotionParams; }
			set
			{
				if (!ReferenceEquals(_selectedAxisMotionParams, value))
				{
					_selectedAxisMotionParams = value;
					OnPropertyChanged("SelectedAxisMotionParams");
				}
			}
		}

		/// <summary>
		/// Shared with the position reading thread. RefreshAxesPositions rebuilds its contents and
		/// hands the same object to the thread again.
		/// </summary>
		public ExperimentAxesPositions ExperimentAxesPositions
		{
			get { return _experimentAxesPositions; }
			set
			{
				if (!ReferenceEquals(_experimentAxesPositions, value))
				{
					_experimentAxesPositions = value;
					OnPropertyChanged("ExperimentAxesPositions");
				}
			}
		}

		/// <summary>
		/// Raises PropertyChanged on every assignment, without a reference check.
		/// </summary>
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
		/// Holds the checkable tree nodes built by subclasses. FillAxisTargetMotionParams does
		/// nothing while this is null.
		/// </summary>
		public SyreLio.Core.UI.BetterObservableCollectionUI<TreeNodeModel> TreeList
		{
			get { return _treeList; }
			set
			{
				_treeList = value;
				OnPropertyChanged("TreeList");
			}
		}

		#region Protected Properties

		/// <summary>
		/// Set to true around TargetChanged and the refresh that follows a target connection.
		/// CheckGroupsInBaseTarget and RefreshGroupsBaseNetworkTargets only act while it is true.
		/// </summary>
		protected bool IsRefreshingCurrentSettings;

		#endregion

		#region View Properties
		public virtual bool LargePositionsView
		{
			get { return false; }
		}
		#endregion

	    public SyreLio.View.Model.WorkspaceTree.TreeNodeSelectionFilter SelectionFilter { get; set; }

		/// <summary>
		/// Plain get and set with no change notification.
		/// </summary>
		public int ExperimentFilterIndex
		{
			get { return _experimentFilterIndex; }
			set { _experimentFilterIndex = value; }
		}

		/// <summary>
		/// True only while the model's experiment process thread runs.
		/// ExperimentProcess_ThreadRunningChanged raises PropertyChanged for it.
		/// </summary>
		public virtual bool IsExperimentRunning
		{
			get { return (Model != null && Model.ExperimentProcess.IsThreadRunning); }
		}

		/// <summary>
		/// Carried between calls of ChangeFileName so that each newly generated settings file name
		/// continues the counter.
		/// </summary>
		public int CounterForFile { get; set; }
		/// <summary>
		/// The CanExecute methods write their results into this, so ribbon state reflects the most
		/// recent CanExecute query.
		/// </summary>
		public ExperimentRibbonMetadata RibbonMetadata { get; set; }
		#endregion

		#region Private Members

		private BetterObservableCollection<ITargetModel> _availableTargets = new BetterObservableCollection<ITargetModel>();
		/// <summary>
		/// Assigned a fresh dictionary in the constructor before anything reads it.
		/// </summary>
		private Dictionary<TargetModel, ExperimentTarget> _experimentModelForTargets;
		private ExperimentBaseModel _model;
		private TargetModel _selectedTargetMotionParams;
		private bool _selectedTargetMotionParamsIsGroup;
		private AxisMotionParams _selectedAxisMotionParams;
		/// <summary>
		/// Created once in the constructor. OnVisibleChanged resumes it while the tool is visible
		/// and pauses it when hidden.
		/// </summary>
		private ReadAxisPositionsThread readAxesPositionsThread;
		private ExperimentAxesPositions _experimentAxesPositions;
		private WorkspaceTreeModel _worksapceTreeModel;
		protected SyreLio.Core.UI.BetterObservableCollectionUI<TreeNodeModel> _treeList;

		/// <summary>
		/// True while OnCheckNode removes a group's standalone axes from BaseTargets.
		/// RemoveFlatBaseTargets skips its work meanwhile, so those axes' flat entries are kept.
		/// When the group is added, AddFlatBaseTargets finds them and reassigns them to the group
		/// instead of recreating them.
		/// </summary>
		private bool _isGroupAddingToBaseTarget;

		/// <summary>
		/// Assigned by the subclass in InitExperimentCommands. InitCommands casts each one to
		/// ExperimentToolCommand.
		/// </summary>
		protected ICommand experimentStartCommand;
		protected ICommand experimentPauseCommand;
		protected ICommand experimentSmoothStopCommand;
		protected ICommand experimentStopCommand;

		/// <summary>
		/// defines whether the property changed should occurs in the next case - ResultsTabSelected property overrided and return true,
		/// thus preventing the execution of commands
		/// </summary>
		protected virtual bool ResultsTabSelected
		{
			get { return false; }
		}

		/// <summary>
		/// True during undo and redo. StepValueChangedHandler then records no new undo actions, and
		/// MarkGroupAxis leaves tree check boxes as they are.
		/// </summary>
		protected bool UndoRedoInProgress { get; set; }
		#endregion

		#region Constructor

		/// <summary>
		/// Order matters here: commands exist before anything can query them, and the polling
		/// thread starts before the tree filter is filled. Any exception lands in
		/// HandleGeneralError, which does nothing unless a subclass overrides it.
		/// </summary>
		public ExperimentBaseToolViewModel()
		{
			try
			{
				RibbonMetadata = new ExperimentRibbonMetadata();
				UndoManager = new UndoModel();
				ExperimentModelForTargets = new Dictionary<TargetModel, ExperimentTarget>();
				InitCommands();
				// At this point the ExperimentAxesPositions property has not been assigned yet, so
				// the thread receives the current value. RefreshAxesPositions later hands it the
				// live instance.
				InitReadAxesPositionsThread();
				ExperimentAxesPositions = new ExperimentAxesPositions();
				SelectionFilter = new SyreLio.View.Model.WorkspaceTree.TreeNodeSelectionFilter();
				SelectionFilter.AllowedTypes = new List<TreeNodeType>();
				FillAllowedTypes();
				// Each completed connection is routed to ConnectTargetEnded, which decides whether
				// to reload base targets.
				Messenger.Instance.GetEvent<ConnectActionEndedEvent>().Subscribe(ConnectTargetEnded);
			}
			catch
			{
				HandleGeneralError();
			}
		}

		#endregion

		#region Commands & Execution Functions...

		public RelayCommand ExperimentPathBrowses { get; set; }

		private void ExperimentPathBrowseExecute()
		{
			try
			{
				// The browser opens at the current experiment path. Only a confirmed, non-empty
				// selection replaces that path.
				FolderBrowser folderBrowser =
					new FolderBrowser(null, Model.ExperimentSettings.ExperimentPath);
				if (folderBrowser.Show() && !string.IsNullOrEmpty(folderBrowser.SelectedPath))
				{
					Model.ExperimentSettings.ExperimentPath = folderBrowser.SelectedPath;
				}
			}
			catch (Exception ex)
			{
				HandleGeneralError();
			}
		}

		public RelayCommand ApplyToAllAxes { get; set; }

		/// <summary>
		/// Copies the four motion values from the selected entry to every non-group base target.
		/// Each assignment raises PropertyChanged and marks the target as changed. Group targets
		/// still get an empty entry created when missing, but receive no values.
		/// </summary>
		private void ApplyToAllAxesExecute()
		{
			if (_selectedAxisMotionParams != null)
			{
                AxisMotionParams motionParams;
				foreach (TargetModel target in Model.ExperimentSettings.BaseTargets)
				{
					// Missing entries are created and subscribed first, so later edits to them are
					// tracked the same way as entries made by AddTargetMotionParams.
					if (!Model.ExperimentSettings.AxesMotionParamsDic.ContainsKey(target))
					{
						Model.ExperimentSettings.AxesMotionParamsDic[target] = new AxisMotionParams();
						Model.ExperimentSettings.AxesMotionParamsDic[target].PropertyChanged +=
							axisMotionParams_PropertyChanged;
					}

					if (target.TargetType != TargetType.Group)
					{
					    motionParams = Model.ExperimentSettings.AxesMotionParamsDic[target];
					    motionParams.Acceleration = _selectedAxisMotionParams.Acceleration;
					    motionParams.Deceleration = _selectedAxisMotionParams.Deceleration;
					    motionParams.Velocity = _selectedAxisMotionParams.Velocity;
					    motionParams.Jerk = _selectedAxisMotionParams.Jerk;
					}
				}
			}
		}

		/// <summary>
		/// The short-circuit reads SelectedTargetMotionParams only when an entry is selected, which
		/// SetMotionParametersByAxis only produces for a non-null target.
		/// </summary>
		public bool ApplyToAllAxesCanExecute()
		{
			return SelectedAxisMotionParams != null && (SelectedTargetMotionParams.TargetType != TargetType.Group);
		}

		public RelayCommand GetMotionParamsFromDriveCommand { get; set; }

		/// <summary>
		/// Reads live drive values only from a connected single-axis target. Velocity comes from
		/// PTPProfilerSpeed and Jerk from SmoothFactor, the same mapping AddTargetMotionParams
		/// uses.
		/// </summary>
		private void GetMotionParamsFromDriveExecute()
		{
			SingleAxisTargetModel target = SelectedTargetMotionParams as SingleAxisTargetModel;
			if (target != null && target.Connected)
			{
				SelectedAxisMotionParams.Acceleration = target.Acceleration;
				SelectedAxisMotionParams.Deceleration = target.Deceleration;
				SelectedAxisMotionParams.Velocity = target.PTPProfilerSpeed;
				SelectedAxisMotionParams.Jerk = target.SmoothFactor;
			}
		}

		/// <summary>
		/// Enabled only when an entry is selected and the target is a connected
		/// SingleAxisTargetModel.
		/// </summary>
		public bool GetMotionParamsFromDriveCanExecute()
		{
			return (SelectedAxisMotionParams != null)
				   && (SelectedTargetMotionParams.Connected) && (SelectedTargetMotionParams is SingleAxisTargetModel);
		}

		public ICommand ExperimentStartCommand
		{
			get { return experimentStartCommand; }
		}

		public ICommand ExperimentPauseCommand
		{
			get { return experimentPauseCommand; }
		}

		public ICommand ExperimentSmoothStopCommand
		{
			get { return experimentSmoothStopCommand; }
		}

		public ICommand ExperimentStopCommand
		{
			get { return experimentStopCommand; }
		}

		/// <summary>
		/// Re-queries the step editing, undo and clipboard commands. Model_StateChanged calls it so
		/// that the running checks in their CanExecute methods take effect. The experiment commands
		/// and motion commands are not included.
		/// </summary>
		protected void RaiseCanExecute()
		{
			MoveUpExpStepsCommand.RaiseCanExecuteChanged();
			MoveDownExpStepsCommand.RaiseCanExecuteChanged();
			AddExpStepCommand.RaiseCanExecuteChanged();
			InsertExpStepCommand.RaiseCanExecuteChanged();
			DeleteCommand.RaiseCanExecuteChanged();
			DeleteAllCommand.RaiseCanExecuteChanged();
			UndoCommand.RaiseCanExecuteChanged();
			RedoCommand.RaiseCanExecuteChanged();
			CutRowsCommand.RaiseCanExecuteChanged();
			CopyRowsCommand.RaiseCanExecuteChanged();
			PasteRowsCommand.RaiseCanExecuteChanged();
		}

		public RelayCommand MoveUpExpStepsCommand { get; set; }

		/// <summary>
		/// Errors are caught here and passed to HandleGeneralError, so a failed move does not
		/// propagate to the command.
		/// </summary>
		private void MoveUpExpStepsExecute()
		{
			try
			{
				MoveItems(Direction.Up);
			}
			catch (Exception ex)
			{
				HandleGeneralError();
			}
		}

		/// <summary>
		/// Stores the result in RibbonMetadata as a side effect. Any exception disables the command
		/// instead of propagating.
		/// </summary>
		private bool MoveUpExpStepsCanExecute()
		{
			try
			{
				RibbonMetadata.CanExecMoveUp = CanExecMoveItems(Direction.Up);
				return RibbonMetadata.CanExecMoveUp;
			}
			catch
			{
				return false;
			}
		}

		public RelayCommand MoveDownExpStepsCommand { get; set; }

		private void MoveDownExpStepsExecute()
		{
			try
			{
				MoveItems(Direction.Down);
			}
			catch (Exception ex)
			{
				HandleGeneralError();
			}
		}

		private bool MoveDownExpStepsCanExecute()
		{
			try
			{
				RibbonMetadata.CanExecMoveDown = CanExecMoveItems(Direction.Down);
				return RibbonMetadata.CanExecMoveDown;
			}
			catch
			{
				return false;
			}
		}

		public RelayCommand AddExpStepCommand { get; private set; }
		/// <summary>
		/// Implemented by the subclass. Enabled by AddCommandCanExecute, which InsertExpStepCommand
		/// also uses.
		/// </summary>
		protected abstract void AddExpStepCommandExecute();

		private bool AddCommandCanExecute()
		{
			return Model != null && !IsExperimentRunning && !ResultsTabSelected;
		}

		public RelayCommand InsertExpStepCommand { get; private set; }
		protected abstract void InsertExpStepCommandExecute();

		public RelayCommand DeleteCommand { get; private set; }
		protected abstract void DeleteCommandExecute();

		/// <summary>
		/// Requires a model, no running experiment, no results tab, at least one step and at least
		/// one selected row. Cut and copy reuse it, so copying is bound by the same conditions as
		/// deleting.
		/// </summary>
		private bool DeleteCanExecute()
		{
			bool result = false;
			if (Model != null && !IsExperimentRunning && !ResultsTabSelected)
			{
				IList<ExpStepModel> steps = Model.ExperimentSettings.ExperimentSteps;
				result = steps != null && steps.Count > 0 && SelectedExpStepRows != null && SelectedExpStepRows.Count > 0;
			}

			RibbonMetadata.CanExecDelete = result;
			return result;
		}

		public RelayCommand DeleteAllCommand { get; private set; }

		protected abstract void DeleteAllCommandExecute();

		/// <summary>
		/// Requires at least one step. The result is also stored in
		/// RibbonMetadata.CanExecDeleteAll.
		/// </summary>
		protected bool DeleteAllCanExecute()
		{
			bool result = false;
			if (Model != null && !IsExperimentRunning && !ResultsTabSelected)
			{
				IList<ExpStepModel> steps = Model.ExperimentSettings.ExperimentSteps;
				result = steps != null && steps.Count > 0;
			}

			RibbonMetadata.CanExecDeleteAll = result;
			return result;
		}

		public RelayCommand UndoCommand { get; private set; }

		/// <summary>
		/// The flag wraps Undo so that value-change events raised while old values are restored do
		/// not push new undo entries.
		/// </summary>
		private void UndoCommandExecute()
		{
			UndoRedoInProgress = true;
			UndoManager.Undo(Model.ExperimentSettings.ExperimentSteps);
			UndoRedoInProgress = false;
		}

		private bool UndoCommandCanExecute()
		{
			return !IsExperimentRunning && !ResultsTabSelected && UndoManager.CanUndo;
		}

		public RelayCommand RedoCommand { get; private set; }

		/// <summary>
		/// Same guard as undo, for the redo direction.
		/// </summary>
		private void RedoCommandExecute()
		{
			UndoRedoInProgress = true;
			UndoManager.Redo(Model.ExperimentSettings.ExperimentSteps);
			UndoRedoInProgress = false;
		}

		private bool RedoCommandCanExecute()
		{
			return !IsExperimentRunning && !ResultsTabSelected && UndoManager.CanRedo;
		}

		public RelayCommand CutRowsCommand { get; set; }

		/// <summary>
		/// The copy runs first, while the rows are still selected. The subclass delete then removes
		/// those same rows.
		/// </summary>
		private void CutRowsCommandExecute()
		{
			CopyRowsCommandExecute();
			DeleteCommandExecute();
		}
		private bool CutRowsCommandCanExecute()
		{
			return DeleteCanExecute();
		}

		public RelayCommand CopyRowsCommand { get; set; }

		/// <summary>
		/// Rows are written in the order they appear in the selection collection, not in list
		/// order. Each row is one line, with columns laid out by FlatBaseTargetsView, and the text
		/// goes to the Windows Forms clipboard.
		/// </summary>
		private void CopyRowsCommandExecute()
		{
			StringBuilder builder = new StringBuilder();
			foreach (ExpStepModel step in SelectedExpStepRows)
			{
				builder.AppendLine(step.ParseToClipboardText(Model.ExperimentSettings.FlatBaseTargetsView));
			}
			System.Windows.Forms.Clipboard.SetText(builder.ToString());
		}

		private bool CopyRowsCommandCanExecute()
		{
			return DeleteCanExecute();
		}

		public RelayCommand PasteRowsCommand { get; set; }

		/// <summary>
		/// Each clipboard line is parsed into a new step, and the steps are inserted as a
		/// consecutive block. Lines that fail ParseFromClipboardText are skipped. The inserted
		/// steps become the new selection and are recorded as a single AddRowsUndoableAction, so
		/// one undo removes the whole paste.
		/// </summary>
		private void PasteRowsCommandExecute()
		{
			string rowSuffix = Environment.NewLine;
			string copiedText = System.Windows.Forms.Clipboard.GetText();
			// remove the last end of line in the text.
			if (copiedText.EndsWith(rowSuffix))
			{
				// Drops the last two characters, which are the two characters of
				// Environment.NewLine on Windows.
				copiedText = copiedText.Remove(copiedText.Count() - 2);
			}

			// Empty entries are kept here, although each one simply fails to parse and is skipped.
			string[] rows = copiedText.Split(new[] { rowSuffix }, StringSplitOptions.None);

			// get the insert index, before the last selected row, or at the end if none is selected
			int insertIndex = 0;
			if (SelectedExpStepRows.Count == 0)
			{
				insertIndex = Model.ExperimentSettings.ExperimentSteps.Count;

			}
			else
			{
				// Index is 1-based, as FixExperimentRowsIndexCount sets it. If the rows with Index
				// 2 and 5 are selected, the maximum is 5 and insertIndex is 4, which is that row's
				// list position, so the pasted block pushes row 5 down.
				insertIndex = SelectedExpStepRows.Max(x => x.Index) - 1;
			}
			// Cleared so that after the loop the selection holds exactly the pasted steps, which
			// the undo action receives as a list copy.
			SelectedExpStepRows.Clear();
			ExpStepModel step;
			foreach (string rowText in rows)
			{
				step = new ExpStepModel();
				if (step.ParseFromClipboardText(rowText, Model.ExperimentSettings.FlatBaseTargetsView))
				{
					// Each insert raises CollectionChanged on ExperimentSteps. That subscribes the
					// step's handlers, renumbers Index and marks the target as changed.
					Model.ExperimentSettings.ExperimentSteps.Insert(insertIndex++, step);
					SelectedExpStepRows.Add(step);
				}
			}

			UndoManager.AddUndoCommand(new AddRowsUndoableAction(SelectedExpStepRows.ToList()));
		}

		/// <summary>
		/// Reads the clipboard on every query. Paste is offered only when the first non-empty line
		/// has at least two tab-separated columns and its first column is exactly "Experiment
		/// Step:".
		/// </summary>
		private bool PasteRowsCommandCanExecute()
		{
			if (Model == null || IsExperimentRunning || ResultsTabSelected)
			{
				return false;
			}
			string rowSuffix = Environment.NewLine;
			string copiedText = System.Windows.Forms.Clipboard.GetText();


			// remove the last end of line in the text.
			if (copiedText.EndsWith(rowSuffix))
			{
				copiedText = copiedText.Remove(copiedText.Count() - 2);
			}


			string[] rows = copiedText.Split(new[] { rowSuffix }, StringSplitOptions.RemoveEmptyEntries);
			if (rows.Length > 0)
			{
				string[] firstRowColumns = rows[0].Split('\t');
				if (firstRowColumns.Length > 1 && firstRowColumns[0] == "Experiment Step:")
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Stores the not-running result in RibbonMetadata.IsModelAssigned as well as returning it.
		/// </summary>
		protected bool GeneralCommandCanExecute()
		{
			bool result = !IsExperimentRunning;
			RibbonMetadata.IsModelAssigned = result;

			return result;
		}

		/// <summary>
		/// Locks the current model, stores the pair under the selected target, and swaps Model,
		/// which rewires handlers. It then ensures the VM has a settings file name and reloads base
		/// targets with keepSelection true. With no selection the pair is not cached, but it still
		/// becomes the active model.
		/// </summary>
		public void SetModel(ExperimentTarget experimentTarget)
		{
			LockModel(Model, true);
			
			if (SelectedTarget != null)
			{
				ExperimentModelForTargets[SelectedTarget] = experimentTarget;
			}

			Model = experimentTarget.Model;
			ChangeFileName(experimentTarget.VM);

			RefreshBaseTargets(true);
		}

		/// <summary>
		/// Does nothing unless the selected target has a cached VM. PropertyChangedHandler and the
		/// collection handlers call it with true.
		/// </summary>
		public void UpdateHasChanges(bool hasChanges)
		{
			if (SelectedTarget != null && SelectedTargetVM != null)
			{
				SelectedTargetVM.HasChanges = hasChanges;
			}
		}

		/// <summary>
		/// Applies the path to the selected target's own file model. It has no effect when no VM is
		/// cached.
		/// </summary>
		public void ResetFilePath(string fileName, string filePath, bool isSaved)
		{
			if (SelectedTarget != null && SelectedTargetVM != null)
			{
				ResetFilePath(fileName, filePath, isSaved, SelectedTargetVM.SettingsFilePathModel);
			}
		}
		
		#region Settings commends buttons
		
		/// <summary>
		/// Updates the file model and the shared LoadSavePath, refreshes the title text and
		/// tooltip, and persists the full path under the target's name. A saved file clears
		/// HasChanges and an unsaved one sets it. SelectedTarget is read for its Name, so a target
		/// must be selected.
		/// </summary>
		public void ResetFilePath(string fileName, string filePath, bool isSaved, FilePathModel filePathModel)
		{
			filePathModel.FilePath = filePath;
			filePathModel.FileName = fileName;
			filePathModel.IsSaved = isSaved;
			SettingsModel.LoadSavePath = filePath;

			RefreshExtraInfo();
			ExtraInfoTooltip = filePathModel.FullPath;
			UpdateFilePathInSettings(SelectedTarget.Name, filePathModel.FullPath);
			UpdateHasChanges(!isSaved);
		}

		#endregion

		#endregion

		#region Public Methods

		/// <summary>
		/// Merges the flattened form of the given targets into the model's flat list. An existing
		/// entry, matched by Target.Equals, is updated in place and the view is refreshed. An
		/// unmatched entry is appended. This is used for additions, IsMcs toggles and re-syncing
		/// after a reload.
		/// </summary>
		public void AddFlatBaseTargets(IList baseTargets, ExperimentBaseModel model)
		{
			if (baseTargets != null)
			{
				ObservableCollection<ExperimentBaseTarget> list = model.ExperimentSettings.FlatBaseTargets;
				IList<ExperimentBaseTarget> newTargetsList = GetFlatTargetsByTargets(baseTargets);
				foreach (ExperimentBaseTarget newTarget in newTargetsList)
				{
					ExperimentBaseTarget target = list.FirstOrDefault(_target => _target.Target.Equals(newTarget.Target));
					if (target != null)
					{
						// The reference check catches an entry whose target is Equals-equal but is
						// another object, such as one left over from before AvailableTargets was
						// rebuilt. The entry is then repointed at the current instance.
						if (target.ParentGroup != newTarget.ParentGroup ||
						    !ReferenceEquals(target.Target, newTarget.Target) ||
						    target.KinematicName != newTarget.KinematicName)
						{
							target.ParentGroup = newTarget.ParentGroup;
							target.Target = newTarget.Target;
							target.KinematicName = newTarget.KinematicName;
							model.ExperimentSettings.FlatBaseTargetsView.Refresh();
						}
					}
					else
					{
						list.Add(newTarget);
					}
				}
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Numbers the steps 1, 2, 3 in list order. PasteRowsCommandExecute converts these numbers
		/// back to list positions by subtracting one.
		/// </summary>
		private void FixExperimentRowsIndexCount()
		{
			int index = 0;
			foreach (ExpStepModel row in Model.ExperimentSettings.ExperimentSteps)
			{
				row.Index = ++index;
			}
		}

		/// <summary>
		/// The messenger may deliver this event off the UI thread, so the reload is queued on the
		/// dispatcher. It only runs while the tool is visible and NeedRefreshAfterTargetConnected
		/// accepts the target.
		/// </summary>
		private void ConnectTargetEnded(ConnectActionEndedEventData args)
		{
			if (Visible && NeedRefreshAfterTargetConnected(args.Target))
			{
				System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)delegate
				{
					IsRefreshingCurrentSettings = true;
					RefreshBaseTargets(true);
					IsRefreshingCurrentSettings = false;
				});
			}
		}

		/// <summary>
		/// InitExperimentCommands must assign all four experiment command fields with
		/// ExperimentToolCommand instances before the casts below. Otherwise a cast yields null,
		/// the assignment throws, and the constructor's catch handles it.
		/// </summary>
		private void InitCommands()
		{
			ExperimentPathBrowses = new RelayCommand(ExperimentPathBrowseExecute);
			ApplyToAllAxes = new RelayCommand(ApplyToAllAxesExecute, ApplyToAllAxesCanExecute);
			GetMotionParamsFromDriveCommand = new RelayCommand(GetMotionParamsFromDriveExecute, GetMotionParamsFromDriveCanExecute);
			InitExperimentCommands();
			(experimentStartCommand as ExperimentToolCommand).ToolModel = this;
			(experimentPauseCommand as ExperimentToolCommand).ToolModel = this;
			(experimentSmoothStopCommand as ExperimentToolCommand).ToolModel = this;
			(experimentStopCommand as ExperimentToolCommand).ToolModel = this;

			MoveUpExpStepsCommand = new RelayCommand(MoveUpExpStepsExecute, MoveUpExpStepsCanExecute);
			MoveDownExpStepsCommand = new RelayCommand(MoveDownExpStepsExecute, MoveDownExpStepsCanExecute);
			AddExpStepCommand = new RelayCommand(AddExpStepCommandExecute, AddCommandCanExecute);
			InsertExpStepCommand = new RelayCommand(InsertExpStepCommandExecute, AddCommandCanExecute);
			DeleteCommand = new RelayCommand(DeleteCommandExecute, DeleteCanExecute);
			DeleteAllCommand = new RelayCommand(DeleteAllCommandExecute, DeleteAllCanExecute);
			UndoCommand = new RelayCommand(UndoCommandExecute, UndoCommandCanExecute);
			RedoCommand = new RelayCommand(RedoCommandExecute, RedoCommandCanExecute);
			CutRowsCommand = new RelayCommand(CutRowsCommandExecute, CutRowsCommandCanExecute);
			CopyRowsCommand = new RelayCommand(CopyRowsCommandExecute, CopyRowsCommandCanExecute);
			PasteRowsCommand = new RelayCommand(PasteRowsCommandExecute, PasteRowsCommandCanExecute);
		}

		/// <summary>
		/// Starts the polling thread with the current positions object. RefreshAxesPositions later
		/// replaces the object the thread reads.
		/// </summary>
		private void InitReadAxesPositionsThread()
		{
			readAxesPositionsThread = new ReadAxisPositionsThread();
			readAxesPositionsThread.ExperimentAxesPositions = ExperimentAxesPositions;
			readAxesPositionsThread.FirstRun();
		}

		/// <summary>
		/// Looks up the entry for the motion-parameter target, or null when there is none. When the
		/// selection goes from no entry to an entry, each zero value is set to 1 and back to 0, so
		/// the property raises change notifications. Because the entry is normally subscribed,
		/// those notifications also mark the target as changed. Jerk is left alone for single-axis
		/// targets.
		/// </summary>
		private void SetMotionParametersByAxis()
		{
			AxisMotionParams axisMotionParams = null;
			if (SelectedTargetMotionParams != null && Model != null && Model.ExperimentSettings != null &&
			    Model.ExperimentSettings.AxesMotionParamsDic.ContainsKey(SelectedTargetMotionParams))
			{
				axisMotionParams = Model.ExperimentSettings.AxesMotionParamsDic[SelectedTargetMotionParams];
			}

			AxisMotionParams oldParams = SelectedAxisMotionParams;
			SelectedAxisMotionParams = axisMotionParams;

			// SelectedAxisMotionParams are initialize to 0 for the first time
			if (SelectedAxisMotionParams != null && oldParams == null)
			{
				if (SelectedAxisMotionParams.Acceleration == 0)
				{
					SelectedAxisMotionParams.Acceleration = 1;
					SelectedAxisMotionParams.Acceleration = 0;
				}
				if (SelectedAxisMotionParams.Deceleration == 0)
				{
					SelectedAxisMotionParams.Deceleration = 1;
					SelectedAxisMotionParams.Deceleration = 0;
				}
				if (SelectedAxisMotionParams.Velocity == 0)
				{
					SelectedAxisMotionParams.Velocity = 1;
					SelectedAxisMotionParams.Velocity = 0;
				}
				if (!(SelectedTargetMotionParams is SingleAxisTargetModel) && SelectedAxisMotionParams.Jerk == 0)
				{
					SelectedAxisMotionParams.Jerk = 1;
					SelectedAxisMotionParams.Jerk = 0;
				}
			}
		}

		/// <summary>
		/// The copy is shallow. Children and Target are shared with the source node, and Enabled is
		/// forced to true.
		/// </summary>
		private WorkspaceTreeNodeModel CloneWorkspaceTreeNodeModel(WorkspaceTreeNodeModel node)
		{

				WorkspaceTreeNodeModel result = new WorkspaceTreeNodeModel();
				result.Children = node.Children;
				result.ImageIndex = node.ImageIndex;
				result.NodeType = node.NodeType;
				result.Target = node.Target;
				result.Text = node.Text;
				result.Enabled = true;

				return result;
			
		}

		/// <summary>
		/// CollectionUtils moves the selected steps one place and returns the index moves made,
		/// which are recorded as a single undoable action.
		/// </summary>
		private void MoveItems(Direction direction)
		{
			IList<ItemMoveIndexes> recentMoves =
				CollectionUtils.MoveItems(Model.ExperimentSettings.ExperimentSteps, SelectedExpStepRows, direction);
			MoveRowsUndoableAction undoableAction = new MoveRowsUndoableAction(recentMoves);
			UndoManager.AddUndoCommand(undoableAction);
		}

		/// <summary>
		/// Moving is refused when the first step (for up) or the last step (for down) is selected,
		/// so a block already at the edge cannot move. With five steps and rows 1 and 3 selected,
		/// up is disabled and down is enabled.
		/// </summary>
		private bool CanExecMoveItems(Direction direction)
		{
			bool result = false;
			if (Model != null && !IsExperimentRunning && !ResultsTabSelected)
			{
				IList<ExpStepModel> steps = Model.ExperimentSettings.ExperimentSteps;
				if (steps != null && steps.Count > 0 && SelectedExpStepRows != null && SelectedExpStepRows.Count > 0)
				{
					ExpStepModel firstOrLastStep = direction == Direction.Up ? steps.FirstOrDefault() : steps.LastOrDefault();
					bool isSelectedStep = SelectedExpStepRows.Contains(firstOrLastStep);
					if (!isSelectedStep)
					{
						result = true;
					}
				}
			}

			return result;
		}



		/// <summary>
		/// Detaches the disconnect guard from the previous target. For the current target, it
		/// reuses the cached pair, loads a model from settings, or creates an empty one, then
		/// activates it through SetModel. A loaded model is cached immediately with its file path
		/// and counts as unchanged. A created model is cached by SetModel. With no selection, a
		/// fresh model is activated without caching.
		/// </summary>
		private void TargetChanged(TargetModel oldTarget = null)
		{
			if (oldTarget != null)
			{
				UnregisterTargetEvents(oldTarget);
			}

			if (SelectedTarget != null)
			{
				bool hasChanges = true;
				ExperimentTarget experimentTarget = null;
				if (ExperimentModelForTargets.ContainsKey(SelectedTarget))
				{
					experimentTarget = ExperimentModelForTargets[SelectedTarget];
					hasChanges = experimentTarget.VM.HasChanges;
				}
				else
				{
					// The base implementation returns null, so only subclasses that load settings
					// take the loaded branch.
					ExperimentBaseModel newModel = LoadExperimentSettings();
					if (newModel == null)
					{
						newModel = CreateModel();
						experimentTarget = new ExperimentTarget(newModel);
						hasChanges = false;
					}
					else
					{
						experimentTarget = new ExperimentTarget(newModel);
						string filePath = GetFilePathByTarget(SelectedTarget.Name);
						if (!string.IsNullOrEmpty(filePath))
						{
							experimentTarget.VM.SettingsFilePathModel = new FilePathModel {FilePath = filePath};
						}
						ExperimentModelForTargets[SelectedTarget] = experimentTarget;
						ResetFilePath(Path.GetFileName(filePath), Path.GetDirectoryName(filePath), true, experimentTarget.VM.SettingsFilePathModel);

						// FillAvailableTargets runs between these two calls while the currently
						// active model is locked. The base LockModel does nothing.
						LockModel(Model, true);
						
						FillAvailableTargets();

						LockModel(Model, false);
						

						// Runs after AvailableTargets is filled, because flattening resolves group
						// axes by name against that list.
						AddFlatBaseTargets(newModel.ExperimentSettings.BaseTargets, newModel);

						hasChanges = false;
					}
				}
				SetModel(experimentTarget);
				// A cached pair keeps its own HasChanges flag. Loaded and newly created models
				// start unchanged.
				UpdateHasChanges(hasChanges);
				RegisterSelectedTargetEvents();
			}
			else
			{
				SetModel(new ExperimentTarget(CreateModel()));
			}
		}

		/// <summary>
		/// Groups expand to one entry per axis that resolves by name to a GMASNetworkTargetModel in
		/// AvailableTargets. Each entry carries the group name, and when the group's motion
		/// parameters have IsMcs set, it also gets a kinematic name taken by position. With axes X
		/// and Y both resolvable and IsMcs on, they get the names for index 0 and 1. Unresolved
		/// axes do not advance the index.
		/// </summary>
		private IList<ExperimentBaseTarget> GetFlatTargetsByTargets(IList baseTargets)
		{
			IList<ExperimentBaseTarget> result = new List<ExperimentBaseTarget>();
			if (baseTargets != null)
			{
				foreach (ITargetModel baseTarget in baseTargets)
				{
					if (baseTarget.TargetType == TargetType.Group)
					{
						GMASGroupTargetModel group = baseTarget as GMASGroupTargetModel;
						if (group != null)
						{
							bool isMcs = false;
							if (Model.ExperimentSettings.AxesMotionParamsDic.ContainsKey(group))
							{
								isMcs = Model.ExperimentSettings.AxesMotionParamsDic[group].IsMcs;
							}
							int index = 0;
							foreach (KeyValuePair<string, GMASGroupsReferenceTargetModel> axis in group.Axes)
							{
								string axisName = axis.Key;
								ITargetModel target =
									AvailableTargets.FirstOrDefault(_target => _target.Name == axisName);
								if (target != null)
								{
									GMASNetworkTargetModel networkTarget = target as GMASNetworkTargetModel;
									if (networkTarget != null)
									{
										string kinematicName = null;
										if (isMcs)
										{
											kinematicName = KinematicNamesHelper.Instance.GetKinematicNameByIndex(index);
										}

										result.Add(new ExperimentBaseTarget(networkTarget, group.Name)
										{
											KinematicName = kinematicName
										});
										++index;
									}
								}
							}
						}
					}
					else
					{
						// The target is cast with as, so an ITargetModel that is not a TargetModel
						// produces an entry with a null target.
						result.Add(new ExperimentBaseTarget(baseTarget as TargetModel));
					}
				}

				// Duplicates are removed using ExperimentBaseTarget's own equality, for example an
				// axis reached through two groups.
				result = result.Distinct().ToList();
			}
			return result;
		}

		/// <summary>
		/// Does nothing while a group is being added. Otherwise each flattened target's matching
		/// entry, found by Equals, is removed from the flat list.
		/// </summary>
		private void RemoveFlatBaseTargets(IList baseTargets)
		{
			if (baseTargets != null && !_isGroupAddingToBaseTarget)
			{
				ObservableCollection<ExperimentBaseTarget> list = Model.ExperimentSettings.FlatBaseTargets;
				IList<ExperimentBaseTarget> targetsToRemove = GetFlatTargetsByTargets(baseTargets);
				foreach (ExperimentBaseTarget networkTarget in targetsToRemove)
				{
					ExperimentBaseTarget target = list.FirstOrDefault(
						baseNetworkTarget => baseNetworkTarget.Equals(networkTarget));
					if (target != null)
					{
						list.Remove(target);
					}
				}
			}
		}

		/// <summary>
		/// Only Remove, Reset and Add are handled. Replace and Move events, such as the
		/// replacements made by UpdateUsedTargets, leave the flat list untouched.
		/// </summary>
		private void FillFlatBaseTargets(NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				RemoveFlatBaseTargets(e.OldItems);
			}
			else if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				Model.ExperimentSettings.FlatBaseTargets.Clear();
			}
			else if (e.Action == NotifyCollectionChangedAction.Add)
			{
				AddFlatBaseTargets(e.NewItems, Model);
			}
		}

		/// <summary>
		/// Returns true when the caller must block its action. If the user answers Yes, the stop
		/// command runs and the calling thread polls for up to 200 × 100 ms, about 20 s, and the
		/// result stays false. If the user answers No, the result is true while the experiment is
		/// still running.
		/// </summary>
		private bool CheckIfExperimentRunning()
		{
			bool result = false;
			if (Model != null && Model.ExperimentProcess != null && IsExperimentRunning)
			{
				if (MessagePanel.ShowWarningMessagePanel(Resources.ExperimentInProgressCaption,
														 Resources.ExperimentInProgress,
														 MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					if (IsExperimentRunning)
					{
						experimentStopCommand.Execute(null);
						for (int ddd = 0; ddd < 200 && IsExperimentRunning; ++ddd)
						{
							Thread.Sleep(100);
						}
					}
				}
				else
				{
					result = IsExperimentRunning;
				}
			}

			return result;
		}

		/// <summary>
		/// Runs only during a settings refresh. Groups are ordered by axis count, largest first,
		/// then by name. Each group still in the list removes every other group that shares an axis
		/// name from BaseTargets. With G1{X,Y,Z}, G2{X} and G3{W}, G2 is removed. The method
		/// returns false whenever something was removed, which makes RefreshBaseTargets show an
		/// error.
		/// </summary>
		private bool CheckGroupsInBaseTarget()
		{
			//NOTE: This part of the code fix user mistake, 
			//Should be used only automatically and never from the UI
			
			if (IsRefreshingCurrentSettings && Model != null)
			{
				IEnumerable<ITargetModel> groups =
					Model.ExperimentSettings.BaseTargets.Where(x => x as GMASGroupTargetModel != null);
				if (groups != null)
				{
					bool result = false;
					List<ITargetModel> groupList =
						groups.OrderByDescending(x => (x as GMASGroupTargetModel).Axes.Count).ThenBy(x => x.Name).ToList();
					// Iterates over a copy because groupList shrinks inside the loop. The Contains
					// check skips groups that an earlier, larger group has already removed.
					foreach (GMASGroupTargetModel group in groupList.ToList())
					{
						if (groupList.Contains(group))
						{
							IEnumerable<ITargetModel> overlappingGroups = groupList.Where(g => !g.Equals(group) &&
								(g as GMASGroupTargetModel).Axes.Any(
									a => group.Axes.Any(a1 => a1.Key.Equals(a.Key))));

							if (overlappingGroups != null && overlappingGroups.Count() > 0)
							{
								CollectionUtils.RemoveRange(Model.ExperimentSettings.BaseTargets, overlappingGroups.ToList());
								CollectionUtils.RemoveRange(groupList, overlappingGroups.ToList());
								result = true;
							}
						}
					}
					return !result;
				}
			}

			return true;
		}

		/// <summary>
		/// Mirrors RegisterExperimentSteps exactly, so both have to be changed together to keep the
		/// subscriptions balanced.
		/// </summary>
		private void UnregisterExperimentSteps(IList experimentSteps)
		{
			foreach (ExpStepModel expStep in experimentSteps)
			{
				expStep.PropertyChanged -= PropertyChangedHandler;
				expStep.StepValueChanged -= StepValueChangedHandler;
				if (expStep.Values != null)
				{
					expStep.Values.CollectionChanged -= Values_CollectionChanged;
					foreach (DoubleValue value in expStep.Values.Values)
					{
						value.PropertyChanged -= PropertyChangedHandler;
					}
				}
			}
		}

		/// <summary>
		/// Subscribes to step property changes and value changes (for undo), to changes of the
		/// Values collection, and to each DoubleValue. Any edit therefore reaches UpdateHasChanges.
		/// </summary>
		private void RegisterExperimentSteps(IList experimentSteps)
		{
			foreach (ExpStepModel expStep in experimentSteps)
			{
				expStep.PropertyChanged += PropertyChangedHandler;
				expStep.StepValueChanged += StepValueChangedHandler;
				if (expStep.Values != null)
				{
					expStep.Values.CollectionChanged += Values_CollectionChanged;
					foreach (DoubleValue value in expStep.Values.Values)
					{
						value.PropertyChanged += PropertyChangedHandler;
					}
				}
			}
		}

		/// <summary>
		/// Records the previous value so that undo can restore it. Nothing is recorded while undo
		/// or redo is replaying.
		/// </summary>
		private void StepValueChangedHandler(object sender, StepValueChangedEventArgs e)
		{
			if (!UndoRedoInProgress)
			{
				UndoManager.AddUndoCommand(
					new SetPositionValueUndoableAction(sender as ExpStepModel, e.BaseTarget, e.OldValue));
			}
		}

		/// <summary>
		/// Items in this collection's change events are KeyValuePair&lt;object, DoubleValue&gt;.
		/// Values that are added or removed later gain or lose the change handler here.
		/// </summary>
		private void Values_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
			{
				foreach (KeyValuePair<object, DoubleValue> element in e.OldItems)
				{
					element.Value.PropertyChanged -= PropertyChangedHandler;
				}
			}
			if (e.NewItems != null)
			{
				foreach (KeyValuePair<object, DoubleValue> element in e.NewItems)
				{
					element.Value.PropertyChanged += PropertyChangedHandler;
				}
			}
		}



		/// <summary>
		/// Every tracked change marks the selected target as having unsaved changes. Nothing is
		/// ever reset to false here.
		/// </summary>
		protected void PropertyChangedHandler(object sender, PropertyChangedEventArgs e)
		{
			UpdateHasChanges(true);
		}

		/// <summary>
		/// Finds the tree node of the group's axis and sets its checkbox with the checked handler
		/// detached, so OnCheckNode is not re-entered. The handler is reattached only when
		/// registerCheckedEvent is true. A marked axis is disabled, and so is every other group
		/// node that shares it, which keeps two overlapping groups from being checked at once.
		/// </summary>
		private void MarkGroupAxis(TreeNodeModel groupNode, IList<TreeNodeModel> otherGroupsNodes,
								   GMASGroupsReferenceTargetModel axis, bool isMarked, bool registerCheckedEvent)
		{

			TreeNodeModel node = GetCompatibleNetworkNode(groupNode, axis.Name);
			if (node != null)
			{
				if (!UndoRedoInProgress && node.IsChecked != isMarked)
				{
					node.TreeNodeCheckedEvent -= TreeNode_TreeNodeCheckedEvent;
					node.IsChecked = isMarked;
					if (registerCheckedEvent)
					{
						node.TreeNodeCheckedEvent += TreeNode_TreeNodeCheckedEvent;
					}

				}
				// Runs even during undo or redo, so Enabled always follows the marking while
				// IsChecked is left alone.
				node.Enabled = !isMarked;
			}

			if (otherGroupsNodes != null)
			{
				foreach (WorkspaceTreeNodeModel groupNode1 in otherGroupsNodes)
				{
					GMASGroupTargetModel group = groupNode1.Target as GMASGroupTargetModel;
					if (group != null && group.Axes.Values.Any(groupAxis => groupAxis.Name == axis.Name))
					{
						groupNode1.Enabled = !isMarked;
					}
				}
			}
		}

		/// <summary>
		/// GMAS child targets take their values from MotionParameters. Single-axis targets take
		/// live drive values when connected, or zeros when not. Any other target gets no entry. A
		/// new entry is subscribed and stored, and then the selected entry is resolved again.
		/// </summary>
		private void AddTargetMotionParams(TargetModel target)
		{
			AxisMotionParams axisMotionParams = null;
			GMASChildTargetModel gmasTarget = target as GMASChildTargetModel;
			if (gmasTarget != null)
			{
				// Acceleration, deceleration and speed are converted through their string form
				// with the current culture.
				axisMotionParams = new AxisMotionParams
					{
						Acceleration = Convert.ToDouble(gmasTarget.MotionParameters.Acceleration.ToString()),
						Deceleration = Convert.ToDouble(gmasTarget.MotionParameters.Deceleration.ToString()),
						Velocity = Convert.ToDouble(gmasTarget.MotionParameters.Speed.ToString()), 
						Jerk = gmasTarget.MotionParameters.Jerk
					};
			}
			else
			{
				SingleAxisTargetModel motorTarget = target as SingleAxisTargetModel;
				if (motorTarget != null)
				{
					axisMotionParams = new AxisMotionParams();
					if (motorTarget.Connected)
					{
						axisMotionParams.Acceleration = motorTarget.Acceleration;
						axisMotionParams.Deceleration = motorTarget.Deceleration;
						axisMotionParams.Velocity = motorTarget.PTPProfilerSpeed;
						axisMotionParams.Jerk = motorTarget.SmoothFactor;
					}
				}
			}
			if (axisMotionParams != null)
			{
				axisMotionParams.PropertyChanged += axisMotionParams_PropertyChanged;
				Model.ExperimentSettings.AxesMotionParamsDic[target] = axisMotionParams;
			    SetMotionParametersByAxis();
			}
		}

		/// <summary>
		/// This and the following virtual members are no-op or empty defaults that subclasses
		/// override for file storage and loading.
		/// </summary>
		protected virtual void UpdateFilePathInSettings(string targetName, string fullPath)
		{
		}

		protected virtual string GetSettingsNewFileName()
		{
			return null;
		}

		protected virtual string GetSettingsFileSuffix()
		{
			return null;
		}

		protected virtual string GetFilePathByTarget(string targetName)
		{
			return string.Empty;
		}

		protected virtual void SaveExperimentSettings(string targetName)
		{
		}

		protected virtual ExperimentBaseModel LoadExperimentSettings()
		{
			return null;
		}

		/// <summary>
		/// When the VM has no file model yet, a new file name is generated in LoadSavePath using
		/// the running counter, the advanced counter is stored back, and the path is persisted
		/// under the selected target. In every case the title text and tooltip are refreshed.
		/// </summary>
		protected virtual void ChangeFileName(ExperimentTargetVM VM)
		{
			if (VM.SettingsFilePathModel == null)
			{
				HelperFileModel helperFile =
					new HelperFileModel(SettingsModel.LoadSavePath, SettingsModel.LoadSavePath, CounterForFile);

				//В работе нет модели кроме пустой-дефолтной, поэтому ее FilePath равен null
				HelperFiles.NewFile(GetSettingsNewFileName(), GetSettingsFileSuffix(), helperFile);
				VM.SettingsFilePathModel = new FilePathModel {FilePath = helperFile.FilePath};
				VM.SettingsFilePathModel.FileName = helperFile.FileName + GetSettingsFileSuffix();
				//Сохраняем счетчик
				CounterForFile = helperFile.CounterForFolder;
				UpdateFilePathInSettings(SelectedTarget == null ? null : SelectedTarget.Name, VM.SettingsFilePathModel.FullPath);
			}

			RefreshExtraInfo();
			ExtraInfoTooltip = VM.SettingsFilePathModel.FullPath;
		}

		/// <summary>
		/// Keeps the current motion-parameter target while it is still a base target. Otherwise it
		/// switches to the first base target, or to null when there is none, which in turn
		/// re-resolves the selected entry.
		/// </summary>
		protected virtual void SetDefaultAxesMotionParams()
		{
			ObservableCollection<ITargetModel> targets = Model.ExperimentSettings.BaseTargets;
			if (SelectedTargetMotionParams == null || !targets.Contains(SelectedTargetMotionParams))
			{
				SelectedTargetMotionParams = targets.FirstOrDefault() as TargetModel;
			}
		}

		/// <summary>
		/// Moves an entry stored under an old key object that Equals a base target but is not found
		/// by the dictionary lookup. Lookups by the current target object then succeed. Nothing is
		/// done while TreeList is null.
		/// </summary>
		protected void FillAxisTargetMotionParams()
		{
			Dictionary<ITargetModel, AxisMotionParams> axisMotionParams = Model.ExperimentSettings.AxesMotionParamsDic;
			if (TreeList != null)
			{
				foreach (TargetModel target in Model.ExperimentSettings.BaseTargets)
				{
					if (target != null && !axisMotionParams.ContainsKey(target))
					{
						ITargetModel oldTarget =
							axisMotionParams.Keys.FirstOrDefault(x => x.Equals(target));
						if (oldTarget != null)
						{
							axisMotionParams[target] = axisMotionParams[oldTarget];
							axisMotionParams.Remove(oldTarget);
						}
					}
				}
				
				SetMotionParametersByAxis();
			}
		}

		/// <summary>
		/// The clone is made checkable and enabled, and its checked handler is attached before any
		/// initial check is applied.
		/// </summary>
		protected void AddClonedWorkspaceTreeNodeModel(WorkspaceTreeNodeModel node, bool isChecked)
		{
			WorkspaceTreeNodeModel clonedNode = CloneWorkspaceTreeNodeModel(node);
			clonedNode.Enabled = true;
			clonedNode.ShowCheckBoxes = true;
			clonedNode.TreeNodeCheckedEvent += TreeNode_TreeNodeCheckedEvent;
			if (isChecked)
			{
				clonedNode.IsChecked = true;
			}
			TreeList.Add(clonedNode);
		}

		protected virtual void LockModel(ExperimentBaseModel model, bool isLocked)
		{
		}

		/// <summary>
		/// Assigns the four experiment command fields (start, pause, smooth stop, stop).
		/// </summary>
		protected abstract void InitExperimentCommands();

		protected virtual void InitDefaultExperimentPath()
		{
		}

		/// <summary>
		/// Collects the selected controller's children of the two network drive types and groups,
		/// sorted by name. This replaces AvailableTargets with a new collection and does nothing
		/// when nothing is selected.
		/// </summary>
		protected virtual void FillAvailableTargets()
		{
			if (SelectedTarget != null)
			{
				IList<ITargetModel> availableTargets = new List<ITargetModel>();

				TargetModelsCollection children = new TargetModelsCollection();
				MainModel.Instance.Workspace.Targets.GetMaestroChildren(SelectedTarget.Name, ref children);
				foreach (TargetModel target in children)
				{
					if (target.TargetType == TargetType.DriveSimpleIQGMASNetwork ||
					    target.TargetType == TargetType.DriveNGGMASNetwork ||
					    target.TargetType == TargetType.Group)
					{
						availableTargets.Add(target);
					}
				}
				AvailableTargets = new BetterObservableCollection<ITargetModel>(availableTargets.OrderBy(target => target.Name));
			}
		}

		/// <summary>
		/// Each node's Target is cleared before the nodes are removed from the list.
		/// </summary>
		protected void ClearTree()
		{
			foreach (TreeNodeModel nodeModel in TreeList)
			{
				((WorkspaceTreeNodeModel) nodeModel).Target = null;
			}
			TreeList.Clear();
		}

		protected virtual IEnumerable<ITargetModel> GetExperimentTargets()
		{
			if (Model != null && Model.ExperimentSettings != null && Model.ExperimentSettings.BaseTargets != null)
			{
				return Model.ExperimentSettings.BaseTargets;
			}
			return null;
		}

		/// <summary>
		/// Expands group base targets into their network axes, resolved by name in
		/// AvailableTargets, and keeps other targets as they are. After removing duplicates, it
		/// builds one AxisPosition per target and hands the positions to the polling thread.
		/// </summary>
		protected void RefreshAxesPositions()
		{
			IEnumerable<ITargetModel> targetsToRefresh = GetExperimentTargets();
			if (targetsToRefresh == null) return;
			IList<ITargetModel> allTargetsToRefresh = new List<ITargetModel>();

			foreach (var target in targetsToRefresh)
			{
				if (target.TargetType == TargetType.Group)
				{
					GMASGroupTargetModel group = target as GMASGroupTargetModel;
					if (group != null)
					{
						foreach (KeyValuePair<string, GMASGroupsReferenceTargetModel> axis in group.Axes)
						{
							string axisName = axis.Key;
							ITargetModel networkTarget = AvailableTargets.FirstOrDefault(_target => _target.Name == axisName);
							if (networkTarget != null)
							{
								GMASNetworkTargetModel tar = networkTarget as GMASNetworkTargetModel;
								allTargetsToRefresh.Add(tar);
							}
						}
					}
				}
				else
				{
					allTargetsToRefresh.Add(target);
				}
			}
			if (ExperimentAxesPositions != null)
			{
				ExperimentAxesPositions.GmasTarget = SelectedMaestro;
				// The old collection is emptied before it is replaced, so anyone still holding it
				// sees it empty.
				ExperimentAxesPositions.AxesPositions.Clear();
				IEnumerable<AxisPosition> tst = allTargetsToRefresh.Distinct().Select(target => new AxisPosition { Target = target });
				ExperimentAxesPositions.AxesPositions =
				    new ObservableCollection<AxisPosition>(
				        tst);
				readAxesPositionsThread.ExperimentAxesPositions = ExperimentAxesPositions;
			}
		}

		protected virtual void OnNeedRefreshTestsList()
		{
		}

		/// <summary>
		/// Order matters here. Available targets come first, because base target replacement and
		/// flattening resolve against them. Group overlaps are pruned before the tree is built.
		/// Flat entries are re-synced only when keepSelection is true. Motion parameter keys and
		/// axis positions follow, and the overlap error is shown only after everything is
		/// refreshed.
		/// </summary>
		protected virtual void RefreshBaseTargets(bool keepSelection = false)
		{
			FillAvailableTargets();
			
			UpdateUsedTargets();

			bool result = CheckGroupsInBaseTarget();

			InitializeTreeViewModel(keepSelection);
			if (keepSelection)
			{
				RefreshGroupsBaseNetworkTargets();
			}

			FillAxisTargetMotionParams();
			RefreshAxesPositions();

			if (!result)
			{
				ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true,
				                                                  "WrongExperimentConfiguration");
			}
		}

		/// <summary>
		/// Replacement by index raises a Replace change, which FillFlatBaseTargets ignores.
		/// </summary>
		protected virtual void UpdateUsedTargets()
		{
			// keeps track of the used targets from the availabe ones, and replaces them with the availabale equivalents
			for (int i = 0; i < Model.ExperimentSettings.BaseTargets.Count; i++)
			{
				ITargetModel availableTarget =
					AvailableTargets.FirstOrDefault(x => x.Equals(Model.ExperimentSettings.BaseTargets[i]));
				if (availableTarget != null && Model.ExperimentSettings.BaseTargets[i] != availableTarget)
				{
					Model.ExperimentSettings.BaseTargets[i] = availableTarget;
				}
			}
		}

		/// <summary>
		/// Runs only during a settings refresh. It first merges the current base targets into the
		/// flat list and then prunes it. A group-axis entry is dropped when no base group contains
		/// an axis of that name, and otherwise rebound to the equal instance from AvailableTargets.
		/// A standalone entry is dropped when its exact target object is no longer a base target.
		/// </summary>
		protected void RefreshGroupsBaseNetworkTargets()
		{
			if (IsRefreshingCurrentSettings)
			{
				AddFlatBaseTargets(Model.ExperimentSettings.BaseTargets.ToList(), Model);
				
				// Iterates over a copy because entries are removed from the live list inside the
				// loop.
				foreach (ExperimentBaseTarget item in Model.ExperimentSettings.FlatBaseTargets.ToList())
				{
					if (!string.IsNullOrEmpty(item.ParentGroup))
					{
						if (!Model.ExperimentSettings.BaseTargets.Any(
							x => x is GMASGroupTargetModel && (x as GMASGroupTargetModel).Axes.Any(a => a.Key == item.Target.Name)))
						{
							Model.ExperimentSettings.FlatBaseTargets.Remove(item);
						}
						else if (!AvailableTargets.Contains(item.Target))
						{
							ITargetModel target = AvailableTargets.FirstOrDefault(
								x => x.Equals(item.Target));
							if (target != null)
							{
								item.Target = target as GMASNetworkTargetModel;
							}
						}
					}
					else
					{
						if (!Model.ExperimentSettings.BaseTargets.Any(x => x == item.Target))
						{
							Model.ExperimentSettings.FlatBaseTargets.Remove(item);
						}
					}
				}

			}
		}

		protected virtual void InitializeTreeViewModel(bool keepSelection = false)
		{
		}

		protected virtual void FillAllowedTypes()
		{
		}

		/// <summary>
		/// Moves the model-level subscriptions from the old model to the new one. The remove before
		/// each add keeps a reused model from being subscribed twice. Settings and process handlers
		/// are then moved, the default experiment path is applied, and ModelChangedEvent is raised.
		/// </summary>
		protected virtual void OnModelChanged(ExperimentBaseModel oldModel, ExperimentBaseModel newModel)
		{
			ExperimentSettingsModel oldSettings = null;
			ExperimentProcessModel oldExperimentProcess = null;

			if (oldModel != null)
			{
				oldModel.ExperimentSettingsModelChangedEvent -= Model_ExperimentModelChanged;
				oldModel.ExperimentProcessModelChangedEvent -= Model_ExperimentProcessModelChanged;
				oldSettings = oldModel.ExperimentSettings;
				oldExperimentProcess = oldModel.ExperimentProcess;
			}

			if (newModel != null)
			{
				newModel.ExperimentSettingsModelChangedEvent -= Model_ExperimentModelChanged;
				newModel.ExperimentSettingsModelChangedEvent += Model_ExperimentModelChanged;

				newModel.ExperimentProcessModelChangedEvent -= Model_ExperimentProcessModelChanged;
				newModel.ExperimentProcessModelChangedEvent += Model_ExperimentProcessModelChanged;
			}

			OnExperimentSettingsChanged(oldSettings, newModel.ExperimentSettings);
			OnExperimentProcessChanged(oldExperimentProcess, newModel.ExperimentProcess);
			InitDefaultExperimentPath();
			if (ModelChangedEvent != null)
			{
				ModelChangedEvent(this, new ValueChangedEventArgs<ExperimentBaseModel> { OldValue = oldModel });
			}
		}

		/// <summary>
		/// Moves the state and thread-running handlers. These drive RaiseCanExecute, the title text
		/// and the IsExperimentRunning notification.
		/// </summary>
		protected virtual void OnExperimentProcessChanged(ExperimentProcessModel oldExperimentProcess,
														  ExperimentProcessModel newExperimentProcess)
		{
			if (oldExperimentProcess != null)
			{
				oldExperimentProcess.StateChanged -= Model_StateChanged;
				oldExperimentProcess.ThreadRunningChanged -= ExperimentProcess_ThreadRunningChanged;
			}

			if (newExperimentProcess != null)
			{
				newExperimentProcess.StateChanged += Model_StateChanged;
				newExperimentProcess.ThreadRunningChanged += ExperimentProcess_ThreadRunningChanged;
			}
		}

		/// <summary>
		/// Every handler attached to new settings is detached from the old ones, including each
		/// motion parameter entry and each step. RegisterMotionParamsEvents goes through Model,
		/// whose settings are newSettings on both call paths.
		/// </summary>
		protected virtual void OnExperimentSettingsChanged(ExperimentSettingsModel oldSettings,
														   ExperimentSettingsModel newSettings)
		{
			if (oldSettings != null)
			{
				oldSettings.PropertyChanged -= PropertyChangedHandler;
				oldSettings.ExperimentSteps.CollectionChanged -= ExperimentSteps_CollectionChanged;
				if (oldSettings.BaseTargets != null)
				{
					oldSettings.BaseTargets.CollectionChanged -= BaseTargets_CollectionChanged;
				}
				oldSettings.NeedRefreshTestsList -= Model_NeedRefreshTestsList;
				foreach (AxisMotionParams param in oldSettings.AxesMotionParamsDic.Values)
				{
					param.PropertyChanged -= axisMotionParams_PropertyChanged;
				}
				if (oldSettings.ExperimentSteps != null)
				{
					UnregisterExperimentSteps(oldSettings.ExperimentSteps);
				}
			}

			if (newSettings != null)
			{
				newSettings.PropertyChanged += PropertyChangedHandler;
				newSettings.ExperimentSteps.CollectionChanged -= ExperimentSteps_CollectionChanged;
				newSettings.ExperimentSteps.CollectionChanged += ExperimentSteps_CollectionChanged;
				if (newSettings.BaseTargets != null)
				{
					newSettings.BaseTargets.CollectionChanged += BaseTargets_CollectionChanged;
				}
				newSettings.NeedRefreshTestsList += Model_NeedRefreshTestsList;
				RegisterMotionParamsEvents();
				
				if (newSettings.ExperimentSteps != null)
				{
					RegisterExperimentSteps(newSettings.ExperimentSteps);
				}
				SetMotionParametersByAxis();
			}
		}

		/// <summary>
		/// Attaches the change handler to every entry currently in the active model's motion
		/// parameter dictionary.
		/// </summary>
		protected void RegisterMotionParamsEvents()
		{
			foreach (AxisMotionParams param in Model.ExperimentSettings.AxesMotionParamsDic.Values)
			{
				param.PropertyChanged += axisMotionParams_PropertyChanged;
			}
		}

		/// <summary>
		/// Detaches the disconnect guard that RegisterSelectedTargetEvents attached.
		/// </summary>
		protected virtual void UnregisterTargetEvents(TargetModel oldTarget)
		{
			MaestroTargetModel maestro = oldTarget as MaestroTargetModel;
			if (maestro != null)
			{
				maestro.TargetDisconnecting -= SelectedTarget_TargetDisconnecting;
			}
		}

		/// <summary>
		/// The remove before the add leaves exactly one subscription, however many times the same
		/// target is selected.
		/// </summary>
		protected virtual void RegisterSelectedTargetEvents()
		{
			MaestroTargetModel maestro = SelectedTarget as MaestroTargetModel;
			if (maestro != null)
			{
				maestro.TargetDisconnecting -= SelectedTarget_TargetDisconnecting;
				maestro.TargetDisconnecting += SelectedTarget_TargetDisconnecting;
			}
		}

		protected virtual ExperimentBaseModel CreateModel()
		{
			return new ExperimentBaseModel();
		}

		protected virtual void HandleGeneralError()
		{
		}

		/// <summary>
		/// The reload after a connection is needed only when the selected controller itself has
		/// connected.
		/// </summary>
		protected virtual bool NeedRefreshAfterTargetConnected(TargetModel connectedTarget)
		{
			return connectedTarget.Equals(SelectedTarget) && connectedTarget.IsMaestro();
		}

		/// <summary>
		/// Applies one tree checkbox change to BaseTargets. Checking a group removes its standalone
		/// network axes, marks them in the tree, and adds the group. Checking a single target adds
		/// it unless a flat entry already has its name. Unchecking removes the target, unmarks a
		/// group's axes, and drops the target's motion parameter entry together with its handler.
		/// </summary>
		protected void OnCheckNode(TreeNodeModel checkedNode, bool registerCheckedEvent = true)
		{
			ObservableCollection<ITargetModel> experimentBaseTargets = Model.ExperimentSettings.BaseTargets;
			TargetModel checkedTarget = (checkedNode as WorkspaceTreeNodeModel).Target;
			bool isGroup = checkedTarget.TargetType == TargetType.Group;
			if (experimentBaseTargets != null)
			{
				if (checkedNode.IsChecked)
				{
					if (isGroup)
					{
						_isGroupAddingToBaseTarget = true;
						GMASGroupTargetModel group = checkedTarget as GMASGroupTargetModel;
						if (group != null)
						{
							IList<TreeNodeModel> otherGroupsNodes = GetOtherGroupsNodes(checkedNode);
							foreach (GMASGroupsReferenceTargetModel axis in group.Axes.Values)
							{
								ITargetModel oneAxis =
									experimentBaseTargets.FirstOrDefault(
										target =>
										target.Name == axis.Name && target is GMASNetworkTargetModel);
								if (oneAxis != null)
								{
									experimentBaseTargets.Remove(oneAxis);
								}

								MarkGroupAxis(checkedNode, otherGroupsNodes, axis, true, registerCheckedEvent);
							}

							if (!experimentBaseTargets.Contains(checkedTarget))
							{
								experimentBaseTargets.Add(checkedTarget);
							}
						}
						_isGroupAddingToBaseTarget = false;
					}
					else
					{
						ObservableCollection<ExperimentBaseTarget> list = Model.ExperimentSettings.FlatBaseTargets;
						// A flat entry with the same name means the axis is already covered,
						// either directly or through a checked group.
						if (!list.Any(target => target.Target.Name == checkedTarget.Name))
						{
							experimentBaseTargets.Add(checkedTarget);
						}
					}
					// Motion parameters are created once per target, so re-checking keeps values
					// set earlier.
					if (!Model.ExperimentSettings.AxesMotionParamsDic.ContainsKey(checkedTarget))
						AddTargetMotionParams(checkedTarget);
				}
				else
				{
					if (isGroup)
					{
						GMASGroupTargetModel group = checkedTarget as GMASGroupTargetModel;
						if (group != null)
						{
							IList<TreeNodeModel> otherGroupsNodes = GetOtherGroupsNodes(checkedNode);
							foreach (GMASGroupsReferenceTargetModel axis in group.Axes.Values)
							{
								MarkGroupAxis(checkedNode, otherGroupsNodes, axis, false, registerCheckedEvent);
							}
						}
					}

					if (experimentBaseTargets.Contains(checkedTarget))
					{
						experimentBaseTargets.Remove(checkedTarget);
					}
					Dictionary<ITargetModel, AxisMotionParams> axisMotionParams =
						Model.ExperimentSettings.AxesMotionParamsDic;
					if (axisMotionParams.ContainsKey(checkedTarget))
					{
						axisMotionParams[checkedTarget].PropertyChanged -= axisMotionParams_PropertyChanged;
						axisMotionParams.Remove(checkedTarget);
					}
				}
				// Raises a BaseTargets notification on the settings after every check or uncheck,
				// whether or not the collection changed.
				Model.ExperimentSettings.OnPropertyChanged("BaseTargets");
			}
		}

		/// <summary>
		/// Builds the title text as "title: file name", followed by " | " and the waiting-to-pause
		/// text while the experiment is in the WaitingToPause state.
		/// </summary>
		protected virtual void RefreshExtraInfo()
		{
			if (SelectedTargetVM != null && SelectedTargetVM.SettingsFilePathModel != null)
			{
				ExtraInfo = ExperimentNameTitle + ": " + SelectedTargetVM.SettingsFilePathModel.FileNameWithoutExtension;
			}
			if (Model.ExperimentProcess.ExperimentState == ExperimentState.WaitingToPause)
			{
				ExtraInfo += " | " + Resources.WaitingToPause;
			}
		}

		/// <summary>
		/// Matches a tree node by axis name, and only among GMASNetworkTargetModel nodes.
		/// </summary>
		protected virtual TreeNodeModel GetCompatibleNetworkNode(TreeNodeModel groupNode, string axisName)
		{
			return
				_treeList.FirstOrDefault(
					node => ((WorkspaceTreeNodeModel) node).Target.Name == axisName &&
					        ((WorkspaceTreeNodeModel) node).Target is GMASNetworkTargetModel);
		}

		/// <summary>
		/// Returns every group node except the one passed in.
		/// </summary>
		protected virtual List<TreeNodeModel> GetOtherGroupsNodes(TreeNodeModel groupNode)
		{
			return _treeList.Where(
				node => node != groupNode && ((WorkspaceTreeNodeModel)node).Target is GMASGroupTargetModel).ToList();
		}

		#endregion

		#region Private Methods

		#region Override Methods

		/// <summary>
		/// The refresh flag enables the overlap check and the flat list re-sync that run during
		/// TargetChanged.
		/// </summary>
		protected override void OnSelectedTargetChanged(TargetSelectionEventArgs e)
		{
			base.OnSelectedTargetChanged(e);
			if (SelectedTargetFromWorkspaceTree)
			{
				IsRefreshingCurrentSettings = true;
				TargetChanged(e.OldTarget);
				IsRefreshingCurrentSettings = false;
			}
		}

		/// <summary>
		/// Becoming visible reloads the selected target's model, with no previous target to
		/// unregister, and resumes position polling. Becoming hidden pauses it.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible)
			{
			    if (SelectedTargetFromWorkspaceTree)
			    {
			        IsRefreshingCurrentSettings = true;
			        TargetChanged(null);
			        IsRefreshingCurrentSettings = false;
			    }
			    readAxesPositionsThread.Resume();
			}
			else
			{
			    readAxesPositionsThread.Pause();
			}
		}

		/// <summary>
		/// The selection veto is attached only when exactly one tree selection model exists.
		/// </summary>
		protected override void SubscribeToTreeSelectionModelsEvents(bool subscribe)
		{
			base.SubscribeToTreeSelectionModelsEvents(subscribe);

			if (_treeSelectionModels.Count == 1)
			{
				TreeSelectionModel model = _treeSelectionModels[0];
				if (model != null)
				{
					if (subscribe)
					{
						_treeSelectionModels[0].TreeNodeSelectionChanging += Target_TreeNodeSelectionChanging;
					}
					else
					{
						_treeSelectionModels[0].TreeNodeSelectionChanging -= Target_TreeNodeSelectionChanging;
					}
				}
			}
		}

		/// <summary>
		/// May show the running-experiment prompt and block hiding the tool.
		/// </summary>
		public override bool CanUnVisible()
		{
			return !CheckIfExperimentRunning();
		}

		/// <summary>
		/// Same prompt and blocking rule as hiding.
		/// </summary>
		public override bool CanDeactivate()
		{
			return !CheckIfExperimentRunning();
		}

		#endregion

		#region Handlers

		/// <summary>
		/// Any motion parameter change marks the target as changed. An IsMcs toggle re-flattens the
		/// selected motion-parameter target so that its axes gain or lose kinematic names.
		/// </summary>
		private void axisMotionParams_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			UpdateHasChanges(true);
			switch (e.PropertyName)
			{
				case "IsMcs":
					AddFlatBaseTargets(new List<ITargetModel> { SelectedTargetMotionParams }, Model);
					break;
			}
		}

		/// <summary>
		/// A disconnect caused by a communication fault goes ahead without prompting. Any other
		/// disconnect is cancelled while the user keeps the experiment running.
		/// </summary>
		protected void SelectedTarget_TargetDisconnecting(object sender, CancelEventArgs e)
		{
			TargetModel target = sender as TargetModel;
			if (target != null && target.IsDisconnectedDueToCommunicationFault)
			{
				return;
			}
			e.Cancel = CheckIfExperimentRunning();
		}

		/// <summary>
		/// Does nothing when another handler has already cancelled, or when selection does not come
		/// from the tree. When the change is allowed, AllFocused is set true and then false.
		/// </summary>
		private void Target_TreeNodeSelectionChanging(object sender, TreeNodeModelCancelEventArgs e)
		{
			if (e.Cancel || !SelectedTargetFromWorkspaceTree)
			{
				return;
			}
			e.Cancel = CheckIfExperimentRunning();
			if (!e.Cancel)
			{
				AllFocused = true;
				AllFocused = false;
			}
		}

		/// <summary>
		/// Settings replaced inside the current model get their handlers moved the same way as when
		/// the whole model changes.
		/// </summary>
		private void Model_ExperimentModelChanged(object sender, ValueChangedEventArgs<ExperimentSettingsModel> e)
		{
			OnExperimentSettingsChanged(e.OldValue, Model.ExperimentSettings);
		}

		/// <summary>
		/// A state change re-evaluates the editing commands and the title text.
		/// </summary>
		protected virtual void Model_StateChanged(object sender, EventArgs e)
		{
			RaiseCanExecute();
			RefreshExtraInfo();
		}

		private void Model_NeedRefreshTestsList(object sender, EventArgs e)
		{
			OnNeedRefreshTestsList();
		}

		/// <summary>
		/// Order matters here: the flat list is updated first, then the motion-parameter selection,
		/// then the polled positions.
		/// </summary>
		protected virtual void BaseTargets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			FillFlatBaseTargets(e);
			SetDefaultAxesMotionParams();
		    RefreshAxesPositions();
		}

		/// <summary>
		/// Keeps subscriptions in step with added and removed steps and renumbers Index. Any
		/// insertion, removal or move, including those made by undo, marks the target as changed.
		/// </summary>
		protected virtual void ExperimentSteps_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
			{
				UnregisterExperimentSteps(e.OldItems);
			}
			if (e.NewItems != null)
			{
				RegisterExperimentSteps(e.NewItems);
			}
			FixExperimentRowsIndexCount();
			OnExperimentStepsCollectionChanged(sender, e);
			UpdateHasChanges(true);
		}

		protected virtual void OnExperimentStepsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
		}

		/// <summary>
		/// Tree checks made by the user always reattach the handler when axes are marked.
		/// </summary>
		private void TreeNode_TreeNodeCheckedEvent(TreeNodeModel checkedNode)
		{
			OnCheckNode(checkedNode, true);
		}

	

		private void Model_ExperimentProcessModelChanged(object sender, ValueChangedEventArgs<ExperimentProcessModel> e)
		{
			OnExperimentProcessChanged(e.OldValue, Model.ExperimentProcess);
		}

		/// <summary>
		/// Re-raises the change as IsExperimentRunning so that bindings and CanExecute checks see
		/// the new running state.
		/// </summary>
		private void ExperimentProcess_ThreadRunningChanged(object sender, EventArgs e)
		{
			OnPropertyChanged("IsExperimentRunning");
		}

		#endregion

		#endregion
	}
}
