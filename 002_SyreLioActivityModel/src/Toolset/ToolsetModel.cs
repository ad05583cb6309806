/*
 * Keeps an ordered list of tool models that mirrors the tool names of the current perspective,
 * with slot 0 acting as the main tool and empty panels held as null slots. Assigning
 * CurrentPerspective moves the layout and tools handlers to the new perspective, rebuilds the tool
 * slots from its names, stores it in the shared settings dictionary under this toolset's Name, and
 * raises PerspectiveChangeEvent. Activate connects the tree models to the main tool's selection
 * models and subscribes to the main tool, so the other tools follow its selected target or targets
 * until Deactivate unsubscribes. Change events from the tool list keep the display numbers of
 * tools that share an ID in step. The event raisers log handler exceptions and do not rethrow
 * them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using Common.Logging;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Model;
using SyreLio.Perspectives.Model;
using SyreLio.Tools.Model;
using System.Diagnostics;
using SyreLio.Core.UI.ContextMenus;
using SyreLio.Core.UI.Tree;
using SyreLio.Core.UI.Selection;
using SyreLio.Core.UI.ToolContainer;
using SyreLio.Core.Base.Elements;

namespace SyreLio.Activity.Model.Toolset
{
	[DebuggerDisplay("ToolsetModel: {DisplayName}")]
	public class ToolsetModel : NamedElement, IToolsetModel
	{
		/// <summary>
		/// Holds the layouts this toolset offers; the PossibleLayouts setter turns null into an
		/// empty list.
		/// </summary>
		private List<ToolLayout> _layouts = new List<ToolLayout>();
		/// <summary>
		/// The AvailableTools setter copies the incoming sequence into a new list, so later changes
		/// to the caller's list do not reach this field.
		/// </summary>
		private List<string> _availableToolIDs = new List<string>();
		/// <summary>
		/// Stays null until TreeModels is assigned; Activate checks for null before using it.
		/// </summary>
		IList<ITreeModel> _treeModels = null;
		private string _displayName;

		#region member variables

		/// <summary>
		/// The constructor casts this field to ListWithEvents, so it must keep that type; slots may
		/// be null for empty panels.
		/// </summary>
		private IList<IToolModel> _tools = new ListWithEvents<IToolModel>();    //!< List of Tool Models that are currently displayed by this toolset
		private bool _isParametersRibbonVisible = true;                         //!< Flag: the ribbon that refers to UPA parameters is visible
		/// <summary>
		/// Used as the template in ResetPerspective, and registered in the settings when no stored
		/// perspective exists for this Name.
		/// </summary>
		private IPerspective _defaultPerspective = new Perspective();                             //!< Default perspective for this toolset
		private IPerspective _perspective = null;                                                 //!< Current perspective for this toolset
		/// <summary>
		/// Set by Activate and cleared by Deactivate; AssignTool reads it to decide whether the
		/// main tool must be handed over.
		/// </summary>
		private bool _isActive = false;                                                          //!< Flag: is this toolset current
		private RibbonToolModel _ribbonToolModel = new RibbonToolModel();                        //!< Toolset ribbon
		private ControlToolModel _controlToolModel = new ControlToolModel();                     //!< Tool control properties
		private static readonly ILog log = LogManager.GetLogger(typeof(ToolsetModel));          //!< Log instance for this class

		/// <summary>
		/// Matched by index to _treeModels in Activate.
		/// </summary>
		private List<ContextMenusListModel> treeContextMenus;
		bool _persistent = true;
		#endregion

		#region constructors
		/// <summary>
		/// Ctor
		/// </summary>
		public ToolsetModel()
		{
			((ListWithEvents<IToolModel>)_tools).ItemChanging
				+= new EventHandler<CollectionItemChangingEventArgs<IToolModel>>(ToolsetModel_ItemChanging);
			((ListWithEvents<IToolModel>)_tools).ItemChanged
				+= new EventHandler<CollectionItemChangedEventArgs<IToolModel>>(ToolsetModel_ItemChanged);
			// Each time the settings model changes, the perspective stored for this Name is
			// restored, or the default perspective is registered for it.
			EASApplicationContext.Instance.CurrentSettingsModelChanged += new EventHandler(Instance_CurrentSettingsModelChanged);
			// Assigned to the field directly rather than through CurrentPerspective, so no
			// handlers are attached, no tools are built and no change event is raised.
			_perspective = new Perspective();
		}

		void Instance_CurrentSettingsModelChanged(object sender, EventArgs e)
		{
			// If a perspective is stored under this Name, it goes through the CurrentPerspective
			// setter, which rewires the handlers and rebuilds the tools.
			if (EASApplicationContext.Instance.CurrentSettingsModel.CurrentPerspectives != null &&
				EASApplicationContext.Instance.CurrentSettingsModel.CurrentPerspectives.ContainsKey(this.Name))
				CurrentPerspective = EASApplicationContext.Instance.CurrentSettingsModel.CurrentPerspectives[this.Name];
			else
			{
				// The dictionary is created on demand; the Add that follows cannot meet a
				// duplicate key, because this branch runs only when the key is absent.
				if (EASApplicationContext.Instance.CurrentSettingsModel.CurrentPerspectives == null)
					EASApplicationContext.Instance.CurrentSettingsModel.CurrentPerspectives = new SyreLio.Core.Base.Collections.SerializableDictionary<string, Perspective>();
				EASApplicationContext.Instance.CurrentSettingsModel.CurrentPerspectives.Add(this.Name, _defaultPerspective as Perspective);
			}
		}

		#endregion

		#region IToolsetModel Members

		public string DisplayName
		{
			get
			{
				if (_displayName == null)
				{
					// Looked up once under the resource key "<Name>_Title" and cached; when the
					// resource is missing, GetString returns null and the lookup runs again on the
					// next read.
					_displayName = SyreLio.Activity.Model.Properties.Resources.ResourceManager.GetString(String.Format("{0}_Title", Name));
				}
				return _displayName;
			}
		}

		public IToolModel MainTool
		{
			get
			{
				// The main tool is slot 0, so this returns null both for an empty list and for an
				// empty first slot.
				if (_tools.Count > 0)
				{
					return _tools[0];
				}
				return null;
			}
		}
		public IList<IToolModel> Tools
		{
			get { return _tools; }
		}

		public bool IsParametersRibbonVisible
		{
			get { return _isParametersRibbonVisible; }
			set { _isParametersRibbonVisible = value; }
		}

		#endregion

		/// <summary>
		/// Handle a change in the tools we have
		/// </summary>
		void ToolsetModel_ItemChanged(object sender, CollectionItemChangedEventArgs<IToolModel> e)
		{
			// Removals are ignored here; ToolsetModel_ItemChanging handles renumbering when a tool
			// leaves.
			if (e.NewItem == null)
				return;
			// On a replace, only the tools-changed event is raised; when the IDs match,
			// ToolsetModel_ItemChanging has already carried the number over to the new tool.
			if (e.Action == CollectionItemAction.Replace)
			{
				PerspectiveToolsChanged(this, EventArgs.Empty);
				return;
			}

			// Numbers all tools with the new item's ID in list order, e.g. three tools with ID X
			// get 1, 2 and 3, while a sole tool with that ID gets -1.
			int counter = 0;
			var itemsWithSameId = _tools.Where(t => t != null && t.ID == e.NewItem.ID);
			if (itemsWithSameId.Count() == 1)
				itemsWithSameId.FirstOrDefault().DisplayNameNumber = -1;
			else
				foreach (IToolModel itemToModify in itemsWithSameId)
				{
					++counter;
					itemToModify.DisplayNameNumber = counter;
				}
		}

		/// <summary>
		/// Update the display numbers of tools with the same ID when a tool is about to be replaced or removed
		/// </summary>
		void ToolsetModel_ItemChanging(object sender, CollectionItemChangingEventArgs<IToolModel> e)
		{
			// For a removal (NewItem null), renumbering goes on only when the removed tool's
			// number is 2.
			if (e.NewItem == null && (e.OldItem == null || e.OldItem.DisplayNameNumber != 2))
				return;
			if (e.OldItem == null)
				return;
			// A replacement with the same ID inherits the old tool's number, so nothing else has
			// to shift.
			if (e.NewItem != null && e.OldItem.ID == e.NewItem.ID)
			{
				e.NewItem.DisplayNameNumber = e.OldItem.DisplayNameNumber;
				return;
			}
			// Tools with the old ID and a higher number move down by one; counter counts the other
			// tools still holding that ID. Example: X#1 and X#2, with #1 replaced by a Y tool, so
			// X#2 becomes 1, counter is 1, and it is set to -1.
			int counter = 0;
			IToolModel itemToRemove = null;
			foreach (var itemToModify in _tools)
			{
				if (itemToModify == null || itemToModify.ID != e.OldItem.ID)
					continue;

				if (itemToModify.DisplayNameNumber > e.OldItem.DisplayNameNumber)
				{
					itemToModify.DisplayNameNumber--;
					++counter;
					itemToRemove = itemToModify;
				}
				else if (itemToModify.DisplayNameNumber < e.OldItem.DisplayNameNumber)
				{
					++counter;
					itemToRemove = itemToModify;
				}
			}
			if (counter == 1)
			{
				itemToRemove.DisplayNameNumber = -1;
			}
		}

		#region IToolsetModel Members

		public event LayoutDelegate PerspectiveLayoutChangeEvent;
		public event System.EventHandler PerspectiveToolsChangeEvent;
		public event PerspectiveChangeHandler PerspectiveChangeEvent;
		public event SubToolModelsChangeHandler SubToolModelsChanged;
		public IPerspective CurrentPerspective
		{
			get { return _perspective; }
			set
			{
				if (_perspective != value)
				{
					if (_perspective != null)
					{
						_perspective.LayoutChanged -= PerspectiveLayoutChanged;
						_perspective.ToolsChanged -= PerspectiveToolsChanged;
					}
					IPerspective lastPerspective = _perspective;
					_perspective = value;
					if (_perspective != null)
					{
						_perspective.LayoutChanged += PerspectiveLayoutChanged;
						_perspective.ToolsChanged += PerspectiveToolsChanged;

						InitToolModels();
					}
					if (!string.IsNullOrEmpty(this.Name))
					{
						if (EASApplicationContext.Instance.CurrentSettingsModel.CurrentPerspectives == null)
							EASApplicationContext.Instance.CurrentSettingsModel.CurrentPerspectives = new SyreLio.Core.Base.Collections.SerializableDictionary<string, Perspective>();
						EASApplicationContext.Instance.CurrentSettingsModel.CurrentPerspectives[this.Name] = _perspective as Perspective;
					}

					OnCurrentPerspectiveChanged(lastPerspective);
				}
			}
		}
		public IPerspective DefaultPerspective
		{
			get { return _defaultPerspective; }
			set { _defaultPerspective = value; }
		}

		/// <summary>
		/// Create the underlying tool models based on the tools names of this perspective
		/// </summary>
		public void InitToolModels()
		{
			// Without a factory, the current tool slots are left as they are.
			if (ToolModelFactory.Instance == null)
				return;
			// Existing instances are kept so a slot whose tool ID is still named reuses its model;
			// each reused one is taken out of oldTools, so duplicate names map to distinct
			// instances.
			List<IToolModel> oldTools = new List<IToolModel>(_tools);
			_tools.Clear();

			// Example: MaxToolCount 3 and Tools ["A", ""] give slots [tool A, null, null].
			for (int i = 0; i < _perspective.MaxToolCount; i++)
			{
				if (i >= _perspective.Tools.Count || string.IsNullOrEmpty(_perspective.Tools[i]))
				{
					_tools.Add(null);
					continue;
				}
				bool isFoundInOldTools = false;
				for (int j = 0; j < oldTools.Count; j++)
				{
					if (oldTools[j] != null && oldTools[j].ID.Equals(ToolModelFactory.ConvertToolNameToToolID(_perspective.Tools[i])))
					{
						isFoundInOldTools = true;
						_tools.Add(oldTools[j]);
						// The perspective entry is rewritten to the model's Name, so stored names
						// match the tool models.
						_perspective.Tools[i] = oldTools[j].Name;
						oldTools.RemoveAt(j);
						break;
					}
				}
				if (!isFoundInOldTools)
				{
					string toolId = ToolModelFactory.ConvertToolNameToToolID(_perspective.Tools[i]);
					// The factory may return null, which leaves the slot null and the perspective
					// name unchanged.
					IToolModel toolModel = ToolModelFactory.Instance.GetToolModel(toolId);
					_tools.Add(toolModel);
					if (toolModel != null)
						_perspective.Tools[i] = toolModel.Name;
				}
			}
		}


		/// <summary>
		/// With no perspective, a copy of the default is assigned through the setter, which already
		/// builds the tools; InitToolModels then runs again, and OnToolsChanged raises
		/// PerspectiveToolsChangeEvent through PerspectiveToolsChanged. The cast requires a
		/// Perspective instance.
		/// </summary>
		public void ResetPerspective()
		{
			if (_perspective == null)
			{
				Perspective newPerspective = new Perspective();
				newPerspective.CopyFrom(_defaultPerspective);
				CurrentPerspective = newPerspective;
			}
			else
				_perspective.CopyFrom(_defaultPerspective);
			InitToolModels();
			((Perspective)_perspective).OnToolsChanged(EventArgs.Empty);
		}
		#endregion

		void PerspectiveLayoutChanged(object sender, LayoutEventArgs args)
		{
			// Trims or pads _tools to the new MaxToolCount; slots that already exist keep their
			// models. Example: one slot, MaxToolCount 3 and names ["A","B"] add a tool for B, then
			// null.
			int maxToolCount = _perspective.MaxToolCount;
			while (_tools.Count > maxToolCount)
			{
				_tools.RemoveAt(_tools.Count - 1);
			}
			while (_tools.Count < maxToolCount)
			{

				string toolId = _tools.Count < _perspective.Tools.Count ? ToolModelFactory.ConvertToolNameToToolID(_perspective.Tools[_tools.Count]) : null;
				if (!String.IsNullOrEmpty(toolId))
				{
					IToolModel toolModel = ToolModelFactory.Instance.GetToolModel(toolId);
					_tools.Add(toolModel);
				}
				else _tools.Add(null);
			}
			OnPerspectiveLayoutChanged(sender, args);
		}

		/// <summary>
		/// Re-raises the perspective's tools change as PerspectiveToolsChangeEvent.
		/// </summary>
		void PerspectiveToolsChanged(object sender, EventArgs args)
		{
			OnPerspectiveToolsChanged(sender, args);
		}

		/// <summary>
		/// Collection of tree models related to current toolset
		/// </summary>
		public IList<ITreeModel> TreeModels
		{
			get { return _treeModels; }
			set
			{
				if (_treeModels != value)
				{
					_treeModels = value;
					// Only the first tree model's node removals are watched; they feed
					// ToolsetModel_TreeNodeRemoved.
					if (_treeModels.Count > 0)
						_treeModels[0].TreeNodeRemoved += new EventHandler<Core.UI.Tree.TreeNodeModelEventArgs>(ToolsetModel_TreeNodeRemoved);
				}
			}
		}

		/// <summary>
		/// A removed node is dropped from the main tool's first selection model: it is unchecked
		/// when it is among the multi-selected items, and unselected when it is the single selected
		/// item.
		/// </summary>
		void ToolsetModel_TreeNodeRemoved(object sender, Core.UI.Tree.TreeNodeModelEventArgs e)
		{
			if (MainTool != null && MainTool.TreeSelectionModels.Count > 0)
			{
				if (MainTool.SelectedTargets.Count > 0)
				{
					if (MainTool.TreeSelectionModels[0].SelectedItems.FirstOrDefault(x => x == e.NodeModel) != null)
						MainTool.TreeSelectionModels[0].UncheckItem(e.NodeModel);
				}
				if (MainTool.TreeSelectionModels[0].SelectedItem == e.NodeModel)
					MainTool.TreeSelectionModels[0].UnselectItem(e.NodeModel);
			}
		}

		public string GetNodeDirectory(TreeNodeModel node)
		{
			// Joins node texts from the root down with backslashes, e.g. root "A", child "B" and
			// node "C" give "A\B\C".
			string path = node.Text;
			while (node.ParentNode != null)
			{
				path = node.ParentNode.Text + "\\" + path;
				node = node.ParentNode;
			}
			return path;
		}

		/// <summary>
		/// propagate changes of the main tool tree selction to all tools (currently only selected target)
		/// </summary>
		void treeTargetSelection_SelectionChanged(object sender, Core.UI.Selection.SelectionChangedEventArgs e)
		{
			// Applies a change from the main tool's tree selection to every non-null tool, the
			// main tool included.
			foreach (IToolModel toolModel in _tools)
			{
				if (toolModel == null)
					continue;
				// A null item clears both the single target and the target list of each tool.
				if (e.Item == null)
				{
					toolModel.SelectedTarget = null;
					if (toolModel.SelectedTargets != null)
					{
						toolModel.SelectedTargets.Clear();
						toolModel.RaiseSelectedTargetsChanged();
					}
					continue;
				}
				ISelectionModel selectionModel = (ISelectionModel)sender;
				SyreLio.Target.Model.TargetModel targetModel = (SyreLio.Target.Model.TargetModel)e.Item;
				// Outside multi-select, only SelectedTarget changes; in multi-select, the target
				// list is updated and RaiseSelectedTargetsChanged is called.
				if (e.Selected)
				{
					if (!e.InMultiSelect)
					{
						toolModel.SelectedTarget = targetModel;
					}
					else if (!toolModel.SelectedTargets.Contains(targetModel))
					{
						toolModel.SelectedTargets.Add(targetModel);
						toolModel.RaiseSelectedTargetsChanged();
					}
				}
				else
				{
					if (!e.InMultiSelect)
					{
						// Deselection clears the single target only if it is the deselected one.
						if (toolModel.SelectedTarget == targetModel)
						{
							toolModel.SelectedTarget = null;
						}
					}
					else
					{
						toolModel.SelectedTargets.Remove(targetModel);
						toolModel.RaiseSelectedTargetsChanged();
					}
				}
			}
		}

		/// <summary>
		/// This method is called when perspective layout changes and throws an event
		/// </summary>
		private void OnPerspectiveLayoutChanged(object sender, LayoutEventArgs args)
		{
			// Handler exceptions are logged and swallowed, so a failing subscriber does not break
			// the layout change.
			try
			{
				if (PerspectiveLayoutChangeEvent != null)
				{
					PerspectiveLayoutChangeEvent.Invoke(sender, args);
				}
			}
			catch (Exception eventExc)
			{
				log.Error("Exception when throwing PerspectiveLayoutChangeEvent", eventExc);
			}
		}

		/// <summary>
		/// This method is called when perspective tools change and throws an event
		/// </summary>
		private void OnPerspectiveToolsChanged(object sender, EventArgs args)
		{
			try
			{
				if (PerspectiveToolsChangeEvent != null)
				{
					// The current perspective is passed as the sender instead of the incoming
					// sender.
					PerspectiveToolsChangeEvent.Invoke(_perspective, args);
				}
			}
			catch (Exception eventExc)
			{
				log.Error("Exception when throwing PerspectiveToolsChangeEvent", eventExc);
			}
		}

		/// <summary>
		/// This method is called when current perspective is changed and throws an event
		/// </summary>
		private void OnCurrentPerspectiveChanged(IPerspective lastPerspective)
		{
			try
			{
				if (PerspectiveChangeEvent != null)
				{
					PerspectiveChangeEvent(_perspective, lastPerspective);
				}
			}
			catch (Exception eventExc)
			{
				log.Error("Exception when throwing PerspectiveChangeEvent", eventExc);
			}
		}

		/// <summary>
		/// get possible layouts of this toolset
		/// </summary>
		public List<ToolLayout> PossibleLayouts
		{
			get { return _layouts; }
			// Unlike AvailableTools, a non-null list is stored as given, not copied.
			set { _layouts = value ?? new List<ToolLayout>(); }
		}

		/// <summary>
		/// get possible tools of this toolset (IDs)
		/// </summary>
		public IList<string> AvailableTools
		{
			get { return _availableToolIDs; }
			set { _availableToolIDs = value == null ? new List<string>() : new List<string>(value); }
		}

		/// <summary>
		/// The ribbon that an IRibbonTool is using
		/// </summary>
		[XmlIgnore]
		public RibbonToolModel RibbonToolModel
		{
			get { return _ribbonToolModel; }
		}

		/// <summary>
		/// Tool control properties
		/// </summary>
		[XmlIgnore]
		public ControlToolModel ControlToolModel
		{
			get { return _controlToolModel; }
		}

		/// <summary>
		/// Assign a new tool to a tools container
		/// </summary>
		public void AssignTool(IToolModel toolModel, int index)
		{
			// index must lie within Tools, and toolModel must be non-null because its ID is read;
			// a tool with the same ID as the current one changes nothing.
			IToolModel oldToolModel = Tools[index];
			if (oldToolModel != null && toolModel.ID == oldToolModel.ID)
				return;
			// In an active toolset the first panel's new tool takes over as main tool (Deactivate, Activate).
			bool handOverMainTool = index == 0 && _isActive;
			if (handOverMainTool)
				Deactivate();
			Tools[index] = toolModel;
			if (handOverMainTool)
				Activate();
			// The perspective records the tool's name at the same index, and the assigned tool is
			// made visible.
			CurrentPerspective.AssignTool(index, toolModel.Name);
			Tools[index].Visible = true;

		}



		/// <summary>
		/// Activate a tool of this toolset
		/// </summary>
		public void ActivateTool(IToolModel toolModel)
		{
			// The new tool takes over the main tool's selection before activation; MainTool must
			// not be null here.
			toolModel.SelectedTarget = MainTool.SelectedTarget;
			toolModel.SelectedTargets = MainTool.SelectedTargets;
			toolModel.Activate();
		}

		/// <summary>
		/// Deactivate a tool of this toolset
		/// </summary>
		public void DeactivateTool(IToolModel toolModel)
		{
			if (toolModel != null)
				toolModel.Deactivate();
		}

		/// <summary>
		/// can this toolset be deactivated?
		/// </summary>
		public virtual bool CanUnVisible()
		{
			bool can = true;
			// Every non-null tool is asked, with no early exit; empty slots do not block the
			// toolset.
			foreach (IToolModel toolModel in _tools)
			{
				if (toolModel != null && !toolModel.CanUnVisible())
					can = false;
			}

			return can;
		}

		/// <summary>
		/// Perform toolset activation
		/// </summary>
		public virtual void Activate()
		{
			// Tools are built lazily on the first activation when the perspective names tools but
			// none exist yet.
			if (_tools.Count == 0 && CurrentPerspective != null && CurrentPerspective.Tools != null && CurrentPerspective.Tools.Count > 0)
			{
				InitToolModels();
			}
			// Each tree model takes the items of the context menu list at its index.
			for (int i = 0; _treeModels != null && TreeContextMenus != null && i < Math.Min(_treeModels.Count, TreeContextMenus.Count); i++)
				_treeModels[i].ContextMenuList = new System.Collections.ObjectModel.ObservableCollection<MenuItemModel>(TreeContextMenus[i].Items);
			// The main tool is wired only when slot 0 holds a tool and tree models exist; tree
			// model i gets the main tool's selection model i for the indices both lists have.
			if (_tools.Count > 0 && _tools[0] != null && _treeModels != null)
			{
				_tools[0].IsMainTool = true;
				for (int i = 0; i < _treeModels.Count; i++)
				{
					if (i < MainTool.TreeSelectionModels.Count)
						_treeModels[i].TreeSelectionModel = MainTool.TreeSelectionModels[i];
				}

				// Subscribes first, then copies the current selection, so the other tools start in
				// step and follow later changes.
				SubscribeToMainToolEvents(true);

				SetToolsSelectedTargetsByMainTool();
				SetToolsSelectedTargetByMainTool();
			}
			// Marked active even when there is no main tool to wire.
			_isActive = true;
		}

		/// <summary>
		/// Subscribe or unsubscribe to MainToolEvents
		/// </summary>
		private void SubscribeToMainToolEvents(bool subscribe)
		{
			if (MainTool == null)
				return;
			if (subscribe)
			{
				MainTool.SelectedTargetChanged += new SyreLio.Target.Model.TargetSelectionChangeHandler(MainTool_SelectedTargetChanged);
				MainTool.SelectedTargetsChanged += new EventHandler(MainTool_SelectedTargetsChanged);
				MainTool.SubToolModelsChanged += new SubToolModelsChangeHandler(MainToolSubToolModelChange);
			}
			else
			{
				// Removing freshly created delegates works because delegate removal matches on
				// target and method.
				MainTool.SelectedTargetChanged -= new SyreLio.Target.Model.TargetSelectionChangeHandler(MainTool_SelectedTargetChanged);
				MainTool.SelectedTargetsChanged -= new EventHandler(MainTool_SelectedTargetsChanged);
				MainTool.SubToolModelsChanged -= new SubToolModelsChangeHandler(MainToolSubToolModelChange);
			}
			// The main tool's workspace tree selection tells its targets' changes to all tools.
			foreach (var targetSelection in MainTool.TreeSelectionModels.OfType<ISelectionProvider<SyreLio.Target.Model.TargetModel>>())
			{
				// Unregistering before registering keeps repeated subscribe calls from adding the
				// handler twice.
				targetSelection.UnregisterHandlers(treeTargetSelection_SelectionChanged, null);
				if (subscribe)
					targetSelection.RegisterHandler(treeTargetSelection_SelectionChanged);
			}
		}

		void MainTool_SelectedTargetsChanged(object sender, EventArgs e)
		{
			SetToolsSelectedTargetsByMainTool();
		}

		void MainTool_SelectedTargetChanged(object sender, SyreLio.Target.Model.TargetSelectionEventArgs eventArgs)
		{
			SetToolsSelectedTargetByMainTool();
		}

		void MainToolSubToolModelChange(object sender, SubToolModelsChangedEventArgs e)
		{
			OnSubToolModelsChanged(e);
		}

		/// <summary>
		/// Re-raises the main tool's sub-tool change with this toolset as sender, logging any
		/// handler exception instead of rethrowing it.
		/// </summary>
		void OnSubToolModelsChanged(SubToolModelsChangedEventArgs e)
		{
			try
			{
				if (SubToolModelsChanged != null)
					SubToolModelsChanged(this, e);
			}
			catch (Exception ex)
			{
				log.Error("Exception when dispatching OnSubToolModelsChanged", ex);
			}
		}

		/// <summary>
		/// Set tools selceted target by main tool
		/// </summary>
		private void SetToolsSelectedTargetsByMainTool()
		{
			// Starts at 1 to skip the main tool, and also skips any tool that shares the main
			// tool's Name.
			for (int i = 1; i < _tools.Count; i++)
			{
				if (_tools[i] != null)
				{
					if (_tools[i].Name != MainTool.Name)
					{
						_tools[i].SelectedTargets = MainTool.SelectedTargets;
					}
				}
			}
		}

		/// <summary>
		/// Set tools selceted target by main tool
		/// </summary>
		private void SetToolsSelectedTargetByMainTool()
		{
			// Same rule as SetToolsSelectedTargetsByMainTool, applied to the single selected
			// target.
			for (int i = 1; i < _tools.Count; i++)
			{
				if (_tools[i] != null)
				{
					if (_tools[i].Name != MainTool.Name)
					{
						_tools[i].SelectedTarget = MainTool.SelectedTarget;
					}
				}
			}
		}

		/// <summary>
		/// Perform toolset deactivation
		/// </summary>
		public virtual void Deactivate()
		{
			// Only the flag and the main tool subscriptions are undone; tools, tree selection
			// models and context menus stay assigned.
			_isActive = false;

			SubscribeToMainToolEvents(false);
		}

		/// <summary>
		/// Flag: is this toolset current
		/// </summary>
		public bool IsActive
		{
			get { return _isActive; }
		}

		/// <summary>
		/// Flag: can this tool be closed
		/// in toolset there is only activity that can be closed
		/// </summary>
		public bool Persistent
		{
			// Defaults to true.
			get { return _persistent; }
			set { _persistent = value; }
		}
		/// <summary>
		/// get tree context menus
		/// </summary>
		public virtual List<ContextMenusListModel> TreeContextMenus
		{
			get { return treeContextMenus; }
			set { treeContextMenus = value; }
		}
	}
}
