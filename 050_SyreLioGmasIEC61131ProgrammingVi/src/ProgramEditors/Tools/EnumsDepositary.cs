/*
 * Shows a project's enumerations as a two-level tree, with one folder per enum holding its values,
 * narrowed by text typed into a filter box. The user can drag a value out, search the tree through
 * a modeless find window, or open a context menu that a command builds. The project is held
 * weakly, and SelectBlocks(project) moves the weak-event listeners on the programming model before
 * rebuilding the tree. Library changes and some program database events also trigger a rebuild.
 * Each rebuild saves the current expansion under the previous filter key, refills the tree from
 * the project's enum dictionary, then restores expansion from the history kept for the new filter
 * or the previous one. The filter box shows placeholder text that is swapped in and out on focus
 * changes without running the filter handler.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using SyreLio.Controller.Command;
using SyreLio.Core.Model;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Model.Options;
using SyreLio.GmasIEC61131Programming.ViewModel;
using SyreLio.GmasIEC61131Programming.ViewModel.Find;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.View.Find;
using SyreLio.GmasIEC61131Programming.View.Properties;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows.Forms;

    using SyreLio.GmasIEC61131Programming.Helper.Tools;
    using SyreLio.GmasIEC61131Programming.ViewModel.Menu;

    using ICommand = System.Windows.Input.ICommand;
    using SyreLio.GmasIEC61131Programming.View.ProgramEditors;

    using TreeView = System.Windows.Forms.TreeView;
    using MouseEventArgs = System.Windows.Forms.MouseEventArgs;

    public class EnumsDepositary : ProgrammingModelPresentationControl, IProjectContainer, IProjectModelContainer, System.Windows.IWeakEventListener, IContextMenuOwner, IContextMenuPresenter, IHelpService
	{
		#region Fields

		/// <summary>
		/// Placeholder shown when the box is empty; ApplyFilter treats text equal to it, spaces
		/// included and case ignored, as no filter.
		/// </summary>
		private const string DefFilterText = " Filter ";

		/// <summary>
		/// Topic name handed to PrintHelpKeyForIEC by HelpKey.
		/// </summary>
		public const string Enumerators = "ENUMERATORS";

		/// <summary>
		/// Format looked up by name; TreeViewItemDrag stores its payload stream under this format's
		/// name.
		/// </summary>
		private readonly DataFormats.Format dragDefFormat = DataFormats.GetFormat("K5CF_DEFINE");
		
		/// <summary>
		/// Set by EnableDebugging; while true TreeViewItemDrag starts no drag.
		/// </summary>
		private bool isDebugging;
		
		/// <summary>
		/// Passed to EnumItem.GetInfo when folder tooltips are built; InitializeToolTip refreshes
		/// it from the tooltip options.
		/// </summary>
		bool toolTipTypeInfo = true;
		
		/// <summary>
		/// Weak so this control does not keep the project alive; read only through Project.
		/// </summary>
		private WeakReference weakRef;

		private bool isFilterVisible = true;

		private readonly Color DefFilterColor = Color.Gray;
		
		private readonly Color RealFilterColor = Color.Black;

		/// <summary>
		/// Static, so a single find window is tracked across all instances and any instance can
		/// close it.
		/// </summary>
		private static System.Windows.Window findModelessWindow = null;

		/// <summary>
		/// Expansion and selection snapshots keyed by filter text, where "*" stands for no filter;
		/// seeded with "*" so the first lookups find an entry.
		/// </summary>
		private readonly Dictionary<string, FBTreeHistory> treeHistory = new Dictionary<string, FBTreeHistory>() { { "*", new FBTreeHistory() } };
		/// <summary>
		/// Key of the filter the current tree was built with; PrepareExpandedHistory saves under it
		/// and ApplyExpandedHistory moves it to the new filter.
		/// </summary>
		private string prevFilter = "*";

		#endregion Fields

		#region Properties

		/// <summary>
		/// Both database properties forward to the project, read 0 when no live project is set, and
		/// drop writes in that case.
		/// </summary>
		public uint DatabaseClient
		{
			get { return Project != null ? Project.DatabaseClient : 0; }
			set
			{
				if (Project != null) Project.DatabaseClient = value;
			}
		}

		public uint DatabaseProject
		{
			get { return Project != null ? Project.DatabaseProject : 0; }
			set
			{
				if (Project != null) Project.DatabaseProject = value;
			}
		}

		/// <summary>
		/// Yields null once the project has been collected or was never set, so callers test it on
		/// every use.
		/// </summary>
		public ProjectModel Project
		{
			get { return (weakRef == null || !weakRef.IsAlive) ? null : (weakRef.Target as ProjectModel); }
			set { weakRef = value == null ? null : new WeakReference(value); }
		}

		#endregion Properties

		#region Constructors

		public EnumsDepositary(ProgrammingModel pm)
		{
			ProgrammingModel = pm;

			InitializeComponent();
			InitializeContextMenu();
			InitializeToolTip(false);

			// Setting the text fires OnFilterChanged, wired in InitializeComponent, so Filter
			// becomes empty and the tree is cleared because no project is set yet.
			textBoxFilter.Text = DefFilterText;
			textBoxFilter.ForeColor = DefFilterColor;

			// Used by treeView.Sort() at the end of each refill.
			treeView.TreeViewNodeSorter = FunctionBlocksSorter.GetInstance();
		}

		#endregion Constructors

		#region Interface

		/// <summary>
		/// Initialize ToolTips for TreeView items
		/// </summary>
		/// <param name="enable">Enable/Disable flag</param>
		private void InitializeToolTip(bool enable)
		{
			// The flag picks debug or edit tooltip options; only their type flag is kept.
			var tooltipOptions = new W5TooltipInfos(enable ? GdiOptions.TooltipDebug : GdiOptions.TooltipEdit);
			toolTipTypeInfo = tooltipOptions.bType;
		}

		/// <summary>
		/// Select all provided project's blocks if any
		/// </summary>
		/// <param name="project">New project</param>
		public void SelectBlocks(ProjectModel project)
		{
			// Listeners are removed only under the same condition that adds them, so a first call
			// with no earlier project removes nothing.
			if(Project != null && ProgrammingModel != null)
			{
				LibrariesWeakEventManager.RemoveListener(ProgrammingModel, this);
				ProgramsWeakEventManager.RemoveListener(ProgrammingModel, this);
			}

			Project = project;

			if (Project != null && ProgrammingModel != null)
			{
				LibrariesWeakEventManager.AddListener(ProgrammingModel, this);
				ProgramsWeakEventManager.AddListener(ProgrammingModel, this);
			}

			// Runs even for a null project, which empties the tree.
			SelectBlocks();
		}

		/// <summary>
		/// Select all exist project's blocks
		/// </summary>
		public void SelectBlocks()
		{
			// An open find window would search the old nodes, so it is closed before any rebuild.
			CloseFindModeless();

			if (IsEmptyEnumDictionary())
			{
				treeView.Nodes.Clear();
				return;
			}

			// The snapshot must be taken from the old nodes before SelectTreeFolders clears them,
			// and restored only once the new nodes exist.
			PrepareExpandedHistory();
			SelectTreeFolders();
			ApplyExpandedHistory();
		}

		/// <summary>
		/// Clear any blocks
		/// </summary>
		public void ClearBlocks()
		{
			// Removes the "*" seed too; the next PrepareExpandedHistory adds an entry again for
			// prevFilter.
			treeHistory.Clear();
			treeView.Nodes.Clear();
		}

		/// <summary>
		/// Fill treeview by enums
		/// </summary>
		private void SelectTreeFolders()
		{
			// Hidden while refilling so the tree is not repainted for each added node.
			treeView.Visible = false;
			treeView.Nodes.Clear();

			foreach (DictionaryEntry de in EnumDictionary)
			{
				var enumItem = de.Value as EnumItem;
				var treeNode = SelectTreeFolder(enumItem);
				// Folders with no children are dropped, so an enum whose values are all filtered
				// out, empty or null never appears.
				if(treeNode != null && treeNode.Nodes.Count != 0)
					treeView.Nodes.Add(treeNode);
			}
			treeView.Sort();
			treeView.Visible = true;
		}

		/// <summary>
		/// Fill treenode by enum's values
		/// </summary>
		/// <param name="enumItem">Enum item</param>
		/// <returns>Filled node</returns>
		private TreeNode SelectTreeFolder(EnumItem enumItem)
		{
			if (enumItem == null || string.IsNullOrEmpty(enumItem.Name))
				return null;

			// Name doubles as the key for Nodes.ContainsKey and Nodes[...] in ExpandFolders and
			// for FindNodeByText lookups by enum name.
			var treeNode = new TreeNode(enumItem.Name)
			{
				Name = enumItem.Name,
				Tag = enumItem,
				ImageIndex = 2, // Folder
				SelectedImageIndex = 2,
				ToolTipText = enumItem.GetInfo(toolTipTypeInfo)
			};

			// If the enum name contains the filter, every value is kept; otherwise only values
			// containing it. With filter "RED", enum "COLOR" with RED and GREEN shows only RED,
			// while enum "REDS" shows both. Matching is a case-insensitive substring test.
			var isCheckByParent = !IsFilterEmpty &&
								  enumItem.Name.IndexOf(Filter, StringComparison.InvariantCultureIgnoreCase) == -1;

			// A folder without children is returned here and discarded by SelectTreeFolders.
			if (enumItem.Values == null) return treeNode;

			foreach (var instance in enumItem.Values)
			{
				if (!string.IsNullOrEmpty(instance))
				{
					if (isCheckByParent && !IsFilterEmpty && instance.IndexOf(Filter, StringComparison.InvariantCultureIgnoreCase) == -1)
						continue;

					// The tooltip uses the same "enum#value" form as the drag payload.
					var nodeInstance = new TreeNode(instance)
					{
						Name = instance,
						Tag = instance,
						ImageIndex = 8, // Instance
						SelectedImageIndex = 8,
						ToolTipText = String.Format("{0}#{1}", enumItem.Name, instance)
					};

					treeNode.Nodes.Add(nodeInstance);
				}
			}
			return treeNode;
		}

		private void PrepareExpandedHistory()
		{
			// A fresh snapshot of the current tree replaces any older one kept for that filter.
			if (treeHistory.ContainsKey(prevFilter))
			{
				treeHistory[prevFilter] = new FBTreeHistory(treeView);
			}
			else
			{
				treeHistory.Add(prevFilter, new FBTreeHistory(treeView));
			}
		}

		private void ApplyExpandedHistory()
		{
			// An empty filter maps to the "*" key so unfiltered views share the seeded entry.
			string expandedFilter = Filter;
			if (string.IsNullOrEmpty(expandedFilter))
				expandedFilter = "*";

			if (treeView.Nodes.Count > 0)
			{
				FBTreeHistory history = null;

				// Lookup order is the new filter's history, then the previous filter's, then the
				// key from FindCompatibleFilter; a history is used only if it recorded folders.
				if (treeHistory.ContainsKey(expandedFilter) && treeHistory[expandedFilter].HasSubFolders)
				{
					history = treeHistory[expandedFilter];
				}
				if (history == null && treeHistory.ContainsKey(prevFilter) && treeHistory[prevFilter].HasSubFolders)
				{
					history = treeHistory[prevFilter];
				}
				if (history == null)
				{
					var compatibleFilter = FindCompatibleFilter(expandedFilter);
					if (treeHistory.ContainsKey(compatibleFilter) && treeHistory[compatibleFilter].HasSubFolders)
					{
						history = treeHistory[compatibleFilter];
					}
				}
				if(history != null)
				{
					ExpandFolders(history);
				}
				// If restoring selected nothing, the first child of the first expanded folder is
				// selected; with no expanded folder nothing is selected.
				if (treeView.SelectedNode == null)
				{
					SelectFirstCompatible();
				}
			}
			// Updated even when the tree is empty, so the next snapshot is stored under this
			// filter.
			prevFilter = expandedFilter;
		}

		/// <summary>
		/// Starts from the given filter and swaps in any history key that begins with the current
		/// pick, ignoring case, and is shorter than it.
		/// </summary>
		private string FindCompatibleFilter(string filter)
		{
			string retKey = filter;
			foreach (var item in treeHistory)
			{
				var key = item.Key;
				if (key.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) == 0 && retKey.Length > key.Length)
					retKey = key;
			}
			return retKey;
		}

		private void SelectFirstCompatible()
		{
			foreach (TreeNode node in treeView.Nodes)
			{
				if (node.IsExpanded && node.Nodes.Count != 0)
				{
					treeView.SelectedNode = node.Nodes[0];
					break;
				}
			}
		}

		private void ExpandFolders(FBTreeHistory history)
		{
			foreach (var folder in history.SubFolders)
			{
				// Top-level folders are matched by enum name; recorded folders no longer in the
				// tree are skipped.
				var node = TreeHelper.FindNodeByText(treeView.Nodes, folder.Name);
				if (node != null)
				{
					ExpandFolders(node, folder);
				}
			}
		}
		
		private void ExpandFolders(TreeNode treeNode, FBTreeHistory.ExpandedFolder folder)
		{
			if (treeNode == null || folder == null)
				return;

			treeNode.Expand();
			// A selected folder wins over a selected child; the child is found by node Name, which
			// SelectTreeFolder sets to the value text.
			if (folder.IsSelected)
			{
				treeView.SelectedNode = treeNode;
			}
			else if (folder.HasSelectedNode && treeNode.Nodes.ContainsKey(folder.SelectedNode))
			{
				treeView.SelectedNode = treeNode.Nodes[folder.SelectedNode];
			}
			// Recurses through whatever nesting the history recorded, matching each level by text
			// within the current node's children.
			if (folder.HasSubFolders)
			{
				foreach (var f in folder.SubFolders)
				{
					var node = TreeHelper.FindNodeByText(treeNode.Nodes, f.Name);
					if (node != null)
					{
						ExpandFolders(node, f);
					}
				}
			}
		}
		/// <summary>
		/// Get all enums of the project
		/// </summary>
		public System.Collections.Specialized.OrderedDictionary EnumDictionary
		{
			get { return Project != null ? Project.Enums : null; }
		}

		/// <summary>
		/// Check if enums dictionary is empty
		/// </summary>
		/// <returns>Check result</returns>
		private bool IsEmptyEnumDictionary()
		{
			// Also true when no project is set, since EnumDictionary is then null.
			return EnumDictionary == null || EnumDictionary.Count == 0;
		}

		/// <summary>
		/// Enable or disable computer debugging mode
		/// </summary>
		/// <param name="enable">Enable/Disable parameter</param>
		public void EnableDebugging(bool enable)
		{
			isDebugging = enable;

			// Only the flag changes; tooltips of existing nodes keep their text until the next
			// rebuild recomputes them.
			InitializeToolTip(enable);
		}

		/// <summary>
		/// Remove library extensions event listeners
		/// </summary>
		public void RemoveListeners()
		{
			// Unlike SelectBlocks, removal here does not depend on a project being set.
			if (ProgrammingModel == null) return;
			LibrariesWeakEventManager.RemoveListener(ProgrammingModel, this);
			ProgramsWeakEventManager.RemoveListener(ProgrammingModel, this);
		}

		#endregion Interface

		#region Event Handling
		
		/// <summary>
		/// Generate drag and drop event
		/// </summary>
		/// <param name="sender">Event generator</param>
		/// <param name="e">EventArgs</param>
		private void TreeViewItemDrag(object sender, ItemDragEventArgs e)
		{
			// If debugging - exit
			if (isDebugging) return;

			var treeNode = e.Item as TreeNode;
			if (treeNode == null) return;

			string enumName = string.Empty;
			string valueName = string.Empty;

			// Dragging a folder sends its first child in tree order: folder COLOR whose first
			// child is RED gives "COLOR#RED".
			if (treeNode.Tag is EnumItem)
			{
				var enumItem = treeNode.Tag as EnumItem;

				enumName = enumItem.Name;
				if (treeNode.Nodes.Count > 0) valueName = (string)treeNode.Nodes[0].Tag;
			}
			else
			{
				valueName = (string)treeNode.Tag;
				if (treeNode.Parent != null)
				{
					var enumItem = treeNode.Parent.Tag as EnumItem;
					if (enumItem != null) enumName = enumItem.Name;
				}
			}

			// A folder with no values, or a value whose parent is not an enum folder, starts no
			// drag.
			if (string.IsNullOrEmpty(enumName) || string.IsNullOrEmpty(valueName))
				return;

			var dataObject = new DataObject();
			try
			{
				using (Stream stream = new MemoryStream())
				{
					using (var streamWriter = new StreamWriter(stream))
					{
						// Payload is "enum#value" followed by a NUL character, encoded by the
						// StreamWriter default UTF-8.
						streamWriter.Write("{0}#{1}\0", enumName, valueName);
						streamWriter.Flush();
						dataObject.SetData(dragDefFormat.Name, stream);
						// DoDragDrop blocks until the drop ends, so it runs inside the using
						// blocks while the stream is still open.
						DoDragDrop(dataObject, DragDropEffects.All);
					}
				}
			}
			catch
			{
				// In case of exception generate empty Drag & Drop event
				DoDragDrop(dataObject, DragDropEffects.None);
			}
		}

		/// <summary>
		/// Generate drag over event
		/// </summary>
		/// <param name="sender">Event generator</param>
		/// <param name="e">DragEventArgs</param>
		private void DragOverTreeView(object sender, DragEventArgs e)
		{
			// Every drop onto the tree is refused, including its own items, even though AllowDrop
			// is true.
			e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// Handle destruction
		/// </summary>
		/// <param name="sender">Event generator</param>
		/// <param name="e">EventArgs</param>
		public void OnHandleDestroyed(object sender, EventArgs e)
		{
			CloseFindModeless();
		}

		/// <summary>
		/// Handle library extensions change
		/// </summary>
		/// <param name="managerType">Manager type</param>
		/// <param name="sender">Event generator</param>
		/// <param name="e">EventArgs</param>
		/// <returns>Handling result</returns>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			// Any library change rebuilds; program events rebuild only for the listed database
			// events; both managers report handled, while any other manager returns false.
			if (managerType == typeof(LibrariesWeakEventManager))
			{
				SelectBlocks();
				return true;
			}

			if (managerType == typeof(ProgramsWeakEventManager))
			{
				var de = e as DatabaseEventArgs;
				if (de != null && (de.WParam == DatabaseEvent.ObjectCreated ||
							de.WParam == DatabaseEvent.ObjectDestroyed ||
							de.WParam == DatabaseEvent.ObjectFixed ||
					        de.WParam == DatabaseEvent.ObjectRetained ||
					        de.WParam == DatabaseEvent.FunctionBlockCRCChanged))
				{
					SelectBlocks();
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Find filter button pressed
		/// </summary>
		private void OnFindClick(object sender, EventArgs e)
		{
			FindObject();
		}

		/// <summary>
		/// Update container on resizing
		/// </summary>
		private void OnControlResize(object sender, EventArgs e)
		{
			ResizeFilter(false);
		}

		/// <summary>
		/// Change filter by text box change
		/// </summary>
		/// <param name="sender">Event generator</param>
		/// <param name="e">EventArgs</param>
		private void OnFilterChanged(object sender, EventArgs e)
		{
			// Filter must be updated first because SelectTreeFolder and ApplyExpandedHistory read
			// it during the rebuild.
			ApplyFilter();
			SelectBlocks();
		}
		
		/// <summary>
		/// Apply filter 
		/// </summary>
		private void ApplyFilter()
		{
			// Text contains default value
			string filter = textBoxFilter.Text;
			// Other text is trimmed and upper-cased, so " red " becomes "RED" and "red" and "RED"
			// share one history key.
			if (String.Compare(DefFilterText, filter, StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				filter = String.Empty;
			}
			else
			{
				// Cut first and last blank chars
				if (!string.IsNullOrEmpty(filter)) filter = filter.Trim();

				// Make string upper 
				if (!string.IsNullOrEmpty(filter)) filter = filter.ToUpper();
			}
			Filter = filter;
			IsFilterEmpty = String.IsNullOrEmpty(filter);
		}

		/// <summary>
		/// Draw tree node
		/// </summary>
		/// <param name="sender">Event generator</param>
		/// <param name="e">DrawTreeNodeEventArgs</param>
		private void DrawTreeNode(object sender, DrawTreeNodeEventArgs e)
		{
		    if (e.Node == null || e.Node.TreeView == null) return;

			// When the tree lacks focus, the selected node is painted gray with highlight text so
			// the selection stays visible; every other case uses default drawing.
			if (!e.Node.TreeView.Focused && e.Node == e.Node.TreeView.SelectedNode)
			{
				var font = (e.Node.NodeFont ?? e.Node.TreeView.Font);
				e.Graphics.FillRectangle(Brushes.Gray, e.Bounds);
				ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds, SystemColors.HighlightText, SystemColors.Highlight);
				TextRenderer.DrawText(e.Graphics, e.Node.Text, font, e.Bounds, SystemColors.HighlightText);
			}
			else
			{
				e.DrawDefault = true;
			}
		}

		/// <summary>
		/// Key down handling
		/// </summary>
		/// <param name="sender">Event generator</param>
		/// <param name="e">KeyEventArgs</param>
		private void KeyDownTreeView(object sender, KeyEventArgs e)
		{
			// Handle custom keys
			if (KeyProcessing(e.KeyCode, e.Modifiers))
				e.Handled = true;
		}

		/// <summary>
		/// Key down handling
		/// </summary>
		/// <param name="e">PreviewKeyDownEventArgs</param>
		protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
		{
			// Handle custom keys
			if (KeyProcessing(e.KeyCode, e.Modifiers))
				return;

			// Skipped when Ctrl+F was handled, so PreviewKeyDown subscribers are not raised for
			// it.
			base.OnPreviewKeyDown(e);
		}

		/// <summary>
		/// Process keys
		/// </summary>
		/// <param name="keyCode">Key code</param>
		/// <param name="modifiers">Modifiers</param>
		/// <returns>Is key processed</returns>
		private bool KeyProcessing(Keys keyCode, Keys modifiers)
		{
			// Ctrl + F: Find block
			if (modifiers == Keys.Control && keyCode == Keys.F)
			{
				// Only plain Control matches; Ctrl+Shift+F or other combinations fall through.
				FindObject();
				return true;
			}
			return false;
		}

		#endregion Event Handling

		#region Search by name

		/// <summary>
		/// Close modeless window if any
		/// </summary>
		public static void CloseFindModeless()
		{
			// The reference is cleared only when the window was visible; a hidden window stays
			// referenced.
			if (findModelessWindow == null || !findModelessWindow.IsVisible) return;
			findModelessWindow.Close();
			findModelessWindow = null;
		}

		/// <summary>
		/// Show FindObject window
		/// </summary>
		public void FindObject()
		{
			if (treeView == null) return;
			CloseFindModeless();

			// The search text starts as the selected node's text, and the three callbacks move the
			// selection to each match.
			var model = new BaseFindModel(
				OnFindEnum,
				OnFindNextEnum,
				OnFindPrevEnum,
				treeView.SelectedNode == null ? string.Empty : treeView.SelectedNode.Text,
				true, "");

			findModelessWindow = SimpleFindWindow.ShowModelModeless(model);
		}

		/// <summary>
		/// Find enum handler
		/// </summary>
		/// <param name="pattern">Search pattern</param>
		private void OnFindEnum(string pattern)
		{
			var node = TreeHelper.FindNodeByPartOfText(treeView, pattern);
			if (node == null) return;

			treeView.SelectedNode = node;
			// Pumps pending window messages so the new selection is painted before the handler
			// returns to the find window.
			Application.DoEvents();			
		}

		/// <summary>
		/// Find next enum handler
		/// </summary>
		/// <param name="pattern">Search pattern</param>
		private void OnFindNextEnum(string pattern)
		{
			var node = TreeHelper.FindNextNodeByPartOfText(treeView, pattern);
			if (node == null) return;

			treeView.SelectedNode = node;
			Application.DoEvents();
		}

		/// <summary>
		/// Find prev enum handler
		/// </summary>
		/// <param name="pattern">Search pattern</param>
		private void OnFindPrevEnum(string pattern)
		{
			var node = TreeHelper.FindPrevNodeByPartOfText(treeView, pattern);
			if (node == null) return;

			treeView.SelectedNode = node;
			Application.DoEvents();
		}
		#endregion Search by name

		#region Filter

		/// <summary>
		/// Get current filter
		/// </summary>
		public string Filter { get; protected set; }

		/// <summary>
		/// Get current filter state
		/// </summary>
		public bool IsFilterEmpty { get; protected set; }

		#endregion Filter

		#region Size Filter

		/// <summary>
		/// Size button clicked
		/// </summary>
		/// <param name="sender">Event generator</param>
		/// <param name="e">EventArgs</param>
		private void OnSizeButtonClicked(object sender, EventArgs e)
		{
			// ResizeFilter(true) also swaps the show/hide image and repaints the panel.
			isFilterVisible = !isFilterVisible;
			ResizeFilter(true);
		}

		/// <summary>
		/// Resize filter bar
		/// </summary>
		/// <param name="needUpdate">Flag for update</param>
		private void ResizeFilter(bool needUpdate = false)
		{
			// The panel sits 20 px from the right edge: at width 200 it starts at 24 when open and
			// 152 when collapsed. At width 24 only the show/hide button fits, since the find
			// button starts at 24.
			panelFilter.Width = isFilterVisible ? 156 : 24;
			panelFilter.Left = Width - panelFilter.Width - 20;

			buttonFind.Left = 24;

			panelTextHolder.Left = 48;
			panelTextHolder.Width = isFilterVisible ? 108 : 0;

			textBoxFilter.Left = 1;
			textBoxFilter.Top = 2;
			textBoxFilter.Width = isFilterVisible ? 106 : 0;

			if (needUpdate)
			{
				buttonShowHide.ImageIndex = isFilterVisible ? 0 : 1;
				panelFilter.Invalidate();
				panelFilter.Update();
			}
		}

		/// <summary>
		/// Filter got focus event
		/// </summary>
		/// <param name="sender">Event generator</param>
		/// <param name="e">EventArgs</param>
		private void OnFilterGotFocus(object sender, EventArgs e)
		{
			// Text contains default value
			if (String.Compare(DefFilterText, textBoxFilter.Text, StringComparison.InvariantCultureIgnoreCase) != 0)
				return;
			
			// Detached so clearing the placeholder does not run the filter and rebuild the tree.
			textBoxFilter.TextChanged -= OnFilterChanged;

			textBoxFilter.Text = String.Empty;

			textBoxFilter.TextChanged += OnFilterChanged;

			textBoxFilter.ForeColor = RealFilterColor;
		}
		
		/// <summary>
		/// Filter lost focus event
		/// </summary>
		/// <param name="sender">Event generator</param>
		/// <param name="e">EventArgs</param>
		private void OnFilterLostFocus(object sender, EventArgs e)
		{
			var text = textBoxFilter.Text;
			if (string.IsNullOrEmpty(text))
			{
				// Same guard for restoring the placeholder; Filter is already empty because
				// clearing the text ran the handler.
				textBoxFilter.TextChanged -= OnFilterChanged;

				textBoxFilter.Text = DefFilterText;

				textBoxFilter.TextChanged += OnFilterChanged;

				textBoxFilter.ForeColor = DefFilterColor;
			}
			else if (String.Compare(DefFilterText, text, StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				textBoxFilter.ForeColor = DefFilterColor;
			}
			else
			{
				textBoxFilter.ForeColor = RealFilterColor;
			}
		}
		
		#endregion Size Filter

		#region IProjectContainer

		/// <summary>
		/// Get the help topic to bring up when the user hits the F1 key.
		/// </summary>
		public string HelpKey
		{
			// Requires ProgrammingModel to be set, which the constructor does first.
			get { return ProgrammingModel.PrintHelpKeyForIEC(Enumerators); }
		}
		
		#endregion

		#region ContextMenu

		private void MouseDownTreeView(object sender, MouseEventArgs e)
		{
			// Selection moves only when the click lands on a node's label bounds; a right click
			// shows the menu wherever it lands.
			var treeNode = treeView.GetNodeAt(e.X, e.Y);
			if (treeNode != null)
			{
				if (treeNode.Bounds.Contains(e.X, e.Y))
				{
					treeView.SelectedNode = treeNode;
				}
			}
			if (e.Button == MouseButtons.Right)
			{
				// treeView fills this control from (0,0), so tree coordinates convert correctly
				// through this control's PointToScreen.
				ShowContextMenu(this, PointToScreen(e.Location), treeView);
			}
		}

		private void InitializeContextMenu()
		{
			ContextMenuObject = new ContextMenuStrip();
			// Looked up once; a null command makes ShowContextMenu do nothing.
			ContextMenuCommand = CommandRepository.Instance.GetCommand(typeof(ShowContextMenuEnumsIECCommand));
		}

		public ICommand ContextMenuCommand { get; set; }
		public ContextMenuStrip ContextMenuObject { get; set; }

		public void ShowContextMenu(Control owner, Point point, object context)
		{
			// The array starts with the menu strip, the project, which may be null, and the
			// context, followed by owner and point where the overload has them; the command reads
			// this order.
			var param = new object[] { ContextMenuObject, Project, context, owner, point };
			ShowContextMenu(param);
		}

		public void ShowContextMenu(Point point, object context)
		{
			var param = new object[] { ContextMenuObject, Project, context, point };
			ShowContextMenu(param);
		}

		public void ShowContextMenu(object context)
		{
			var param = new object[] { ContextMenuObject, Project, context };
			ShowContextMenu(param);
		}

		private void ShowContextMenu(object[] parameter)
		{
			if (ContextMenuCommand == null) return;
			if (ContextMenuCommand.CanExecute(parameter))
				ContextMenuCommand.Execute(parameter);
		}

		#endregion

		#region Designer

		private IContainer components;
		private TreeView treeView;
		private ImageList imageList;
		private ImageList imageListButton;
		private ToolTip toolTip;
		private Panel panelFilter;
		private Button buttonShowHide;
		private Button buttonFind;
		private Panel panelTextHolder;
		private TextBox textBoxFilter;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">True if managed resources should be disposed</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Handlers are attached here, so TextChanged is already live when the constructor sets the
		/// placeholder.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			var resources = new ComponentResourceManager(typeof(EnumsDepositary));
			treeView = new TreeView();
			imageList = new ImageList(components);
			imageListButton = new ImageList(components);
			toolTip = new ToolTip(components);
			buttonShowHide = new Button();
			buttonFind = new Button();
			textBoxFilter = new TextBox();
			panelFilter = new Panel();
			panelTextHolder = new Panel();
			panelFilter.SuspendLayout();
			panelTextHolder.SuspendLayout();
			SuspendLayout();
			// 
			// treeView
			// 
			treeView.AllowDrop = true;
			treeView.BorderStyle = BorderStyle.None;
			treeView.Dock = DockStyle.Fill;
			treeView.HideSelection = false;
			treeView.ImageIndex = 0;
			treeView.ImageList = imageList;
			treeView.Location = new Point(0, 0);
			treeView.Margin = new Padding(0);
			treeView.Name = "treeView";
			treeView.ShowNodeToolTips = true;
			treeView.SelectedImageIndex = 0;
			treeView.Size = new Size(200, 240);
			treeView.TabIndex = 2;
			treeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
			treeView.DrawNode += DrawTreeNode;
			treeView.ItemDrag += TreeViewItemDrag;
			treeView.DragOver += DragOverTreeView;
			treeView.MouseDown += MouseDownTreeView;
			treeView.KeyDown += KeyDownTreeView;
			// 
			// imageList
			// 
			imageList.ImageStream = (ImageListStreamer)resources.GetObject("imageList.ImageStream");
			imageList.TransparentColor = Color.Transparent;
			imageList.Images.SetKeyName(0, "IEC61131-FolderRed.ico");
			imageList.Images.SetKeyName(1, "IEC61131-FolderGreen.ico");
			imageList.Images.SetKeyName(2, "IEC61131-Folder.ico");
			imageList.Images.SetKeyName(3, "IEC61131-FolderGray.ico");
			imageList.Images.SetKeyName(4, "IEC61131-FolderBlue.ico");
			imageList.Images.SetKeyName(5, "IEC61131-AddFB.ico");
			imageList.Images.SetKeyName(6, "IEC61131-AddFunc.ico");
			imageList.Images.SetKeyName(7, "IEC61131-AddOperator.ico");
			imageList.Images.SetKeyName(8, "IEC61131-AddVar.ico");
			// 
			// imageListButton
			// 
			imageListButton.ImageStream = (ImageListStreamer)resources.GetObject("imageListButton.ImageStream");
			imageListButton.TransparentColor = Color.Transparent;
			imageListButton.Images.SetKeyName(0, "duble_arrow_white_right.png");
			imageListButton.Images.SetKeyName(1, "duble_arrow_white.png");
			// 
			// panelFilter
			// 
			panelFilter.Anchor = AnchorStyles.Top;
			panelFilter.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			panelFilter.BackColor = SystemColors.Window;
			panelFilter.Controls.Add(buttonShowHide);
			panelFilter.Controls.Add(buttonFind);
			panelFilter.Controls.Add(panelTextHolder);
			panelFilter.Location = new Point(44, 0);
			panelFilter.Margin = new Padding(0);
			panelFilter.Name = "panelFilter";
			panelFilter.Size = new Size(156, 22);
			panelFilter.TabIndex = 3;
			// 
			// buttonShowHide
			// 
			buttonShowHide.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			buttonShowHide.FlatStyle = FlatStyle.Flat;
			buttonShowHide.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			buttonShowHide.ImageIndex = 0;
			buttonShowHide.ImageList = imageListButton;
			buttonShowHide.Location = new Point(0, 0);
			buttonShowHide.Margin = new Padding(0);
			buttonShowHide.Name = "buttonShowHide";
			buttonShowHide.Size = new Size(20, 20);
			buttonShowHide.TabIndex = 0;
			buttonShowHide.TextAlign = ContentAlignment.TopCenter;
			buttonShowHide.TextImageRelation = TextImageRelation.ImageBeforeText;
			toolTip.SetToolTip(buttonShowHide, "Show/Hide Enum Filters Bar");
			buttonShowHide.UseVisualStyleBackColor = true;
			buttonShowHide.Click += OnSizeButtonClicked;
			// 
			// buttonFind
			// 
			buttonFind.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			buttonFind.FlatStyle = FlatStyle.Flat;
			buttonFind.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			buttonFind.Image = Properties.Resources.ProgramContextMenuEditFindImage;
			buttonFind.Location = new Point(24, 0);
			buttonFind.Margin = new Padding(0);
			buttonFind.Name = "buttonFind";
			buttonFind.Size = new Size(20, 20);
			buttonFind.TabIndex = 2;
			buttonFind.TextAlign = ContentAlignment.TopCenter;
			buttonFind.TextImageRelation = TextImageRelation.ImageBeforeText;
			toolTip.SetToolTip(buttonFind, "Find Enum");
			buttonFind.UseVisualStyleBackColor = true;
			buttonFind.Click += OnFindClick;
			// 
			// panelTextHolder
			// 
			panelTextHolder.BorderStyle = BorderStyle.FixedSingle;
			panelTextHolder.Controls.Add(textBoxFilter);
			panelTextHolder.Location = new Point(0, 0);
			panelTextHolder.Name = "panelTextHolder";
			panelTextHolder.Size = new Size(78, 20);
			panelTextHolder.TabIndex = 3;
			// 
			// textBoxFilter
			// 
			textBoxFilter.BorderStyle = BorderStyle.None;
			textBoxFilter.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 177);
			textBoxFilter.Location = new Point(1, 2);
			textBoxFilter.Margin = new Padding(0);
			textBoxFilter.MaxLength = 32;
			textBoxFilter.Name = "textBoxFilter";
			textBoxFilter.Size = new Size(76, 15);
			textBoxFilter.TabIndex = 1;
			toolTip.SetToolTip(textBoxFilter, "Enter Enum Filter");
			textBoxFilter.WordWrap = false;
			textBoxFilter.TextChanged += OnFilterChanged;
			textBoxFilter.GotFocus += OnFilterGotFocus;
			textBoxFilter.LostFocus += OnFilterLostFocus;
			// 
			// EnumsDepositary
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(panelFilter);
			Controls.Add(treeView);
			Name = "EnumsDepositary";
			Size = new Size(200, 240);
			Resize += OnControlResize;
			HandleDestroyed += OnHandleDestroyed;
			panelFilter.ResumeLayout(false);
			panelTextHolder.ResumeLayout(false);
			panelTextHolder.PerformLayout();
			ResumeLayout(false);
		}

		#endregion Designer
	}
}
