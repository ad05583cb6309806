/*
 * Hosts the tab strip of program, graphic and project-data editors for a GmasProgrammingViewModel
 * taken from DataContext, and keeps the open tabs in step with the programming model's layout
 * model. Setting ProgrammingModel calls UninitializePresenter on the old model and
 * InitializePresenter on the new one. A layout reload is deferred through a WinForms timer whose
 * tick first offers to reopen read-only projects, then rebuilds the tabs from the stored layout
 * parameters. Removing or replacing tab containers writes the layout back. Editors are reached
 * through each tab's generated TabItem, and save, close and refresh helpers work per project or
 * over every tab.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Markup;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.UI.WPF;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Model.Options;
using SyreLio.GmasIEC61131Programming.View.Auxiliaries;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors;
using SyreLio.GmasIEC61131Programming.View.Properties;
using SyreLio.GmasIEC61131Programming.View.TabContainer;
using SyreLio.GmasIEC61131Programming.ViewModel;
using Forms = System.Windows.Forms;

namespace SyreLio.GmasIEC61131Programming.View.WpfView
{
	/// <summary>
	/// Interaction logic for ProgramsEditorControl.xaml
	/// </summary>
	public partial class ProgramsEditorControl : UserControl, IWeakEventListener, INotifyPropertyChanged
	{
        /// <summary>
        /// Forms.Timer intervals are in milliseconds, so a requested reload runs about one second
        /// later.
        /// </summary>
        private const int LoadLayoutTimeout = 1000;
		private readonly Forms.Timer loadLayoutTimer;
		private bool isLoadLayout;
		private Forms.Control modelWinControl;
		private ProgrammingModel programmingModel;
	    private bool auxiliariesVisible;
		private TemporaryClosedTabPages temporaryClosedTabPages;
		private string temporarySelectedModel;
		private Type temporarySelectedPageType;
		private ProjectModel temporarySelectedProject;
		/// <summary>
		/// These find/replace fields are static, so every instance of the control shares them.
		/// </summary>
		private static Window findModelessWindow;
		private static string findInProject;
		private static string findPattern;
		private static string replacePattern;
		private static bool matchWholeWord;
		private static bool matchCase;

        public ProgramsEditorControl()
		{
			InitializeComponent();

			tabcontrol.SelectionChanged += OnSelectedPageChanged;
			tabcontrol.ItemContainerGenerator.ItemsChanged += ItemContainerGenerator_ItemsChanged;
			DataContextChanged += ProgramsEditorControl_DataContextChanged;

			loadLayoutTimer = new Forms.Timer { Interval = LoadLayoutTimeout };
			loadLayoutTimer.Tick += OnLoadLayoutTick;
		}

        /// <summary>
        /// These defaults hold only until a view model arrives and the splitter distance replaces
        /// them.
        /// </summary>
        private double lastAuxiliaryWidth = 1.0;
        private double lastEditorWidth = 3.0;
		private void ProgramsEditorControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (ViewModel != null)
			{
			    // The two widths are complementary fractions: a splitter distance of 0.75 gives an
			    // editor width of 0.75 and an auxiliary width of 0.25.
			    lastEditorWidth = ViewModel.EditorSplitterDistance;
			    lastAuxiliaryWidth = 1.0 - ViewModel.EditorSplitterDistance;
				
				ViewModel.AuxiliariesVM.LayoutTypeChanged +=AuxiliariesVM_LayoutTypeChanged;
				ViewModel.Selection.SelectedComponentChanged += Selection_SelectedComponentChanged;
                SetAuxiliaryVisible();
			}
		}

        private PropertyChangedEventHandler ct;
		#region UI Handlers

		/// <summary>
		/// Double-clicking the tab strip opens the currently selected page modally, with zero
		/// passed for both numeric arguments.
		/// </summary>
		private void tabcontrol_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			ShowModalPage(SelectedPage, 0, 0);
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			RemoveTabPage(sender);
		}
		private void RemoveTabPage(object sender)
		{
			// The close button's DataContext is the tab it belongs to. A DataContext of another
			// type becomes null, and RemoveTab then returns without doing anything.
			var page = (sender as FrameworkElement).DataContext as ComponentTabViewModel;
			RemoveTab(page);
		}
		private void RemoveTab(ComponentTabViewModel page)
		{
			if (page == null)
			{
				return;
			}

			// Saving and confirming happen before removal, so pending edits are handled while the
			// tab and its editor still exist.
			SaveAndConfirm(page);
			RemovePage(page);
		}
	    private void MenuItem_Click(object sender, RoutedEventArgs e)
	    {
            // There is no increment because each RemoveTab call is expected to remove the tab at
            // index 0 from Tabs. If a tab stayed in the collection, this loop would not end.
            for (var i = 0; i < ViewModel.TabsContainerViewModel.Tabs.Count; )
            {
                RemoveTab(ViewModel.TabsContainerViewModel.Tabs[i]);
            }
	    }

	    private void MenuItem_Click_1(object sender, RoutedEventArgs e)
	    {
            var page = (sender as FrameworkElement).DataContext as ComponentTabViewModel;
	        // The index advances only past the kept page. For example, with tabs A, B, C and B
	        // kept: A is removed and B moves to index 0, B is skipped so i becomes 1, then C is
	        // removed and the loop ends.
	        for (var i = 0; i < ViewModel.TabsContainerViewModel.Tabs.Count; )
	        {
                if (ViewModel.TabsContainerViewModel.Tabs[i] != page)
                {
                    RemoveTab(ViewModel.TabsContainerViewModel.Tabs[i]);
                }
                else
                {
                    i++;
                }
	        }
	    }
		#endregion

		#region Layout methods

		public ProgrammingModel ProgrammingModel
		{
			get { return programmingModel; }

			set
			{
				// The old model is released before the field changes. Assigning the same model
				// again therefore runs both the uninitialize and the initialize calls.
				var oldModel = ProgrammingModel;
				if (oldModel != null)
				{
					UninitializePresenter(oldModel);
				}

				programmingModel = value;
				if (value != null)
				{
					InitializePresenter(value);
				}
			}
		}
		private void ItemContainerGenerator_ItemsChanged(object sender, ItemsChangedEventArgs e)
		{
			// Only removals and replacements persist the layout, so a closed tab drops out of the
			// stored layout. Additions are not saved here.
			if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
			{
				SaveLayoutParameters();
			}
		}

		private void LoadProgramEditorTabsAsync()
		{
			if (ProgrammingModel == null)
			{
				return;
			}
			
            // While the timer is running, further requests are absorbed, so several calls produce
            // a single reload.
            if (!loadLayoutTimer.Enabled)
			{
				isLoadLayout = true;
				loadLayoutTimer.Start();
			}
		}
		private void OnLoadLayoutTick(object sender, EventArgs e)
		{
			// A Forms.Timer repeats, so it is stopped first to make each request load only once.
			loadLayoutTimer.Stop();
			ProjectsLoadingErrorsAction();
			LoadProgramEditorTabs();
		}
		private void LoadProgramEditorTabs()
		{
			// Tabs are cleared before the model is checked, so a missing layout model leaves the
			// control with no tabs.
			RemoveAllPages();

			if (ProgrammingModel == null || ProgrammingModel.LayoutModel == null)
			{
				return;
			}
			// The option is read once, and the same value applies to every page restored in this
			// pass.
			bool preventLoadLayoutFirstEvent = GdiOptions.FindPouInTheTree;
		    foreach (var layout in ProgrammingModel.LayoutModel.LayoutParameters)
			{
				// A layout entry whose project can no longer be resolved is skipped.
				var project = ProgrammingModel.LayoutModel.GetProjectByProperty(layout);
				if (project == null)
				{
					continue;
				}

				ComponentTabViewModel page = null;
				// The type checks run in order and the first match wins. An entry matching none of
				// them, or a program or graphic that cannot be resolved, leaves page null.
				if (ProgrammingModel.LayoutModel.IsDictionaryData(layout))
				{
					page = AddDictionaryEditorPage(project, false);
				}
				else if (ProgrammingModel.LayoutModel.IsGlobalDefinesData(layout))
				{
					page = AddGlobalDefinesEditorPage(project, false);
				}
                else if (ProgrammingModel.LayoutModel.IsProfilesData(layout))
                {
                    page = AddProfilesEditorPage(project, layout.Value, false);
                }
				else if (ProgrammingModel.LayoutModel.IsDataTypesData(layout))
				{
					page = AddDataTypesEditorPage(project, false);
				}
				else if (ProgrammingModel.LayoutModel.IsProgramModelData(layout))
				{
					var program = ProgrammingModel.LayoutModel.GetProgramByProperty(layout);
					if (program != null)
					{
						page = AddProgramEditorPage(program, layout.Value, false);
					}
				}
				else if (ProgrammingModel.LayoutModel.IsGraphicModelData(layout))
				{
					var graphic = ProgrammingModel.LayoutModel.GetGraphicByProperty(layout);
					if (graphic != null)
					{
						page = AddGraphicEditorPage(graphic, layout.Value, false);
					}
				}

				if (preventLoadLayoutFirstEvent)
				{
					PreventLoadLayoutFirstEvent(page);
				}
			}

			// The stored selection is applied only after all pages exist, so the index refers to
			// the rebuilt tab order.
			SelectedTabIndex = ProgrammingModel.LayoutModel.GetSelectedTabIndexData();
		}

		private void PreventLoadLayoutFirstEvent(ComponentTabViewModel page)
		{
			// Only a panel from an IComponentHost, or the child of a WindowsFormsHost, can receive
			// the flag. Other contents give null and are left unchanged.
			var modifiable = GetModifiableMain(page);
			if (modifiable == null)
			{
				return;
			}

			var loadLayoutModifiable = modifiable as ILoadLayout;
			if (loadLayoutModifiable == null)
			{
				return;
			}

			loadLayoutModifiable.LoadLayout = true;
		}

		private TabItem GetContainer(ComponentTabViewModel tab)
		{
			// This returns null while WPF has not yet generated a container for the tab, so every
			// lookup built on it also yields null in that case.
			return tabcontrol.ItemContainerGenerator.ContainerFromItem(tab) as TabItem;
		}

		private IModifiable GetModifiableMain(ComponentTabViewModel tab)
		{
			var item = GetContainer(tab);
			if (item != null)
			{
				var content = item.Content;

				var tabHost = content as IComponentHost;
				if (tabHost != null)
				{
					return tabHost.GetPanel() as IModifiable;
				}

				var host = content as WindowsFormsHost;
				if (host != null)
				{
					return host.Child as IModifiable;
				}
			}
			return null;
		}

		/// <summary>
		/// Unlike GetModifiableMain, this asks the host for its editor rather than its panel, and
		/// falls back to the tab content itself.
		/// </summary>
		private object GetEditorControl(ComponentTabViewModel tab)
		{
			var item = GetContainer(tab);
			if (item != null)
			{
				var content = item.Content;

				var tabHost = content as IComponentHost;
				if (tabHost != null)
				{
					return tabHost.GetEditor();
				}

				var host = content as WindowsFormsHost;
				if (host != null)
				{
					return host.Child;
				}

			    return content;
			}
			return null;
		}

		private IBaseEditor GetMainEditor(ComponentTabViewModel tab)
		{
			var item = GetContainer(tab);
			if (item != null)
			{
				var content = item.Content;

				var tabHost = content as IComponentHost;
				if (tabHost != null)
				{
					return tabHost.GetEditor() as IBaseEditor;
				}

				var host = content as WindowsFormsHost;
				if (host != null)
				{
					return host.Child as IBaseEditor;
				}

				return content as IBaseEditor;
			}
			return null;
		}
		private void ProjectsLoadingErrorsAction()
		{
			// Reopening is offered only when ReadOnly() returns at least one project.
			var readOnlyProjects = ProgrammingModel.ProjectsLoadingErrors.ReadOnly();
			if (readOnlyProjects != null && readOnlyProjects.Count > 0)
			{
				string notification;
				string title = SyreLio.GmasIEC61131Programming.View.Properties.Resources.ProgramEditorsControl_ProjectsLoadingErrorsAction_Open_Projects;
				if (readOnlyProjects.Count > 1)
				{
					// For two projects A and B, the message is the header resource followed by "\n
					// A\n    B", then the trailing resource.
					notification = readOnlyProjects.Aggregate(
						SyreLio.GmasIEC61131Programming.View.Properties.Resources.ProgramEditorsControl_ProjectsLoadingErrorsAction_The_following_projects_are_read_only,
						(current, prj) => current + string.Format("\n    {0}", prj.ProjectName));
					notification += SyreLio.GmasIEC61131Programming.View.Properties.Resources.ProgramEditorsControl_ProjectsLoadingErrorsAction_will_not_be_able;
				}
				else
				{
					title = SyreLio.GmasIEC61131Programming.View.Properties.Resources.ProgramEditorsControl_ProjectsLoadingErrorsAction_Open_Project;
					notification = string.Format(SyreLio.GmasIEC61131Programming.View.Properties.Resources.ProgramEditorsControl_ProjectsLoadingErrorsAction_The_project_is_read_only,
						readOnlyProjects.First().ProjectName);
				}

				// Projects are added back as read-only ProjectModels, built from their folders,
				// only if the user answers yes. The tree is rebuilt once after all of them are
				// added.
				if (MessageModelHelper.ShowQuestionMessage(notification, title))
				{
					foreach (var project in readOnlyProjects)
					{
						ProgrammingModel.AddProject(new ProjectModel(ProgrammingModel.Handle, project.ProjectFolder) { ReadOnly = true }, true);
					}

					ProgrammingModel.FireBuildTree();
				}
			}
		}
		public void SaveLayoutParameters()
		{
			// TabPages is null when there is no view model or no tabs container.
			if (ProgrammingModel == null || ProgrammingModel.LayoutModel == null || TabPages == null)
			{
				return;
			}

			// With no tabs, neither the selected index nor any page data is inserted, but the
			// layout is still saved below.
			if (tabcontrol.Items.Count > 0)
			{
				ProgrammingModel.LayoutModel.InsertSelectedTabIndexData(SelectedTabIndex);

				foreach (var page in TabPages)
				{
					var tabItem = tabcontrol.ItemContainerGenerator.ContainerFromItem(page) as TabItem;
					if (tabItem == null)
					{
						// This returns rather than continues, so one tab without a generated
						// container skips the remaining tabs and the final save.
						return;
					}

					// An editor implementing IStorableLayout stores its own data. Other tabs are
					// stored by component type, and only the three types checked below are
					// recorded.
					var iStorableLayout = GetEditorControl(page) as IStorableLayout;
					if (iStorableLayout != null)
					{
						ProgrammingModel.LayoutModel.InsertStorableData(iStorableLayout);
						continue;
					}

					if (page.Component.ComponentType == ComponentType.GlobalDefines)
					{
                        ProgrammingModel.LayoutModel.InsertGlobalDefinesData(page.Component.Project);
						continue;
					}

					if (page.Component.ComponentType == ComponentType.Variables)
					{
						ProgrammingModel.LayoutModel.InsertDictionaryData(page.Component.Project);
						continue;
					}

					if (page.Component.ComponentType == ComponentType.DataTypes)
					{
                        ProgrammingModel.LayoutModel.InsertDataTypesData(page.Component.Project);
						continue;
					}
				}
			}
			ProgrammingModel.LayoutModel.SaveLayoutParameters();
		}
		#endregion

		#region Helper methods

		public TabControl ProgramTabs
		{
			get { return tabcontrol; }
		}
		public IList<ComponentTabViewModel> TabPages
		{
			get{ return ViewModel == null ? null : ViewModel.TabsContainerViewModel == null ? null : ViewModel.TabsContainerViewModel.Tabs;}
		}
		public GmasProgrammingViewModel ViewModel
		{
			get { return DataContext as GmasProgrammingViewModel; }
		}
		public bool AuxiliariesVisible
		{
			get { return auxiliariesVisible; }

			set
			{
				auxiliariesVisible = value;
				NotifyPropertyChanged("AuxiliariesVisible");
			}
		}

		public BaseEditors FindAllProjectEditors(ProjectModel project, bool withLibs = false)
		{
			if (project == null)
			{
				return null;
			}

			// With withLibs, an editor matches when the project's dependencies depend on the
			// editor project's folder. Without it, the editor's project must be the same instance.
			ProjectDependencies dependencies = withLibs ? project.Dependencies : null;
			var projectPages = new BaseEditors();
			foreach (var page in ViewModel.TabsContainerViewModel.Tabs)
			{
				var editor = GetEditorControl(page) as IBaseEditor;
				if (editor != null && editor.InnerModel != null)
				{
					if (dependencies == null)
					{
						if (editor.InnerModel.Project != project)
						{
                            continue;
						}
					} else
					{
						if (!dependencies.DependingFrom(editor.InnerModel.Project.Folder))
						{
							continue;
						}
					}
					// Editors are keyed by the component's hash code, formatted with the invariant
					// culture.
					projectPages.Add(page.Component.GetHashCode().ToString(CultureInfo.InvariantCulture), editor);
				}
			}

			return projectPages;
		}
	    private IBaseEditor GetEditor(ComponentTabViewModel page)
	    {
            // Only EditorTabViewModel tabs hosted in an IComponentHost yield an editor, and it is
            // taken from GetPanel, not GetEditor.
            var editorPage = page as EditorTabViewModel;
            if (editorPage != null)
            {
                var item = (tabcontrol.ItemContainerGenerator.ContainerFromItem(editorPage)) as TabItem;
                if (item != null)
                {
                    var tabHost = item.Content as IComponentHost;
                    if (tabHost != null)
                    {
                        var editor = tabHost.GetPanel() as IBaseEditor;
                        return editor;
                    }
                }
            }

            return null;
	    }

		public BaseTabPages FindAllProjectPages(ProjectModel project, bool withTools = true)
		{
			if (project == null)
			{
				return null;
			}

			var projectPages = new BaseTabPages();
			foreach (var page in ViewModel.TabsContainerViewModel.Tabs)
			{
				// Every tab of the project is collected, keyed by component name. The withTools
				// argument does not affect the selection.
				if (page.Component.Project == project)
				{
					projectPages.Add(page.Component.Name, page);
				}
			}

			return projectPages;
		}
		public IBaseEditor GetTabPageEditor(BaseTabPageWithLayout page, ProjectModel project = null)
		{
			if (page == null)
			{
				return null;
			}

			var editor = page.MainTool as IBaseEditor;
			if (editor == null)
			{
				return null;
			}

			if (project == null)
			{
				return editor;
			}

			// When a project is given, the editor is returned only if its inner model belongs to
			// that same project instance.
			if (editor.InnerModel == null || editor.InnerModel.Project != project)
			{
				return null;
			}

			return editor;
		}

		public void SaveAllProjectPages(ProjectModel project)
		{
			// Dependency-related editors are included, so editors of projects depending on this
			// one are saved too, before FinishSaving is called.
			var allEditors = FindAllProjectEditors(project, true);
			foreach (var editor in allEditors)
			{
				editor.Value.SaveProgram();
			}

			project.FinishSaving();
		}

		public void CloseAllProjectPages(ProjectModel project, bool withTools = true)
		{
			var allPages = FindAllProjectPages(project, withTools);
			foreach (var editor in allPages)
			{
			    // Editor tabs are saved without confirmation before removal; other tabs are
			    // removed directly.
			    if (editor.Value is EditorTabViewModel)
			    {
					var bee = GetEditor(editor.Value);
					if (bee != null)
					{
						bee.SaveProgram();
					}
			    }

			    RemovePage(editor.Value);
			}
		}
        public void RefreshAllPages(ProjectModel project)
        {
            // With a project, only its pages are closed temporarily and then restored. With null,
            // every page is saved, the layout is written, the tabs are cleared and a deferred
            // reload is scheduled.
            if (project != null)
            {
                TemporaryCloseAllProjectPages(project);
                RestoreTemporaryClosedProjectPages(project);
            }
            else
            {
                SaveAllPages();
                SaveLayoutParameters();
                RemoveAllPages();
                LoadProgramEditorTabsAsync();
            }
        }

	    public void SaveAllPages()
		{
			if (TabPages == null)
			{
				return;
			}

		    // Only editors that report IsModified are saved; tabs without a main editor are
		    // ignored.
		    var bees = from tabPage in TabPages
				let bee = GetMainEditor(tabPage)
				where bee != null && bee.IsModified
				select bee;

			foreach (var bee in bees)
			{
				bee.SaveProgram();
			}
		}

		#endregion
	}
}
