/*
 * Handles programming-model events for the tab-based editor control. Each handler unpacks an
 * object[] parameter array, takes out the project, program, graphic or other argument, and passes
 * it to the control's page methods (add, find, select, close, save, refresh, debug). Many handlers
 * read the project from index 3 when the array has exactly four entries and from index 2
 * otherwise. ShowModalPage moves a tab page into a modal host window and puts it back on OK. The
 * PropertyChanged event keeps its handler chain in the field ct and updates it without locks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Helper;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.View.Auxiliaries;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
using SyreLio.GmasIEC61131Programming.View.TabContainer;
using SyreLio.GmasIEC61131Programming.ViewModel;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
using SyreLio.GmasIEC61131Programming.ViewModel.Find;
using Microsoft.Practices.Prism.Commands;
using ControlHostWindow = SyreLio.GmasIEC61131Programming.View.TabContainer.ControlHostWindow;

namespace SyreLio.GmasIEC61131Programming.View.WpfView
{
    /// <summary>
    /// Interaction logic for ProgramsEditorControl.xaml
    /// </summary>
    public partial class ProgramsEditorControl : IWeakEventListener, INotifyPropertyChanged
    {
        #region Class Properties

        /// <summary>
        /// Static, so shared by every instance of this control. It starts at CurrentDocument.
        /// </summary>
        private static ScopeForFinding scopeForFinding = ScopeForFinding.CurrentDocument;

        #endregion Class Properties

        #region Methods

        #region Event handling of model events

        /// <summary>
        /// The converter's result is checked for null, and the event is ignored when no UDFB
        /// instance can be taken from the parameters.
        /// </summary>
        private void OnProgrammingModelEventSelectUdfbInstance(object[] parameters)
        {
            var udfbInstance = BaseCommandParameterConverter.GetUDFBInstance(parameters);
            if (udfbInstance == null)
                return;
            SelectUdfbInstance(udfbInstance);
        }

        /// <summary>
        /// Nothing is closed when no program model can be taken from the parameters. Otherwise the
        /// program's editor is closed, with true as the second argument.
        /// </summary>
        private void OnProgrammingModelEventCloseProgramEditor(object[] parameters)
        {
            var program = BaseCommandParameterConverter.GetProgramModel(parameters);
            if (program == null)
                return;
            CloseProgramEditor(program, true);
        }

        /// <summary>
        /// Works the same way as the program case, but for graphic models and their editors.
        /// </summary>
        private void OnProgrammingModelEventCloseGraphicEditor(object[] parameters)
        {
            var graphic = BaseCommandParameterConverter.GetGraphicModel(parameters);
            if (graphic == null)
                return;
            CloseGraphicEditor(graphic, true);
        }

        /// <summary>
        /// The project sits at index 3 when the array has exactly four entries and at index 2
        /// otherwise; a three-entry array yields parameters[2]. The cast throws
        /// InvalidCastException if that entry is not a ProjectModel. A null entry is passed on as
        /// null.
        /// </summary>
        private void OnProgrammingModelEventCloseAllProjectEditors(object[] parameters)
        {
            var project = (ProjectModel)(parameters.Length == 4 ? parameters[3] : parameters[2]);
            CloseAllProjectPages(project, true);
        }

        /// <summary>
        /// Reads the project in the same way as the close handler, but closes the pages only
        /// temporarily so that RestoreTemporaryClosedProjectPages can bring them back.
        /// </summary>
        private void OnProgrammingModelEventTemporaryCloseAllProjectEditors(object[] parameters)
        {
            var project = (ProjectModel)(parameters.Length == 4 ? parameters[3] : parameters[2]);
            TemporaryCloseAllProjectPages(project);
        }

        /// <summary>
        /// Only a four-entry array supplies a project. Any other length passes null to
        /// RefreshAllPages.
        /// </summary>
        private void OnProgrammingModelEventRefreshAllPages(object[] parameters)
        {
            ProjectModel project = null;
            if (parameters.Length == 4)
            {
                project = (ProjectModel)parameters[3];
            }
            RefreshAllPages(project);
        }

        /// <summary>
        /// Counterpart of the temporary close handler. It reads the project from the same index and
        /// reopens that project's temporarily closed pages.
        /// </summary>
        private void OnProgrammingModelEventRestoreTemporaryClosedProjectEditors(object[] parameters)
        {
            var project = (ProjectModel)(parameters.Length == 4 ? parameters[3] : parameters[2]);
            RestoreTemporaryClosedProjectPages(project);
        }

        /// <summary>
        /// The project model is saved first, then every open page of that project. A null entry
        /// skips both steps.
        /// </summary>
        private void OnProgrammingModelEventProjectSave(object[] parameters)
        {
            var project = (ProjectModel)(parameters.Length == 4 ? parameters[3] : parameters[2]);
            if (project != null)
            {
                project.SaveProject();
                SaveAllProjectPages(project);
            }
        }

        /// <summary>
        /// Arrays shorter than four entries, or a non-program at index 3, are ignored because the
        /// as-cast yields null. A program with a stored layout is opened with that layout, and one
        /// without a layout falls back to the plain overload.
        /// </summary>
        private void OnProgrammingModelEventAddProgramEditorEx(object[] parameters)
        {
            if (parameters.Length < 4)
                return;
            var program = parameters[3] as ProgramModel;
            if (program == null)
                return;
            var storableLayout = program.Layout;
            if (storableLayout == null)
            {
                AddProgramEditor(program);
                return;
            }
            AddProgramEditor(program, storableLayout);
        }

        /// <summary>
        /// Same guards as the Ex variant, but any stored layout is ignored.
        /// </summary>
        private void OnProgrammingModelEventAddProgramEditor(object[] parameters)
        {
            if (parameters.Length < 4)
                return;
            var program = parameters[3] as ProgramModel;
            if (program == null)
                return;
            AddProgramEditor(program);
        }

        /// <summary>
        /// Graphic counterpart of the program Ex handler. It reuses the graphic's stored layout
        /// when there is one.
        /// </summary>
        private void OnProgrammingModelEventAddGraphicEditorEx(object[] parameters)
        {
            if (parameters.Length < 4)
                return;
            var graphic = parameters[3] as GraphicModel;
            if (graphic == null)
                return;
            var storableLayout = graphic.Layout;
            if (storableLayout == null)
            {
                AddGraphicEditor(graphic);
                return;
            }
            AddGraphicEditor(graphic, storableLayout);
        }

        /// <summary>
        /// Graphic counterpart of the plain program handler. It does not use a layout.
        /// </summary>
        private void OnProgrammingModelEventAddGraphicEditor(object[] parameters)
        {
            if (parameters.Length < 4)
                return;
            var graphic = parameters[3] as GraphicModel;
            if (graphic == null)
                return;
            AddGraphicEditor(graphic);
        }

        /// <summary>
        /// An existing dictionary page for the project is reused. A new page is created only when
        /// none is found, and either way it becomes the selected page.
        /// </summary>
        private void OnProgrammingModelEventAddDictionaryEditor(object[] parameters)
        {
            var project = (ProjectModel)(parameters.Length == 4? parameters[3] : parameters[2]);
            var page = FindDictionaryEditorPage(project) ?? AddDictionaryEditorPage(project, true);
            SelectedPage = page;
        }

        /// <summary>
        /// Uses the same find-or-create-then-select pattern as the dictionary editor, applied to
        /// the profiles editor page.
        /// </summary>
        private void OnProgrammingModelEventAddProfilesEditor(object[] parameters)
        {
            var project = (ProjectModel)(parameters.Length == 4 ? parameters[3] : parameters[2]);
            var page = FindProfilesEditorPage(project) ?? AddProfilesEditorPage(project, true);
            SelectedPage = page;
        }

        /// <summary>
        /// Uses the same find-or-create-then-select pattern, applied to the data types editor page.
        /// </summary>
        private void OnProgrammingModelEventAddDataTypesEditor(object[] parameters)
        {
            var project = (ProjectModel)(parameters.Length == 4 ? parameters[3] : parameters[2]);
            var page = FindDataTypesEditorPage(project) ?? AddDataTypesEditorPage(project, true);
            SelectedPage = page;
        }

        /// <summary>
        /// Unlike the non-modal handler, this creates a missing page with false and shows it in a
        /// fixed 640x480 modal window instead of selecting it. A null page shows nothing.
        /// </summary>
        private void OnProgrammingModelEventAddDataTypesEditorModal(object[] parameters)
        {
            var project = (ProjectModel)(parameters.Length == 4 ? parameters[3] : parameters[2]);
			var page = FindDataTypesEditorPage(project) ?? AddDataTypesEditorPage(project, false);

			if (page != null)
			{
				ShowModalPage(page, 640, 480);
			}
        }

        /// <summary>
        /// Returns false for a null or empty name without asking. Otherwise it trims '*' and spaces
        /// from both ends (for example "*Main " becomes "Main") and returns the answer to a yes/no
        /// question.
        /// </summary>
        private static bool ConfirmSaveProgram(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            var message = string.Format(Properties.Resources.TabControlWithLayout_ConfirmSaveProgram_Do_you_want_to_save_program, name.Trim('*', ' '));
            return MessageModelHelper.ShowQuestionMessage(message, Properties.Resources.TabControlWithLayout_ConfirmSaveProgram_Save_Program);
        }

        /// <summary>
        /// Saves only when an editor exists and reports modifications. With confirmSave the user
        /// may decline, and then nothing is saved. With confirmSave false the save is silent.
        /// </summary>
        private void SavePageData(IBaseEditor baseEditor, string name, bool confirmSave = true)
        {
            if (baseEditor != null && baseEditor.IsModified)
            {
                if (confirmSave && !ConfirmSaveProgram(name))
                    return;
                baseEditor.SaveProgram();
            }
        }

        /// <summary>
        /// Saves pending changes silently, works out the window size, wraps the page's editor
        /// control in a ControlHostWindow, takes the page out of the tabs and shows the window
        /// modally.
        /// </summary>
        public void ShowModalPage(ComponentTabViewModel page, int width = 0, int height = 0)
        {
            var editor = GetEditor(page);
            SavePageData(editor, page.Component.Name, false);
            // Zero means: use the tab control's current size, but at least 800x600. For example,
            // an ActualWidth of 1024.4 becomes 1024 through Convert.ToInt32 and is kept, while 500
            // is raised to 800.
            if (width == 0)
            {
                width = Math.Max(Convert.ToInt32(tabcontrol.ActualWidth), 800);
            }
            if (height == 0)
            {
                height = Math.Max(Convert.ToInt32(tabcontrol.ActualHeight), 600);
            }
            ControlHostWindow window = null;
            // A Windows Forms control is tried first and kept in modelWinControl. The editor
            // control is tried as a WPF control only when that cast fails. If neither cast
            // succeeds, window stays null.
            modelWinControl = GetEditorControl(page) as System.Windows.Forms.Control;
            if (modelWinControl != null)
            {
                window = new ControlHostWindow(
                    modelWinControl,
                    false,
                    width,
                    height,
                    Properties.Resources.TabControlWithLayout_ShowModalPage_Reattach_Window,
                    Properties.Resources.TabControlWithLayout_ShowModalPage_Close_Window,
                    MessageBoxResult.OK)
                {
                    Title = page.Component.Name,
                    ResizeMode = ResizeMode.CanResizeWithGrip
                };
            }
            else
            {
                var editorControl = GetEditorControl(page) as System.Windows.Controls.Control;
                if (editorControl != null)
                {
                    window = new ControlHostWindow(
                        editorControl,
                        false,
                        width,
                        height,
                        Properties.Resources.TabControlWithLayout_ShowModalPage_Reattach_Window,
                        Properties.Resources.TabControlWithLayout_ShowModalPage_Close_Window,
                        MessageBoxResult.OK)
                    {
                        Title = page.Component.Name,
                        ResizeMode = ResizeMode.CanResizeWithGrip
                    };
                }
            }
            // The page is removed from both tab collections before the window opens. On OK it is
            // added back only to the view model's Tabs.
            ViewModel.TabsContainerViewModel.Tabs.Remove(page);
            if (TabPages != null)
                TabPages.Remove(page);
            // On OK the page is saved silently, returned to the tabs and its component is
            // selected. Any other result keeps the page out of the tabs and asks the user before
            // saving the changes.
            if (ControlHostWindow.ShowModal(window).IsOK)
            {
                SavePageData(editor, page.Component.Name, false);
                ViewModel.TabsContainerViewModel.Tabs.Add(page);
                ViewModel.Selection.SelectedComponent = page.Component;
            }   
            else
            {
                SavePageData(editor, page.Component.Name, true);
            }
        }

        /// <summary>
        /// Uses the same find-or-create-then-select pattern, applied to the global defines editor
        /// page.
        /// </summary>
        private void OnProgrammingModelEventAddGlobalDefinesEditor(object[] parameters)
        {
            var project = (ProjectModel)(parameters.Length == 4 ? parameters[3] : parameters[2]);
            var page = FindGlobalDefinesEditorPage(project) ?? AddGlobalDefinesEditorPage(project, true);
            SelectedPage = page;
        }

        /// <summary>
        /// Reads the project from index 3 of a four-entry array or from index 2 otherwise, and
        /// passes it to UpdateGraphicsTree.
        /// </summary>
        private void OnProgrammingModelEventUpdateGraphicsTree(object[] parameters)
        {
            var project = (ProjectModel)(parameters.Length == 4 ? parameters[3] : parameters[2]);
            UpdateGraphicsTree(project);
        }

        /// <summary>
        /// Chooses the save path by the container's runtime type. A ProjectContainer is saved only
        /// when its name equals "GlobalDefines" by ordinal comparison; any other name or type does
        /// nothing. The cast throws if index 3 is not an IProjectContainer.
        /// </summary>
        private void OnProgrammingModelEventSaveFile(object[] parameters)
        {
            if (parameters.Length < 4)
                return;
            var container = (IProjectContainer)parameters[3];
            if (container == null)
                return;
            if (container is ProgramModel)
            {
                SaveProgram(container as ProgramModel);
            }
            else if (container is GraphicModel)
            {
                SaveGraphic(container as GraphicModel);
            }
            else if (container is ProjectContainer)
            {
                var projContainer = container as ProjectContainer;
                if (String.CompareOrdinal(projContainer.Name, "GlobalDefines") == 0)
                {
                    SaveGlobalDefines(container.Project);
                }
            }
        }

        /// <summary>
        /// Adds to ProgrammingModel's unsaved-file list the names of the modified pages' main
        /// editors. Pages without a main editor, and editors whose inner model is not a
        /// NamedElement, are skipped.
        /// </summary>
        private void OnProgrammingModelEventCalculateUnsavedFiles(object[] parameters)
        {
            if (TabPages == null)
                return;
            foreach (var editor in TabPages.Select(GetMainEditor).Where(editor => editor != null && editor.IsModified).Where(editor => editor.InnerModel != null))
            {
                if (editor.InnerModel is NamedElement)
                {
                    ProgrammingModel.AddUnsavedFile((editor.InnerModel as NamedElement).Name);
                }
            }
        }

        /// <summary>
        /// Saves every open page when the model asks for unsaved files to be saved. The parameters
        /// are not used.
        /// </summary>
        private void OnProgrammingModelEventSaveUnsavedFiles(object[] parameters)
        {
            SaveAllPages();
        }

        /// <summary>
        /// Clears the modified flag on every page. The parameters are not used.
        /// </summary>
        private void OnProgrammingModelEventResetModifiedFlag(object[] parameters)
        {
            SetModifiedForAllPages(false);
        }

        /// <summary>
        /// Unlike most handlers, this one reads the project from index 2 and the flag from index 3,
        /// and it needs at least four entries. Unboxing throws if index 3 is not a bool.
        /// </summary>
        private void OnProgrammingModelEventEnableDebuggingProject(object[] parameters)
        {
            if (parameters.Length < 4)
                return;
            var project = (ProjectModel) parameters[2];
            var enable = (bool) parameters[3];
            EnableDebuggingProject(project, enable);
        }

        /// <summary>
        /// Uses the same layout as the debugging handler: the project at index 2 and the stepping
        /// parameters at index 3.
        /// </summary>
        private void OnProgrammingModelEventProjectStepping(object[] parameters)
        {
            if (parameters.Length < 4)
                return;
            ProjectPrepareStepping((ProjectModel)parameters[2], (DebuggingParams)parameters[3]);
        }

        /// <summary>
        /// Reads the project the same way as the close handlers and shows all of that project's
        /// breakpoints.
        /// </summary>
        private void OnProgrammingModelEventShowAllProjectBreakpoints(object[] parameters)
        {
            var project = (ProjectModel)(parameters.Length == 4 ? parameters[3] : parameters[2]);
            ShowAllProjectBreakpoints(project);
        }

        /// <summary>
        /// A four-entry array carries a program at index 3, and only its breakpoints are shown. Any
        /// other length falls back to all breakpoints of the project at index 2.
        /// </summary>
        private void OnProgrammingModelEventShowAllProgramBreakpoints(object[] parameters)
        {
            if (parameters.Length == 4)
            {
                ShowAllProgramBreakpoints((ProgramModel)parameters[3]);
                return;
            }
            ShowAllProjectBreakpoints((ProjectModel)parameters[2]);
        }

        #region Profiles editor

        /// <summary>
        /// Acts only when the project's profiles page is open and ContainerFromItem has produced a
        /// TabItem for it. While no container has been generated for the page, the call returns
        /// null and the event is dropped.
        /// </summary>
        private void OnProgrammingModelEventRefreshProfile(object[] parameters)
        {
            var project = BaseCommandParameterConverter.GetProjectModelEx(parameters);
            if (project == null)
                return;
            var page = FindProfilesEditorPage(project);
            if (page == null)
                return;
            var tabItem = tabcontrol.ItemContainerGenerator.ContainerFromItem(page) as TabItem;
            if (tabItem == null)
                return;
            var view = tabItem.Content as ProfilesEditorView;
            if (view != null)
            {
                view.ViewModel.RefreshProfiles();

                // Selection after the refresh: a profile with a variable selects that variable; a
                // profile alone selects the profile; no profile selects the first profile and
                // ignores any variable.
                var profile = BaseCommandParameterConverter.GetProfileEx(parameters);
                var variable = BaseCommandParameterConverter.GetVariableModel(parameters);
                if (profile != null)
                {
                    if (variable != null)
                    {
                        view.ViewModel.SelectProfileVariable(profile.Name, variable.Name);
                    }
                    else
                    {
                        view.ViewModel.SelectProfile(profile.Name);
                    }
                }
                else
                {
                    view.ViewModel.SelectFirstProfile();
                }
            }
        }

        /// <summary>
        /// Refreshes every open profiles editor. The parameters are not used.
        /// </summary>
        private void OnProgrammingModelEventRefreshProfiles(object[] parameters)
        {
            RefreshAllProfilesEditors();
        }

        #endregion Profiles editor

        #region BreakpointContext

        /// <summary>
        /// Only the selected editor showing this very program (by reference) may refresh the
        /// breakpoint context. In every other case, including a selected editor that is not an
        /// IBreakpointContextProvider, the program's BreakpointContext is set to null.
        /// </summary>
        private void OnProgrammingModelEventUpdateBreakpointContext(object[] parameters)
        {
            if (parameters.Length < 4)
                return;
            var program = parameters[3] as ProgramModel;
            if (program == null)
                return;

            if ((SelectedEditor != null) && ReferenceEquals(SelectedEditor.InnerModel, program))
            {
                var provider = SelectedEditor as IBreakpointContextProvider;
                if (provider != null)
                {
                    provider.UpdateBreakpointContext();
                }
                else
                {
                    program.BreakpointContext = null;
                }
            }
            else
            {
                program.BreakpointContext = null;
            }
        }

        #endregion BreakpointContext

        #region EditorContext

        /// <summary>
        /// Chooses the branch by the type of index 3. ProgramModel and ProgramContainer follow the
        /// same rule, with the container unwrapped to its Program first.
        /// </summary>
        private void OnProgrammingModelEventUpdateEditorContext(object[] parameters)
        {
            if (parameters.Length < 4)
                return;

            var item = parameters[3];

            if (item is ProgramModel)
            {
                var program = item as ProgramModel;

                if ((SelectedEditor != null) && ReferenceEquals(SelectedEditor.InnerModel, program))
                {
                    var provider = SelectedEditor as IEditorContextProvider;
                    if (provider != null)
                    {
                        provider.UpdateEditorContext();
                    }
                    else
                    {
                        program.EditorContext = null;
                    }
                }
                else
                {
                    program.EditorContext = null;
                }
            }
            else if (item is ProgramContainer)
            {
                var program = (item as ProgramContainer).Program;

                if ((SelectedEditor != null) && ReferenceEquals(SelectedEditor.InnerModel, program))
                {
                    var provider = SelectedEditor as IEditorContextProvider;
                    if (provider != null)
                    {
                        provider.UpdateEditorContext();
                    }
                    else
                    {
                        program.EditorContext = null;
                    }
                }
                else
                {
                    program.EditorContext = null;
                }
            }
            else if (item is GraphicModel)
            {
                // Graphics are matched against the selected page's component rather than
                // SelectedEditor. A matching page whose editor is not a provider leaves
                // EditorContext as it is, unlike the program branches.
                var graphic = item as GraphicModel;

                var page = SelectedPage;
                if ((page != null) && ReferenceEquals(page.Component, graphic))
                {
                    var provider = GetEditor(SelectedPage) as IEditorContextProvider;
                    if (provider != null)
                    {
                        provider.UpdateEditorContext();
                    }
                }
                else
                {
                    graphic.EditorContext = null;
                }
            }
            else if (item is ProjectModel)
            {
                // Refreshes only when the selected page is a Program component of this project.
                // Otherwise it returns without clearing any context.
                var project = item as ProjectModel;

                if (SelectedPage == null ||
                    !(SelectedPage.Component.ComponentType == ComponentType.Program &&
                      ReferenceEquals(SelectedPage.Component.Project, project)))
                    return;

                var provider = GetEditor(SelectedPage) as IEditorContextProvider;
                if (provider != null)
                {
                    provider.UpdateEditorContext();
                }
            }
        }

        #endregion EditorContext

        #region Editor Commands

        /// <summary>
        /// Ignores a missing argument object and an argument without a POU before looking up the
        /// inner editor.
        /// </summary>
        private void OnProgrammingModelEventEditorCommand(object[] parameters)
        {
            var argv = BaseCommandParameterConverter.GetEditorCommandArgv(parameters);
            if (argv == null || argv.POU == null)
                return;
            var editor = GetInnerEditor(argv);
            // Find commands are applied even when no inner editor is found. Every other command
            // type needs an editor.
            if (argv.CommandType != EditorCommandType.Find && editor == null)
                return;
            ApplyEditorCommand(editor, argv);
        }

        #endregion Editor Commands

        #endregion Event handling of model events

        #region INotifyPropertyChanged Events

        public event PropertyChangedEventHandler PropertyChanged
        {
            // The chain in ct is updated by compare-and-swap. Read ct, build the combined chain,
            // and store it only if ct still holds the value that was read; otherwise retry with
            // the newer value.
            add
            {
                var previousHandler = ct;
                PropertyChangedEventHandler newHandler;
                do
                {
                    newHandler = previousHandler;
                    var combinedHandler = (PropertyChangedEventHandler)Delegate.Combine(newHandler, value);
                    // For example, if another thread changes ct from A to B between the read and
                    // the swap, CompareExchange returns B, which is not A. The loop then runs
                    // again and combines with B.
                    previousHandler = Interlocked.CompareExchange(ref ct, combinedHandler, newHandler);
                } while (previousHandler != newHandler);
            }
            // Uses the same retry loop as add. Delegate.Remove leaves the chain unchanged when
            // value is not in it, and yields null when the last handler is removed.
            remove
            {
                var previousHandler = ct;
                PropertyChangedEventHandler newHandler;
                do
                {
                    newHandler = previousHandler;
                    var removedHandler = (PropertyChangedEventHandler)Delegate.Remove(newHandler, value);
                    previousHandler = Interlocked.CompareExchange(ref ct, removedHandler, newHandler);
                } while (previousHandler != newHandler);
            }
        }

        /// <summary>
        /// Raises PropertyChanged with the given property name when at least one handler is
        /// attached, and does nothing otherwise.
        /// </summary>
        private void NotifyPropertyChanged(string name)
        {
            if (ct != null)
                ct(this, new PropertyChangedEventArgs(name));
        }

        #endregion INotifyPropertyChanged Events

        #endregion Methods
	}
}
