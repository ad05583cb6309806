/*
 * Manages the editor tab pages of this control. It saves modified pages, optionally after asking
 * the user with a list of the changed programs, resets their modified flags, removes pages after
 * releasing any Windows Forms host, finds the page for a program and opens new pages through the
 * view model. When the selection or the auxiliaries layout changes, the auxiliary column beside
 * the tabs is shown or hidden, and layout parameters are stored unless a layout is loading.
 * Opening a program uses the layout string saved under "Project.Program" when there is one.
 * Private helpers pick the inner Edit a command targets from the POU's type and whether its editor
 * is the selected one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.UI.Tools;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo;
using SyreLio.GmasIEC61131Programming.View.TabContainer;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.ViewModel;
using SyreLio.GmasIEC61131Programming.ViewModel.Tree;
using EditorCommandArgv = SyreLio.GmasIEC61131Programming.Model.EditorCommandArgv;
using IPouEditor = SyreLio.GmasIEC61131Programming.Model.IPOUEditor;
using ProgrammerResource = SyreLio.GmasIEC61131Programming.View.Properties.Resources;
using Keyboard = System.Windows.Input.Keyboard;
using Storyboard = System.Windows.Media.Animation.Storyboard;
namespace SyreLio.GmasIEC61131Programming.View.WpfView
{
    /// <summary>
    /// ProgramsEditorControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProgramsEditorControl : UserControl, IWeakEventListener, INotifyPropertyChanged
    {
        #region Methods
        #region public methods
        #region window pages

        /// <summary>
        /// Save all pages
        /// </summary>
        public void SaveAllPages(bool approvement)
        {
            // With approvement false the question step is skipped and saving starts at once; with
            // true the user must confirm a list of the modified programs first.
            if (approvement)
            {
                // Collects one line per modified program or graphic; it stays empty when nothing
                // qualifies.
                var programs = string.Empty;

                // Every tab page must be a BaseTabPageWithLayout or Cast throws; pages whose
                // MainTool is not an IBaseEditor become null and are dropped by the IsModified
                // filter.
                foreach (var editor in
                    TabPages.Cast<BaseTabPageWithLayout>()
                        .Select(page => page.MainTool as IBaseEditor)
                        .Where(editor => editor?.IsModified == true))
                {
                    string item;
                    // A program line reads "Project.Name (symbol)", e.g. project Line1 and program
                    // Main give "Line1.Main (symbol)", with the symbol taken from the program's
                    // language.
                    if ((editor as IPouEditor)?.InnerModel is ProgramModel progModel)
                    {
                        item = string.Format("{0}.{1} ({2})", progModel.Project.Name,
                            progModel.Name, ProgramTreeNodeModel.GetLanguageSymbol(progModel));
                    }
                    else if ((editor as IPouEditor)?.InnerModel is GraphicModel grapgicModel)
                    {
                        // Graphics use the name without its file extension and the single symbol
                        // shared by all graphics.
                        item = string.Format("{0}.{1} ({2})", grapgicModel.Project.Name,
                            grapgicModel.NameWithoutExtension,
                            GraphicModel.LanguageSymbol);
                    }
                    else
                    {
                        // Modified editors whose model is neither a program nor a graphic add no
                        // line.
                        continue;
                    }

                    // The newline goes only between entries, so two items give "A\nB" with no
                    // leading or trailing break.
                    if (!string.IsNullOrEmpty(programs))
                    {
                        programs += "\n";
                    }

                    programs += item;
                }

                // With no listed program there is nothing to confirm, so the method returns
                // without asking and without saving.
                if (string.IsNullOrEmpty(programs))
                {
                    return;
                }

                string message = string.Format(ProgrammerResource.ProgramEditorsControl_SaveAllPages, programs);
                // Declining the question ends the call with nothing saved.
                if (!MessageModelHelper.ShowQuestionMessage(message, ProgrammerResource.ProgramEditorsControl_SaveAllPages_Save_Programs))
                {
                    return;
                }
            }

            SaveAllPages();
        }

        /// <summary>
        /// Only editors that are already modified and have an inner editor are visited, so passing
        /// true never marks a clean page as modified; in practice this clears flags.
        /// </summary>
        public void SetModifiedForAllPages(bool modified)
        {
            if (TabPages == null)
            {
                return;
            }
            // The cast in the second Where throws if a modified main editor is not an IPouEditor.
            foreach (var editor in
                TabPages.Select(GetMainEditor).Where(editor => editor?.IsModified == true).
                    Where(editor => ((IPouEditor)editor).InnerEditor != null))
            {
                // An SFC editor keeps a separate flag on its level-two editor, which is set before
                // the inner editor's flag.
                var sfcEditor = editor as SfcEditor;
                if (sfcEditor != null)
                {
                    if (sfcEditor.SfcLevelTwoEditor != null)
                    {
                        sfcEditor.SfcLevelTwoEditor.IsModified = modified;
                    }
                }
                ((IPouEditor)editor).InnerEditor.SetModified(modified);
            }
        }
        #endregion

        #region window pages selection

        /// <summary>
        /// Runs when the selected component changes; visibility is refreshed first, then the new
        /// layout is stored.
        /// </summary>
        private void Selection_SelectedComponentChanged(object sender, EventArgs e)
        {
            SetAuxiliaryVisible();

            // While a layout is being loaded, the stored parameters are left as they are, so the
            // restore is not written back over itself.
            if (!isLoadLayout)
            {
                SaveLayoutParameters();
            }
        }

        /// <summary>
        /// Set AuxiliaryPane which is the secondary window visible according to the figure showed by SelectedComponent of AuxiliariesViewModel.
        /// </summary>
        private void SetAuxiliaryVisible()
        {
            // The current star widths are remembered before visibility is recomputed, so the same
            // split returns when the pane is shown again.
            if (AuxiliariesVisible)
            {
                lastEditorWidth = tabsColumn.Width.Value;
                lastAuxiliaryWidth = auxiliaryColumn.Width.Value;
            }

            // No selected component maps to None, which makes the flag test below false and hides
            // the pane.
            var auxiliaryType = ViewModel.Selection.SelectedComponent == null ? AuxiliariesLayoutType.None : ViewModel.Selection.SelectedComponent.LayoutType;
            // Layout types are bit flags; the pane shows only when the view model's layout and the
            // component's layout share a flag, e.g. view model A|B and component B gives B, which
            // is visible.
            AuxiliariesVisible = (ViewModel.AuxiliariesVM.LayoutType & auxiliaryType) != AuxiliariesLayoutType.None;

            if (AuxiliariesVisible)
            {
                // Restores the remembered proportions; with lastEditorWidth 3 and
                // lastAuxiliaryWidth 1 the tabs take 75% and the auxiliary pane 25%.
                tabsColumn.Width = new GridLength(lastEditorWidth, GridUnitType.Star);
                auxiliaryColumn.Width = new GridLength(lastAuxiliaryWidth, GridUnitType.Star);

                splitter.Visibility = Visibility.Visible;
            }
            else
            {
                // When hidden only the splitter collapses; the column widths keep their values
                // here.
                splitter.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A change of the allowed auxiliary layout can reveal or hide the pane for the same
        /// selection, so visibility is recomputed.
        /// </summary>
        private void AuxiliariesVM_LayoutTypeChanged(object sender, EventArgs e)
        {
            SetAuxiliaryVisible();
        }
        #endregion

        #region remove pages
        /// <summary>
        /// clear all tabs from tab control.
        /// </summary>
        public void RemoveAllPages()
        {
            // Does nothing when the view model, tab container or tab collection is missing; tabs
            // are cleared as a whole, without the per-tab host release that RemovePage does.
            if (ViewModel?.TabsContainerViewModel?.Tabs == null)
            {
                return;
            }
            ViewModel.TabsContainerViewModel.Tabs.Clear();
        }

        /// <summary>
        /// removes a tab from tab control.
        /// tab has a container, which contains a control / element, which contains a editor, which contains a program.
        /// tab -> container -> control -> editor -> program.
        /// </summary>
        /// <param name="tab"></param>
        public void RemovePage(ComponentTabViewModel tab)
        {
            // The panel is flagged as being removed before its host is released and its tab
            // dropped, so it can tell that removal is in progress.
            if (GetEditor(tab) is EditorPanel dockablePane)
            {
                dockablePane.WhileRemoving = true;
            }

            // The host is released while the tab is still in the collection, and the tab is
            // removed afterwards.
            DisposeElementHost(tab);
            ViewModel.TabsContainerViewModel.Tabs.Remove(tab);
        }
        #endregion

        #region selected / current page
        /// <summary>
        /// Returns -1, the WPF value for no selection, while the tab control does not exist yet.
        /// </summary>
        public int SelectedTabIndex
        {
            get
            {
                if (tabcontrol == null)
                {
                    return -1;
                }
                return tabcontrol.SelectedIndex;
            }
            set
            {
                // Values at or past the item count are ignored, e.g. with 3 items an index of 3 is
                // dropped; smaller values, including -1, go to the control.
                if (tabcontrol.Items.Count <= value)
                {
                    return;
                }
                tabcontrol.SelectedIndex = value;
            }
        }

        /// <summary>
        /// Null when nothing is selected or the selected item is not a ComponentTabViewModel.
        /// </summary>
        public ComponentTabViewModel SelectedPage
        {
            get
            {
                return tabcontrol.SelectedItem as ComponentTabViewModel;
            }
            set
            {
                tabcontrol.SelectedItem = value;
            }
        }

        /// <summary>
        /// The model-based Selected properties below all derive from this editor.
        /// </summary>
        public IBaseEditor SelectedEditor { get; private set; }

        public IProjectContainer SelectedModel
        {
            get
            {
                // With no selected editor every model-based property below yields null.
                if (SelectedEditor == null) return null;
                return SelectedEditor.InnerModel;
            }
        }

        /// <summary>
        /// Null when the selected model is a graphic or another container type.
        /// </summary>
        public ProgramModel SelectedProgram
        {
            get
            {
                return SelectedModel as ProgramModel;
            }
        }

        public GraphicModel SelectedGraphic
        {
            get
            {
                return SelectedModel as GraphicModel;
            }
        }

        /// <summary>
        /// Taken from the selection view model's component, not from SelectedEditor.
        /// </summary>
        public ProjectModel SelectedProject
        {
            get
            {
                if (ViewModel.Selection.SelectedComponent != null)
                {
                    return ViewModel.Selection.SelectedComponent.Project;
                }
                return null;
            }
        }

        /// <summary>
        /// A page / tab is selected, when the user is editing in the tab.
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public bool IsSelectedPage(ComponentTabViewModel page)
        {
            // Compares by reference; a null page never counts as selected.
            return page != null && ReferenceEquals(page, SelectedPage);
        }
        #endregion

        #region program
        /// <summary>
        /// find the tab / page / editor corresponding to the program.
        /// a tab / page / editor is corresponding to a unique program.
        /// </summary>
        /// <param name="program"></param>
        /// <returns></returns>
        public ComponentTabViewModel FindProgramPage(ProgramModel program)
        {
            // A null program never matches a page.
            if (program == null)
            {
                return null;
            }

            // Linear search of the open tabs; the first tab whose component is this program wins.
            foreach (var page in ViewModel.TabsContainerViewModel.Tabs)
            {
                if (page.Component == program)
                {
                    return page;
                }
            }

            return null;
        }

        public IBaseEditor FindProgramEditor(ProgramModel program)
        {
            // When the program has no page, the null page is passed on to GetEditor.
            var page = FindProgramPage(program);
            var editor = GetEditor(page);

            return editor;
        }

        /// <summary>
        /// With needSave true the page is saved only if it is modified and can be saved; it is
        /// removed in every case once found.
        /// </summary>
        public void CloseProgramEditor(ProgramModel program, bool needSave = true)
        {
            var page = FindProgramPage(program);
            if (page == null)
            {
                return;
            }

            if (needSave)
            {
                SavePage(page);
            }

            RemovePage(page);
        }
        #endregion

        #region udfb
        public void SelectUdfbInstance(UDFBInstanceModel udfbInstance)
        {
            // Opens the program's page if needed, then points its inner editor at the instance's
            // parent and name.
            if (udfbInstance == null) return;

            // AddProgramEditorPage returns null when there is no view model, which ends the call
            // below.
            var page = FindProgramPage(udfbInstance.Program) ?? AddProgramEditorPage(udfbInstance.Program);
            if (page == null)
            {
                return;
            }

            TabItem container = GetContainer(page);
            if (container == null)
            {
                return;
            }

            // If the tab content is not a component host, the instance is not set but the header
            // is still refreshed.
            var host = container.Content as IComponentHost;
            if (host != null)
            {
                var editor = host.GetEditor() as IBaseEditor;
                // Returning here also skips the header refresh.
                if (editor?.InnerEditor == null)
                {
                    return;
                }

                editor.InnerEditor.SetParent(udfbInstance.InstanceParent);
                editor.InnerEditor.SetInstance(udfbInstance.InstanceName);
            }

            // Makes the tab header re-read its bound source right away after the instance was set.
            var headerBinding = container.GetBindingExpression(HeaderedContentControl.HeaderProperty);
            headerBinding.UpdateTarget();
        }
        #endregion

        #region save pages
        public void SavePage(ComponentTabViewModel page)
        {
            // Tabs without an editor control or inner editor are skipped.
            if (!(GetEditorControl(page) is IBaseEditor editor) || editor.InnerEditor == null)
            {
                return;
            }
            // Unmodified pages and pages whose inner editor refuses saving are left untouched.
            if (!editor.IsModified || !editor.InnerEditor.CanSave())
            {
                return;
            }

            editor.SaveProgram();
        }

        public void SaveAndConfirm(ComponentTabViewModel page)
        {
            // The && chain stops at the first false test, so the confirmation question is asked
            // only for a modified page that can be saved.
            if (GetEditorControl(page) is IBaseEditor editor &&
                editor.InnerEditor != null &&
                editor.InnerEditor.CanSave() &&
                editor.IsModified &&
                ConfirmSaveProgram(page.Component.TabHeader))
            {
                editor.SaveProgram();
            }
        }
        #endregion

        #region dispose elemenet host
        protected void DisposeElementHost(ComponentTabViewModel tab)
        {
            // Only tabs whose content is a WindowsFormsHost need this step; other content is left
            // alone.
            TabItem item = GetContainer(tab);
            if (item != null)
            {
                if (item.Content is WindowsFormsHost host)
                {
                    // The hosted Windows Forms control is detached before the host is disposed, so
                    // the host no longer holds it.
                    host.Child = null;
                    host.Dispose();
                }
            }
        }
        #endregion

        /// <summary>
        /// Saves through the program's editor without a modified check or confirmation.
        /// </summary>
        public void SaveProgram(ProgramModel program)
        {
            var editor = FindProgramEditor(program);
            // Does nothing when the program has no open page.
            if (editor == null)
            {
                return;
            }

            editor.SaveProgram();
        }
        #region add page
        #region add page by layout
        public EditorTabViewModel AddProgramEditorPage(ProgramModel program, IStorableLayout layout, bool selectTabPage = true)
        {
            // A layout with a non-empty value is parsed by the string overload; otherwise the
            // defaults are used: two auxiliary tools, splitters at 0.75 and 0.5, and the first
            // auxiliary tab on top and bottom.
            if (layout != null && !string.IsNullOrEmpty(layout.Value))
            {
                return AddProgramEditorPage(program, layout.Value, selectTabPage);
            }

            return AddProgramEditorPage(program, TabPageLayoutType.MainToolWithTwoAuxiliaryTools, 0.75, 0.5, 0, 0,
                selectTabPage);
        }

        public EditorTabViewModel AddProgramEditorPage(ProgramModel program, string layout, bool selectTabPage = true)
        {
            // Each setting is read from the same layout string as a separate sub item.
            var type = (TabPageLayoutType)ProgrammingLayoutModel.GetSubItemLayout(layout);
            var mainSplit = ProgrammingLayoutModel.GetSubItemMainSplitterDistance(layout);
            var auxSplit = ProgrammingLayoutModel.GetSubItemAuxiliarySplitterDistance(layout);
            var topTab = ProgrammingLayoutModel.GetSubItemAuxiliaryTopTabIndex(layout);
            var bottomTab = ProgrammingLayoutModel.GetSubItemAuxiliaryBottomTabIndex(layout);
            // For SFC programs with a level-two qualifier mode above zero, the whole string goes
            // to SfcLevelTwoStartupLayout; selectTabPage is not passed on that path.
            if (program.ProgramLanguage == ProgramLanguage.SFC)
            {
                var levelTwoQualifiedMode = ProgrammingLayoutModel.GetSubItemSfcLevelTwoQualifierMode(layout);
                if (levelTwoQualifiedMode > 0)
                {
                    var sfcLayout = new SfcLevelTwoStartupLayout(layout);
                    return AddSfcEditorPage(program, sfcLayout);
                }
            }

            return AddProgramEditorPage(program, type, mainSplit, auxSplit, topTab, bottomTab, selectTabPage);
        }

        public EditorTabViewModel AddProgramEditorPage(ProgramModel program, bool selectTabPage = true)
        {
            // Without a programming model or layout model the saved layout lookup is skipped and
            // the defaults apply.
            if (ProgrammingModel != null && ProgrammingModel.LayoutModel != null)
            {
                // The key joins project and program names, e.g. project Line1 and program Main
                // give "Line1.Main".
                var savedLayout = ProgrammingModel.LayoutModel.GetLayoutParameter(
                    $"{program.Project.Name}.{program.Name}");
                if (!string.IsNullOrEmpty(savedLayout))
                {
                    return AddProgramEditorPage(program, savedLayout, selectTabPage);
                }
            }

            return AddProgramEditorPage(program, TabPageLayoutType.MainToolWithTwoAuxiliaryTools, 0.75, 0.5, 0, 0, selectTabPage);
        }

        public EditorTabViewModel AddProgramEditorPage(ProgramModel program, TabPageLayoutType layout, double mainSplitterDistance, double auxiliarySplitterDistance, int auxiliaryTopTabIndex, int auxiliaryBottomTabIndex, bool selectTabPage = true)
        {
            // Returns null when the view model or program is missing.
            if (ViewModel == null || program == null)
            {
                return null;
            }

            // SFC programs open through AddSFCEditor, all other languages through AddEditor.
            if (program.ProgramLanguage != ProgramLanguage.SFC)
            {
                return ViewModel.AddEditor(program);
            }
            return ViewModel.AddSFCEditor(program);
        }

        /// <summary>
        /// Opens an SFC page that starts from a parsed level-two layout.
        /// </summary>
        private SFCEditorTabViewModel AddSfcEditorPage(ProgramModel program, SfcLevelTwoStartupLayout levelTwoLayout)
        {
            return ViewModel.AddSFCEditor(program, levelTwoLayout);
        }

        public SFCEditorTabViewModel AddSfcEditorPage(ProgramModel program, TabPageLayoutType layout,
            double mainSplitterDistance, double auxiliarySplitterDistance, int auxiliaryTopTabIndex = 0,
            int auxiliaryBottomTabIndex = 0, bool selectTabPage = true)
        {
            return ViewModel.AddSFCEditor(program);
        }

        public ComponentTabViewModel AddSfcEditorPage(ProgramModel program, string layout, bool selectTabPage = true)
        {
            // The level-two check comes first; only when the qualifier mode is zero or below are
            // the ordinary layout settings parsed.
            var levelTwoQualifiedMode = ProgrammingLayoutModel.GetSubItemSfcLevelTwoQualifierMode(layout);
            if (levelTwoQualifiedMode > 0)
            {
                var sfcLayout = new SfcLevelTwoStartupLayout(layout);
                return AddSfcEditorPage(program, sfcLayout);
            }

            TabPageLayoutType type = (TabPageLayoutType)ProgrammingLayoutModel.GetSubItemLayout(layout);
            double mainSplit = ProgrammingLayoutModel.GetSubItemMainSplitterDistance(layout);
            double auxSplit = ProgrammingLayoutModel.GetSubItemAuxiliarySplitterDistance(layout);
            int topTab = ProgrammingLayoutModel.GetSubItemAuxiliaryTopTabIndex(layout);
            int bottomTab = ProgrammingLayoutModel.GetSubItemAuxiliaryBottomTabIndex(layout);

            return AddSfcEditorPage(program, type, mainSplit, auxSplit, topTab, bottomTab, selectTabPage);
        }

        public ComponentTabViewModel AddSfcEditorPage(ProgramModel program, bool selectTabPage = true)
        {
            // Uses the same "Project.Program" key as the program path, falling back to the same
            // defaults.
            if (ProgrammingModel != null && ProgrammingModel.LayoutModel != null)
            {
                var savedLayout =
                    ProgrammingModel.LayoutModel.GetLayoutParameter($"{program.Project.Name}.{program.Name}");
                if (!string.IsNullOrEmpty(savedLayout))
                {
                    return AddSfcEditorPage(program, savedLayout, selectTabPage);
                }
            }

            return AddSfcEditorPage(program, TabPageLayoutType.MainToolWithTwoAuxiliaryTools, 0.75, 0.5, 0, 0, selectTabPage);
        }
        #endregion
        #endregion
        #endregion

        #region private methods
        /// <summary>
        /// The POU type is checked in this order, so a POU matching more than one type is handled
        /// by the first matching branch; unknown types give null.
        /// </summary>
        private Edit GetInnerEditor(EditorCommandArgv argv)
        {
            if (argv.POU is ProgramModel)
            {
                return GetProgramInnerEditor(argv);
            }

            if (argv.POU is GraphicModel)
            {
                return GetGraphicInnerEditor(argv);
            }

            if (argv.POU is SfcLevelTwoProgramModel)
            {
                return GetLevelTwoProgramInnerEditor(argv);
            }

            if (argv.POU is ProjectContainer)
            {
                return GetProjectToolInnerEditor(argv);
            }

            return null;
        }

        private Edit GetProjectToolInnerEditor(EditorCommandArgv argv)
        {
            ProjectContainer projToolModel = argv.POU as ProjectContainer;
            if (projToolModel == null || projToolModel.Project == null)
            {
                return null;
            }

            // Only the container named exactly "GlobalDefines" (ordinal, case-sensitive) yields an
            // editor, and only when its project has an editor context.
            if (string.CompareOrdinal(projToolModel.Name, "GlobalDefines") == 0 && projToolModel.Project.EditorContext != null)
            {
                return projToolModel.Project.EditorContext.Editor;
            }

            return null;
        }

        private Edit GetGraphicInnerEditor(EditorCommandArgv argv)
        {
            GraphicModel model = argv.POU as GraphicModel;
            if (model == null)
            {
                return null;
            }

            // A graphic's editor is returned only when the graphic is the component of the
            // selected tab.
            ComponentTabViewModel tabPage = SelectedPage;
            if (tabPage != null && ReferenceEquals(tabPage.Component, model))
            {
                return GetEditor(tabPage).InnerEditor;
            }

            return null;
        }

        private Edit GetProgramInnerEditor(EditorCommandArgv argv)
        {
            ProgramModel model = argv.POU as ProgramModel;
            if (model == null)
            {
                return null;
            }

            // Only the editor of the selected tab can be returned, and only if its model is this
            // same instance.
            if (SelectedEditor != null && ReferenceEquals(SelectedEditor.InnerModel, model))
            {
                // For SFC, an editor in the program's context that is not EditSFC takes priority;
                // otherwise the selected editor's inner editor is used.
                if (model.ProgramLanguage == ProgramLanguage.SFC)
                {
                    if (model.EditorContext != null &&
                        model.EditorContext.Editor != null &&
                        !(model.EditorContext.Editor is EditSFC))
                    {
                        return model.EditorContext.Editor;
                    }
                }

                return SelectedEditor.InnerEditor;
            }

            return null;
        }

        private Edit GetLevelTwoProgramInnerEditor(EditorCommandArgv argv)
        {
            SfcLevelTwoProgramModel model = argv.POU as SfcLevelTwoProgramModel;
            // Null when the level-two program has no editor attached.
            if (model == null || model.LevelTwoEditor == null)
            {
                return null;
            }

            return model.LevelTwoEditor.InnerEditor;
        }
        #region add program
        private ComponentTabViewModel AddProgramEditor(ProgramModel programModel, IStorableLayout layout)
        {
            // An existing page is closed and reopened so that the given layout takes effect.
            var page = FindProgramPage(programModel);
            if (page != null)
            {
                RemovePage(page);
            }
            page = AddProgramEditorPage(programModel, layout);
            // The stored layout is cleared after use, so a later open takes the normal path.
            programModel.Layout = null;

            // Opening with a layout also makes the program the selected component.
            ViewModel.Selection.SelectedComponent = programModel;
            return page;
        }

        private ComponentTabViewModel AddProgramEditor(ProgramModel programModel)
        {
            ComponentTabViewModel page = FindProgramPage(programModel);

            // An existing page is reused with the program's instance applied instead of opening a
            // second tab.
            if (page == null)
            {
                page = AddProgramEditorPage(programModel);
            }
            else
            {
                ApplyInstance(programModel, page);
            }

            // Selects the page, which is null when none could be opened.
            SelectedPage = page;

            return page;
        }
        #endregion
        #endregion
        #endregion
    }
}
