/*
 * Routes output-window messages (build, runtime, cross-reference, call stack, breakpoint,
 * variable) to the editor page they concern: it resolves the named program, graphic or global
 * defines in the project, selects that page or opens a new one, and shows the message text in its
 * editor. It also keeps the model's current context and tree selection in step with the selected
 * tab, connects the control to a ProgrammingModel, and dispatches model events to handlers.
 * SelectedPage, SelectedEditor and the isLoadLayout flag are shared between these paths.
 * InitializePresenter must run before model events can reach the control, and
 * UninitializePresenter undoes it for the same model.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Forms.Integration;

using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Model.Options;


using SyreLio.GmasIEC61131Programming.Helper.Tools;

using SyreLio.GmasIEC61131Programming.ViewModel;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
using SyreLio.GmasIEC61131Programming.ViewModel.Find;

using SyreLio.GmasIEC61131Programming.View.ProgramEditors;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;

namespace SyreLio.GmasIEC61131Programming.View.WpfView {
    /// <summary>
    /// Interaction logic for ProgramsEditorControl.xaml
    /// </summary>
    public partial class ProgramsEditorControl : UserControl, IWeakEventListener, INotifyPropertyChanged {

        #region [Output Events]

        /// <summary>
        /// Single entry point for output messages; a null argument is ignored. Runtime and build
        /// messages share one handler because both carry a program name. The other kinds are cast
        /// to their specific argument types. Message types not listed here fall through the switch
        /// and are ignored.
        /// </summary>
        public void OnOutputEvent(OutputEventArgs args) {
            if (args == null) return;

            switch (args.EventType) {
                case OutputMessageType.RuntimeMessage:
                case OutputMessageType.BuidMessage:
                    OnBuidErrorMessage(args);
                    break;
                case OutputMessageType.CrossRefMessage:
                    OnCrossRefMessage(args as CrossRefEventArgs);
                    break;
                case OutputMessageType.CallStackMessage:
                    OnCallStackMessage(args as CallStackEventArgs);
                    break;
                case OutputMessageType.BreakpointMessage:
                    OnBreakpointMessage(args as BreakpointEventArgs);
                    break;
                case OutputMessageType.VariableMessage:
                    OnVariableMessage(args as VariableEventArgs);
                    break;
            }
        }

        /// <summary>
        /// Resolves the program by project and name and stops quietly if either is missing. An
        /// already open page is selected; otherwise a new program editor page is added. The message
        /// is then shown through GetEditor, not through the ShowError helper used by the other
        /// handlers.
        /// </summary>
        private void OnBreakpointMessage(BreakpointEventArgs msg) {
            if (msg.Project == null) return;
            ProgramModel program = ProgrammingModel.Projects.GetProgram(msg.Project, msg.Program);
            if (program == null) return;

            ComponentTabViewModel tabViewModel = FindProgramPage(program);
            if (tabViewModel != null) {
                SelectedPage = tabViewModel;
            } else {
                tabViewModel = AddProgramEditorPage(program, true);
            }

            IBaseEditor editor = GetEditor(tabViewModel);
            // Both checks are needed because a page may not have been created or may not expose an
            // IBaseEditor; in either case the message is dropped.
            if (tabViewModel != null && editor != null) {
                editor.ShowError(msg.Message);
            }
        }

        /// <summary>
        /// Checks Program, then Graphic, then Define, and the first non-blank field decides the
        /// target. Each branch returns even when its lookup fails, so later fields are never tried.
        /// For example, with Program "Main" and Graphic "G1" both set, only "Main" is looked up; if
        /// it is not found, nothing is shown.
        /// </summary>
        private void OnCrossRefMessage(CrossRefEventArgs msg) {
            if (msg.Project == null) return;

            string program = msg.Program;
            if(!string.IsNullOrWhiteSpace(program)) {
                ProgramModel programModel = ProgrammingModel.Projects.GetProgram(msg.Project, program);
                if (programModel != null) {
                    var tabViewModel = FindProgramPage(programModel);
                    if (tabViewModel != null) {
                        SelectedPage = tabViewModel;
                    } else {
                        tabViewModel = AddProgramEditorPage(programModel, true);
                    }

                    // ShowError tolerates a null page, so a failed AddProgramEditorPage only drops
                    // the message.
                    ShowError(msg.Message, tabViewModel);
                }
                return;
            }

            string graphic = msg.Graphic;
            if(!string.IsNullOrWhiteSpace(graphic)) {
                // Graphic names can arrive wrapped in double quotes. Only quotes at the ends are
                // removed, so "\"Pump\"" is looked up as Pump.
                graphic = graphic.Trim('"');
                GraphicModel graphicModel = ProgrammingModel.Projects.GetGraphic(msg.Project, graphic);
                if (graphicModel != null) {
                    var tabViewModel = FindGraphicPage(graphicModel);
                    if (tabViewModel != null) {
                        SelectedPage = tabViewModel;
                    } else {
                        tabViewModel = AddGraphicEditorPage(graphicModel, true);
                    }

                    ShowError(msg.Message, tabViewModel);
                }
                return;
            }

            string define = msg.Define;
            if (!string.IsNullOrWhiteSpace(define)) {
                // The comparison ignores case, so "GLOBAL" or "global" also opens the project's
                // global defines editor instead of being treated as a program name.
                if (String.Compare(define, "Global", StringComparison.InvariantCultureIgnoreCase) == 0) {
                    var tabViewModel = FindGlobalDefinesEditorPage(msg.Project);
                    if (tabViewModel != null) {
                        SelectedPage = tabViewModel;
                    } else {
                        tabViewModel = AddGlobalDefinesEditorPage(msg.Project, true);
                    }

                    ShowError(msg.Message, tabViewModel);
                    return;  
                }

                // A define that is not "Global" is looked up as a program by the define name;
                // when GetProgram returns null the message is dropped without any page opening.
                ProgramModel programModel = ProgrammingModel.Projects.GetProgram(msg.Project, define);
                if (programModel != null) {
                    var tabViewModel = FindProgramPage(programModel);
                    if (tabViewModel != null) {
                        SelectedPage = tabViewModel;
                    } else {
                        tabViewModel = AddProgramEditorPage(programModel, true);
                    }

                    ShowError(msg.Message, tabViewModel);
                }
                return;
            }
        }

        /// <summary>
        /// Shared by the cross-reference, call stack and build handlers. It resolves the page's
        /// control and shows the message only when the page exists and its control implements
        /// IBaseEditor; otherwise it does nothing.
        /// </summary>
        void ShowError(string msg, ComponentTabViewModel page) {
            var control = GetEditorControl(page) as IBaseEditor;

            if (page != null && control != null) {
                control.ShowError(msg);
            }
        }

        /// <summary>
        /// Follows the same find-or-open sequence as the breakpoint handler, but shows the message
        /// through ShowError.
        /// </summary>
        private void OnCallStackMessage(CallStackEventArgs msg) {
            if (msg.Project == null) return;
            ProgramModel program = ProgrammingModel.Projects.GetProgram(msg.Project, msg.Program);
            if (program == null) return;

            ComponentTabViewModel tabViewModel = FindProgramPage(program);
            if (tabViewModel != null) {
                SelectedPage = tabViewModel;
            } else {
                tabViewModel = AddProgramEditorPage(program, true);
            }

            ShowError(msg.Message, tabViewModel);
        }

        /// <summary>
        /// Opens no page. It builds a VariableModel from the message's variable, group and project
        /// and asks the model to raise a variable selection for other views to handle.
        /// </summary>
        private void OnVariableMessage(VariableEventArgs msg) {
            if (msg.Project == null) return;
            ProgrammingModel.FireSelectVariable(new VariableModel(msg.Variable, msg.Group, msg.Project));
        }

        /// <summary>
        /// Reads the program name from either a build or a runtime argument type. If the name
        /// matches a program, that program's page is selected or opened. If not, the special name
        /// "#define &lt;Global&gt;" opens the global defines editor. Any other unknown name is
        /// dropped.
        /// </summary>
        private void OnBuidErrorMessage(OutputEventArgs msg) {
            ProjectModel project = msg.Project;
            if (project == null) return;

            // Starting from an empty string means any other argument subclass leaves the name
            // empty and returns at the next check.
            string program = "";
            if (msg is BuildEventArgs) {
                program = (msg as BuildEventArgs).Program;
            }
            else if (msg is RuntimeEventArgs) {
                program = (msg as RuntimeEventArgs).Program;
            }

            if (string.IsNullOrEmpty(program)) return;

            ProgramModel programModel = ProgrammingModel.Projects.GetProgram(project, program);
            if (programModel != null) {
                var tabViewModel = FindProgramPage(programModel);
                if (tabViewModel != null) {
                    SelectedPage = tabViewModel;
                }
                else {
                    tabViewModel = AddProgramEditorPage(programModel, true);
                }

                ShowError(msg.Message, tabViewModel);
            }
            else {
                // Matched without regard to case, so "#DEFINE <GLOBAL>" also targets the global
                // defines editor. This is checked only after a program lookup by that name has
                // failed.
                if (String.Compare(program, "#define <Global>", StringComparison.InvariantCultureIgnoreCase) == 0) {
                    var tabViewModel = FindGlobalDefinesEditorPage(project);
                    if (tabViewModel != null) {
                        SelectedPage = tabViewModel;
                    }
                    else {
                        tabViewModel = AddGlobalDefinesEditorPage(project, true);
                    }

                    ShowError(msg.Message, tabViewModel);
                }
            }
        }

        #endregion [Output Events]


        /// <summary>
        /// Runs on every tab selection change. It first records the selected editor, then publishes
        /// the context and updates find parameters, and finally synchronises the tree.
        /// SelectedEditor must be set first because FireChangeContextForEditor and
        /// FireChangeTreeSelection both read it.
        /// </summary>
        private void OnSelectedPageChanged(object sender, EventArgs e) {
            // during Init time problems could be found that PageItem contains 
            // the page from previous session, and problems could be found 
            // starting with Options dialog, which is initialized according to the 
            // previous session of the last project
            //
            if (ProgramTabs.Items.Count == 0) {
                return;
            }

            // Taken from the tab control's selected item. Pages whose control is not an
            // IBaseEditor leave SelectedEditor null.
            SelectedEditor = GetEditorControl(tabcontrol.SelectedItem as ComponentTabViewModel) as IBaseEditor;

            FireChangeContext();
            ChangeFindingParameters();

            // One-shot flag: the first selection change after a layout load skips tree
            // synchronisation and clears the flag, so later changes sync normally.
            if (isLoadLayout) {
                isLoadLayout = false;
                return;
            }

            FireChangeTreeSelection();
        }

        /// <summary>
        /// Works only when a model exists and the FindPouInTheTree option is on. It prefers the
        /// selected editor's inner model, then the component of an EditorTabViewModel page, and
        /// finally the selected project, so exactly one of these is sent.
        /// </summary>
        private void FireChangeTreeSelection() {
            if(ProgrammingModel == null) {
                return;
            }

            if(!GdiOptions.FindPouInTheTree) {
                return;
            }

            var editor = SelectedEditor;
            if(editor != null) {
                ProgrammingModel.FireFindPouInTheTree(editor.InnerModel);
                return;
            }

            var componentPage = tabcontrol.SelectedItem as EditorTabViewModel;
            if(componentPage != null) {
                ProgrammingModel.FireFindPouInTheTree(componentPage.Component);
                return;
            }
            
            var project = SelectedProject;
            if(project != null) {
                ProgrammingModel.FireFindPouInTheTree(project);
            }
        }

        /// <summary>
        /// Chooses a context publisher by the selected page's component type. Component types not
        /// handled below publish a null context.
        /// </summary>
        private void FireChangeContext() {
            if(ProgrammingModel == null || SelectedPage == null) {
                return;
            }

            // DictionaryView
            if(SelectedPage.Component.ComponentType == ComponentType.Variables) {
                FireChangeContextForDictionary();
            }
            // GlobalDefinesView
            else if (SelectedPage.Component.ComponentType == ComponentType.GlobalDefines) {
                FireChangeContextForDefinesEditor();
            }
            // ProfilesEditorView
            else if (SelectedPage.Component.ComponentType == ComponentType.Profiles) {
                FireChangeContextForProfilesEditor();
            }
            // Source Code Editor or Graphic Editor
            else if(SelectedPage.Component.ComponentType == ComponentType.Program || SelectedPage.Component.ComponentType == ComponentType.Graphic) {
                FireChangeContextForEditor();
            }
            // Unknown editor
            else {
                FireUnknownContext();
            }
        }

        private void FireUnknownContext() {
            ProgrammingModel.FireChangeContext(null);
        }

        /// <summary>
        /// Walks from the tab container to its WindowsFormsHost and then to the hosted
        /// DictionaryControl. If any link is missing, no context change is fired.
        /// </summary>
        private void FireChangeContextForDictionary() {
            if(SelectedPage.Component.ComponentType == ComponentType.Variables) {
                var tabItem = GetContainer(SelectedPage);
                if(tabItem != null) {
                    var host = tabItem.Content as WindowsFormsHost;
                    if(host != null) {
                        var dic = host.Child as DictionaryControl;
                        if(dic != null) {
                            // UpdateContext is called only for a struct editor. If it returns
                            // false, the control itself is published, as it is for a plain
                            // dictionary.
                            if(dic.UseAsStructEditor && dic.UpdateContext()) {
                                ProgrammingModel.FireChangeContext(dic.DictionaryContext);
                            } else {
                                ProgrammingModel.FireChangeContext(dic);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The global defines panel is also hosted in a WindowsFormsHost. Its ProjectModel is
        /// published as the context rather than the panel itself.
        /// </summary>
        private void FireChangeContextForDefinesEditor() {
            if(SelectedPage.Component.ComponentType == ComponentType.GlobalDefines) {
                var tabItem = GetContainer(SelectedPage);
                if(tabItem != null) {
                    var host = tabItem.Content as WindowsFormsHost;
                    if(host != null) {
                        var editor = host.Child as ProgramEditors.LevelOne.Panels.GlobalDefinesEditorPanel;
                        if (editor != null) {
                            ProgrammingModel.FireChangeContext(editor.ProjectModel);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the dictionary and defines editors, the profiles view is the tab content itself,
        /// with no WindowsFormsHost in between, and the view object is published as the context.
        /// </summary>
        private void FireChangeContextForProfilesEditor() {
            if(SelectedPage.Component.ComponentType == ComponentType.Profiles) {
                var tabItem = GetContainer(SelectedPage);
                var editor = tabItem.Content as ProfilesEditorView;
                if (editor != null) {
                    ProgrammingModel.FireChangeContext(editor);
                }
            }
        }

        /// <summary>
        /// Does nothing when no editor is selected. Editors that provide breakpoint or editor
        /// context refresh it before the inner model is published, so both refreshes always precede
        /// the FireChangeContext call.
        /// </summary>
        private void FireChangeContextForEditor() {
            var editor = SelectedEditor;
            if(SelectedEditor == null) {
                return;
            }

            var breakpointEditor = editor as IBreakpointContextProvider;
            if(breakpointEditor != null) {
                breakpointEditor.UpdateBreakpointContext();
            }

            var unit = editor as IEditorContextProvider;
            if(unit != null) {
                unit.UpdateEditorContext();
            }

            ProgrammingModel.FireChangeContext(SelectedEditor.InnerModel);
        }

        /// <summary>
        /// Connect this view with model
        /// </summary>
        public void InitializePresenter(ProgrammingModel pm) {
            // A null model is ignored. Two links are made: a direct VisibleChanged subscription
            // and a weak-event registration that delivers model events to OnProgrammingModelEvent.
            // Both must be removed through UninitializePresenter with the same model.
            if (pm == null) return;

            // This is an ordinary event subscription, so the model holds a reference to this
            // control until the handler is removed.
            pm.VisibleChanged += OnModelVisibleChanged;
            ProgrammingWeakEventManager.AddListener(pm, this);
        }

        /// <summary>
        /// Disconnect from model
        /// </summary>
        public void UninitializePresenter(ProgrammingModel pm) {
            // Mirrors InitializePresenter by removing the same handler and weak listener. A null
            // model is ignored.
            if (pm == null) return;

            pm.VisibleChanged -= OnModelVisibleChanged;
            ProgrammingWeakEventManager.RemoveListener(pm, this);
        }

        /// <summary>
        /// Reads visibility from the ProgrammingModel property, not from the sender. Becoming
        /// visible reloads the editor tabs asynchronously. Becoming hidden closes the modeless find
        /// window and saves the layout before saving all pages.
        /// </summary>
        private void OnModelVisibleChanged(object sender, EventArgs e) {
            if (ProgrammingModel.Visible) {
                LoadProgramEditorTabsAsync();
            }
            else {
                CloseFindModeless();
                SaveLayoutParameters();
                SaveAllPages();
            }
        }

        #region [IWeakEventListener Members]

        /// <summary>
        /// The first element of the parameter array holds the event type, and the whole array is
        /// passed on so each handler can read its own arguments. A null array and event types
        /// without a case are ignored.
        /// </summary>
        private void OnProgrammingModelEvent(object[] parameters) {
            if (parameters == null) {
                return;
            }

            switch ((ProgrammingModelEventType)parameters[0]) {
                case ProgrammingModelEventType.ProjectSave:
                    OnProgrammingModelEventProjectSave(parameters);
                    break;
                case ProgrammingModelEventType.AddProgramEditor:
                    OnProgrammingModelEventAddProgramEditor(parameters);
                    break;
                case ProgrammingModelEventType.AddProgramEditorEx:
                    OnProgrammingModelEventAddProgramEditorEx(parameters);
                    break;
                case ProgrammingModelEventType.AddGraphicEditor:
                    OnProgrammingModelEventAddGraphicEditor(parameters);
                    break;
                case ProgrammingModelEventType.AddGraphicEditorEx:
                    OnProgrammingModelEventAddGraphicEditorEx(parameters);
                    break;
                case ProgrammingModelEventType.AddDictionaryEditor:
                    OnProgrammingModelEventAddDictionaryEditor(parameters);
                    break;
                case ProgrammingModelEventType.AddProfilesEditor:
                    OnProgrammingModelEventAddProfilesEditor(parameters);
                    break;
                case ProgrammingModelEventType.AddDataTypesEditor:
                    OnProgrammingModelEventAddDataTypesEditor(parameters);
                    break;
                case ProgrammingModelEventType.AddDataTypesEditorModal:
                    OnProgrammingModelEventAddDataTypesEditorModal(parameters);
                    break;
                case ProgrammingModelEventType.AddGlobalDefinesEditor:
                    OnProgrammingModelEventAddGlobalDefinesEditor(parameters);
                    break;
                case ProgrammingModelEventType.CloseProgramEditor:
                    OnProgrammingModelEventCloseProgramEditor(parameters);
                    break;
                case ProgrammingModelEventType.CloseGraphicEditor:
                    OnProgrammingModelEventCloseGraphicEditor(parameters);
                    break;
                case ProgrammingModelEventType.CloseAllProjectEditors:
                    OnProgrammingModelEventCloseAllProjectEditors(parameters);
                    break;
                case ProgrammingModelEventType.RefreshAllPages:
                    OnProgrammingModelEventRefreshAllPages(parameters);
                    break;
                case ProgrammingModelEventType.TemporaryCloseAllProjectEditors:
                    OnProgrammingModelEventTemporaryCloseAllProjectEditors(parameters);
                    break;
                case ProgrammingModelEventType.RestoreTemporaryClosedProjectEditors:
                    OnProgrammingModelEventRestoreTemporaryClosedProjectEditors(parameters);
                    break;
                case ProgrammingModelEventType.UpdateGraphicsTree:
                    OnProgrammingModelEventUpdateGraphicsTree(parameters);
                    break;
                case ProgrammingModelEventType.UpdateBreakpointContext:
                    OnProgrammingModelEventUpdateBreakpointContext(parameters);
                    break;
                case ProgrammingModelEventType.UpdateEditorContext:
                    OnProgrammingModelEventUpdateEditorContext(parameters);
                    break;
                case ProgrammingModelEventType.SaveFile:
                    OnProgrammingModelEventSaveFile(parameters);
                    break;
                case ProgrammingModelEventType.CalculateUnsavedFiles:
                    OnProgrammingModelEventCalculateUnsavedFiles(parameters);
                    break;
                case ProgrammingModelEventType.SaveUnsavedFiles:
                    OnProgrammingModelEventSaveUnsavedFiles(parameters);
                    break;
                case ProgrammingModelEventType.ResetModifiedFlagForUnsavedFiles:
                    OnProgrammingModelEventResetModifiedFlag(parameters);
                    break;
                case ProgrammingModelEventType.EnableDebuggingProject:
                    OnProgrammingModelEventEnableDebuggingProject(parameters);
                    break;
                case ProgrammingModelEventType.ProjectStepping:
                    OnProgrammingModelEventProjectStepping(parameters);
                    break;
                case ProgrammingModelEventType.ShowAllProjectBreakpoints:
                    OnProgrammingModelEventShowAllProjectBreakpoints(parameters);
                    break;
                case ProgrammingModelEventType.ShowAllProgramBreakpoints:
                    OnProgrammingModelEventShowAllProgramBreakpoints(parameters);
                    break;
                case ProgrammingModelEventType.SelectUdfbInstance:
                    OnProgrammingModelEventSelectUdfbInstance(parameters);
                    break;
                case ProgrammingModelEventType.ReopenProjectsItem:
                    OnProgrammingModelEventReopenProjectsItem(parameters);
                    break;
                case ProgrammingModelEventType.RefreshProfile:
                    OnProgrammingModelEventRefreshProfile(parameters);
                    break;
                case ProgrammingModelEventType.RefreshProfiles:
                    OnProgrammingModelEventRefreshProfiles(parameters);
                    break;
                case ProgrammingModelEventType.RefreshProjectsItemLayout:
                    OnProgrammingModelEventRefreshProjectsItemLayout(parameters);
                    break;
                case ProgrammingModelEventType.UpdateAccessibility:
                    OnProgrammingModelEventUpdateAccessibility(parameters);
                    break;
                case ProgrammingModelEventType.EditorCommand:
                    OnProgrammingModelEventEditorCommand(parameters);
                    break;
                case ProgrammingModelEventType.SendToSpylist:
                    OnProgrammingModelEventSendToSpylist(parameters);
                    break;
                case ProgrammingModelEventType.SelectVariable:
                    OnProgrammingModelEventSelectVariable(parameters);
                    break;
            }
        }

        /// <summary>
        /// Applies only while the modeless find window is visible. It looks up the project being
        /// searched by name and turns replacement off while that project is connected.
        /// </summary>
        private void OnProgrammingModelEventUpdateAccessibility(object[] parameters) {
            if(findModelessWindow == null || !findModelessWindow.IsVisible) {
                return;
            }

            var findProject = ProgrammingModel.GetProjectByName(findInProject);
            if (findProject == null){
                return;
            }

            var viewModel = findModelessWindow.DataContext as ProgramFindReplaceModel;
            if (viewModel == null){
                return;
            }

            // For example, a connected project gives IsProjectConnected true, so CanReplace
            // becomes false; it becomes true again on the next update after the project
            // disconnects.
            viewModel.CanReplace = !findProject.IsProjectConnected;
        }

        /// <summary>
        /// Extracts a single string from the parameters and ignores a blank one. The selected page
        /// must expose an objects depositary that has a spylist; otherwise nothing happens.
        /// </summary>
        private void OnProgrammingModelEventSendToSpylist(object[] parameters) {
            var value = BaseCommandParameterConverter.GetString(parameters);
            if (string.IsNullOrWhiteSpace(value)) {
                return;
            }

            var owner = SelectedPage as IObjectsDepositaryOwner;
            if (owner == null || owner.ObjectsDepositary == null || owner.ObjectsDepositary.Spylist == null) {
                return;
            }

            // The spylist is selected before the value is inserted into it.
            owner.ObjectsDepositary.SelectSpylist();
            owner.ObjectsDepositary.Spylist.InsertItem(value);
        }

        #endregion [IWeakEventListener Members]

    }
}
