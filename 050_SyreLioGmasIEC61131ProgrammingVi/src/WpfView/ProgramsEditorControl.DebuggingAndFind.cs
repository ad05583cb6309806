/*
 * Restores tabs and the selected tab after a temporary close, switches debugging and breakpoints
 * across a project's editors, routes editor commands, and runs the find/replace dialog for
 * programs and graphics. For a find, FindInEditor picks the target. FindInProgram or FindInGraphic
 * then opens its editor and shows a modeless window whose callbacks call the handlers here. Each
 * handler saves the affected pages, runs the native search or replace, collects result lines
 * through a hidden ListBox handle, and hands them to PrintFindingResults. Find state is kept in
 * shared fields: findModelessWindow, findPattern, replacePattern, scopeForFinding, matchCase,
 * matchWholeWord and findInProject. The static flag properties read matchCase and matchWholeWord,
 * so those two fields are static.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.View.Find;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors;
using SyreLio.GmasIEC61131Programming.View.TabContainer;
using SyreLio.GmasIEC61131Programming.ViewModel;
using SyreLio.GmasIEC61131Programming.ViewModel.Find;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.View.WpfView
{
	public partial class ProgramsEditorControl : UserControl, IWeakEventListener, INotifyPropertyChanged
	{
        /// <summary>
        /// Scans TabPages for the first page whose runtime type equals temporarySelectedPageType
        /// and that belongs to the wanted project, then selects it. The wanted project is
        /// temporarySelectedProject, or the passed project when that field is null. If no type is
        /// stored or no page matches, the selection is left unchanged.
        /// </summary>
        private void RestoreTemporaryClosedSelection(ProjectModel project)
        {
            if (temporarySelectedPageType != null)
            {
                foreach (ComponentTabViewModel page in TabPages)
                {
                    if (temporarySelectedPageType == page.GetType())
                    {
                        // These four page types are project-wide editors, so the project alone
                        // identifies the page and no model name is compared.
                        if (temporarySelectedPageType.Name == "ProfilesTabPage" ||
                            temporarySelectedPageType.Name == "DataTypesTabPage" ||
                            temporarySelectedPageType.Name == "DictionaryTabPage" ||
                            temporarySelectedPageType.Name == "GlobalDefinesTabPage")
                        {
                            IProjectModelContainer projectModelContainer = page as IProjectModelContainer;
                            // The first part of the test uses the passed project when no project
                            // was stored; the second compares against the stored one directly.
                            if (projectModelContainer != null && projectModelContainer.Project != null &&
                                ((temporarySelectedProject == null && projectModelContainer.Project == project) ||
                                temporarySelectedProject == projectModelContainer.Project))
                            {
                                SelectedPage = page;

                                // Stops at the first match so SelectedPage is set only once.
                                break;
                            }
                        }
                        else
                        {
                            // Every other page type must expose an inner editor with a model;
                            // pages without one are skipped.
                            IPageWithLayout tabPageWithLayout = page as IPageWithLayout;
                            if (tabPageWithLayout != null && tabPageWithLayout.TabPageInnerEditor != null &&
                                tabPageWithLayout.TabPageInnerEditor.InnerModel != null)
                            {
                                // The same project rule as above, applied to the model's project
                                // instead of the page's.
                                if ((temporarySelectedProject == null &&
                                    tabPageWithLayout.TabPageInnerEditor.InnerModel.Project == project) ||
                                    temporarySelectedProject == tabPageWithLayout.TabPageInnerEditor.InnerModel.Project)
                                {
                                    // Graphics match on NameWithoutExtension, ignoring case and
                                    // culture, so a stored "Main" matches a graphic whose
                                    // NameWithoutExtension is "MAIN".
                                    GraphicModel graphicModel = tabPageWithLayout.TabPageInnerEditor.InnerModel as GraphicModel;
                                    if (graphicModel != null)
                                    {
                                        if (String.Compare(graphicModel.NameWithoutExtension, temporarySelectedModel,
                                            StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            SelectedPage = page;

                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Any model that is not a graphic is matched as a program
                                        // by its Name, with the same case-insensitive comparison.
                                        ProgramModel programModel = tabPageWithLayout.TabPageInnerEditor.InnerModel as ProgramModel;
                                        if (programModel != null && String.Compare(programModel.Name, temporarySelectedModel,
                                            StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            SelectedPage = page;

                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reopens each entry of temporaryClosedTabPages, whose key is a model name and whose value
        /// is the page type. Project-wide pages are re-added by type name alone. Graphic and
        /// program pages first look up their model by the key and are skipped if the project no
        /// longer contains it.
        /// </summary>
        private void RestoreTemporaryClosedPages(ProjectModel project)
        {
            foreach (KeyValuePair<string, Type> closedTabData in temporaryClosedTabPages)
            {
                if (closedTabData.Value.Name == "DictionaryTabPage")
                {
                    AddDictionaryEditorPage(project, true);
                }
                else if (closedTabData.Value.Name == "DataTypesTabPage")
                {
                    AddDataTypesEditorPage(project, true);
                }
                else if (closedTabData.Value.Name == "GlobalDefinesTabPage")
                {
                    AddGlobalDefinesEditorPage(project, true);
                }
                else if (closedTabData.Value.Name == "ProfilesTabPage")
                {
                    AddProfilesEditorPage(project, true);
                }
                else if (closedTabData.Value.Name == "GraphicTabPage")
                {
                    // Graphic pages reopen only if the project still has a graphic with the stored
                    // name.
                    GraphicModel graphicModel = project.GetGraphic(closedTabData.Key);
                    if (graphicModel != null)
                    {
                        // A stored layout restores the page's previous arrangement. It is cleared
                        // after use so a later open of the same graphic starts from the default.
                        IStorableLayout layout = graphicModel.Layout;
                        if (layout != null)
                        {
                            AddGraphicEditorPage(graphicModel, layout, true);

                            graphicModel.Layout = null;
                        }
                        else
                        {
                            AddGraphicEditorPage(graphicModel, true);
                        }
                    }
                }
                else
                {
                    // Any type name not listed above is treated as a program page, so the key must
                    // name a program in the project.
                    ProgramModel program = project.GetProgram(closedTabData.Key);
                    if (program != null)
                    {
                        IStorableLayout layout = program.Layout;
                        if (layout != null)
                        {
                            AddProgramEditorPage(program, layout, true);

                            // Cleared after use, as for graphics, so the layout is applied only on
                            // this reopen.
                            program.Layout = null;
                        }
                        else
                        {
                            AddProgramEditorPage(program, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enables or disables debugging in all editors of the project.
        /// </summary>
        public void EnableDebuggingProject(ProjectModel project, bool enable)
        {
            // Only the editors on these pages that implement IDebuggingPresenter are switched;
            // other pages are passed over.
            BaseTabPages pages = FindAllProjectPages(project, true);
            if (pages != null)
            {
                foreach (KeyValuePair<string, ComponentTabViewModel> item in pages)
                {
                    IDebuggingPresenter debuggingPresenter = GetEditorControl(item.Value) as IDebuggingPresenter;
                    if (debuggingPresenter != null)
                        debuggingPresenter.EnableDebugging(enable);
                }
            }
            
            // The auxiliary panels show a single project at a time. Each panel is enabled only
            // when it currently shows this project. Otherwise it receives false even when enable
            // is true, so calling this for another project switches that panel off.
            auxiliaries.Dictionary.EnableDebugging(enable && auxiliaries.Dictionary.Project != null &&
                auxiliaries.Dictionary.Project == project);
            auxiliaries.Depositary.EnableDebugging(enable && auxiliaries.Depositary.Project != null &&
                auxiliaries.Depositary.Project == project);
            auxiliaries.Properties.EnableDebugging(enable && auxiliaries.Properties.Project != null &&
                auxiliaries.Properties.Project == project);
        }

		/// <summary>
		/// Shows all program breakpoints in the project.
		/// </summary>
		/// <param name="project">показываются все программные точки останова в этом проекте.</param>
		public void ShowAllProjectBreakpoints(ProjectModel project)
		{
			// Works on the project's editors instead of its pages, asking each one to redraw its
			// breakpoints.
			BaseEditors editors = FindAllProjectEditors(project, false);
			foreach (KeyValuePair<string, IBaseEditor> item in editors)
			{
				item.Value.ShowBreakpoints();
			}
		}

		/// <summary>
		/// Shows all class program breakpoints in project..
		/// </summary>
		/// <param name="program">Program that needs to show their breakpoint.</param>
		public void ShowAllProgramBreakpoints(ProgramModel program)
		{
			// Does nothing when the program has no open page or its editor does not implement
			// IBaseEditor.
			IBaseEditor editor = GetEditorControl(FindProgramPage(program)) as IBaseEditor;
			if (editor != null)
			{
				editor.ShowBreakpoints();
			}
		}

        /// <summary>
        /// Prepares project for stepping.
        /// Opens the editor of the stepping program and sets the step position in it.
        /// </summary>
        /// <param name="project">Project that will be prepared for stepping.</param>
        /// <param name="dbgParams">Parameters of the debugging event.</param>
        public void ProjectPrepareStepping(ProjectModel project, DebuggingParams dbgParams)
        {
            // Only the SetStepPos event is handled; every other debugging event, and any null
            // argument, returns at once.
            if (project == null || dbgParams == null || dbgParams.DebuggingEvent != DebuggingEvent.SetStepPos)
                return;

            // The program to step into is named by the debugging parameters. An unknown name ends
            // the call.
            ProgramModel program = project.GetProgram(dbgParams.GetSteppingProgramName());
            if (program == null)
                return;

            // If the program already has a page, that page is only brought to the front and the
            // method returns, so no step position is set on it here.
            ComponentTabViewModel tabPage = FindProgramPage(program);
            if (tabPage != null)
            {
                if (!IsSelectedPage(tabPage))
                {
                    SelectedPage = tabPage;
                }

                return;
            }

            // Otherwise a new editor page is opened, and the step position is applied to its
            // editor below.
            tabPage = AddProgramEditorPage(program, true);
            if (tabPage == null)
                return;

            IBaseEditor editor = GetEditor(tabPage);
            if (editor == null)
                return;

            // SFC editors first prepare their level-two editor. The step position is set there,
            // with the full parameters, only if that preparation succeeds. All other editors get
            // just DebuggingData through their inner editor.
            SfcEditor sfcEditor = editor as SfcEditor;
            if (sfcEditor != null)
            {
                if (sfcEditor.PrepareLevelTwoForDebugging(dbgParams))
                {
                    sfcEditor.SfcLevelTwoEditor.SetStepPos(dbgParams);
                }
            }
            else
            {
                if (editor.InnerEditor != null)
                {
                    editor.InnerEditor.SetStepPos(dbgParams.DebuggingData);
                }
            }
        }

        /// <summary>
        /// Commands not listed in the switch are ignored. Find and LevelTwoLanguage expect
        /// the argument to be of their own subtype, otherwise the cast throws.
        /// </summary>
        private void ApplyEditorCommand(Wrappers.W5.Edit innerEditor, EditorCommandArgv argv)
        {
            // Clipboard, select-all and undo/redo commands go straight to the inner edit control.
            // Find and LevelTwoLanguage are handed to this control's own handlers.
            switch (argv.CommandType)
            {
                case EditorCommandType.Cut:
                    innerEditor.Cut();
                    break;
                case EditorCommandType.Copy:
                    innerEditor.Copy();
                    break;
                case EditorCommandType.Paste:
                    innerEditor.Paste();
                    break;
                case EditorCommandType.SelectAll:
                    innerEditor.SelectAll();
                    break;
                case EditorCommandType.Undo:
                    innerEditor.Undo();
                    break;
                case EditorCommandType.Redo:
                    innerEditor.Redo();
                    break;
                case EditorCommandType.Find:
                    FindInEditor((EditorCommandFindArgv)argv);
                    break;
				case EditorCommandType.LevelTwoLanguage:
			        ChangeLevelTwoLanguage((EditorCommandLevelTwoLanguageArgv)argv);
			        break;
            }
        }

        #region Find
        /// <summary>
        /// Builds the search option bits from the shared options, starting from 0. Whole word adds
        /// 2 and match case adds 4, so with both on the result is 6, and with neither it is 0.
        /// </summary>
        public static uint FlagForFinding
        {
            get
            {
                uint findflags = 0;

                if (matchWholeWord)
                {
                    findflags |= 2u;
                }
                if (matchCase)
                {
                    findflags |= 4u;
                }

                return findflags;
            }
        }

        /// <summary>
        /// Starts from a fixed base of 192 and uses a different bit layout from FlagForFinding:
        /// match case adds 256 and whole word adds 1. With both on the result is 192 | 256 | 1 =
        /// 449.
        /// </summary>
        public uint FlagForReplace
        {
            get
            {
                uint replaceFlags = 192u;

                if (matchCase)
                {
                    replaceFlags |= 256u;
                }

                if (matchWholeWord)
                {
                    replaceFlags |= 1u;
                }

                return replaceFlags;
            }
        }

        /// <summary>
        /// Same as FlagForReplace but with a base of 194, so it differs only in bit 2. With both
        /// options on the result is 451, and with neither it is 194.
        /// </summary>
        public uint FlagForReplaceAll
        {
            get
            {
                uint replaceFlags = 194u;

                if (matchCase)
                {
                    replaceFlags |= 256u;
                }

                if (matchWholeWord)
                {
                    replaceFlags |= 1u;
                }

                return replaceFlags;
            }
        }

        public static void CloseFindModeless()
        {
            // Closes the window only if it exists and is visible. The field still refers to the
            // closed window afterwards.
            if ((findModelessWindow == null) || (!findModelessWindow.IsVisible))
            {
                return;
            }

            findModelessWindow.Close();
        }

        /// <summary>
        /// Reopens the find window for the current target so it picks up changed options, but only
        /// while the window is visible. Targets are tried in order: selected program, then selected
        /// graphic, then a project-wide page. The empty pattern leaves findPattern as it was,
        /// because FindInEditor overwrites it only for non-blank text.
        /// </summary>
        public void ChangeFindingParameters()
        {
            if ((findModelessWindow == null) || (!findModelessWindow.IsVisible))
            {
                return;
            }

            if (SelectedProgram != null)
            {
                FindInEditor(new EditorCommandFindArgv(SelectedProgram, string.Empty));
            }
            else if (SelectedGraphic != null)
            {
                FindInEditor(new EditorCommandFindArgv(SelectedGraphic, string.Empty));
            }
            else
            {
                ComponentTabViewModel page = SelectedPage;
                if (page.Component.ComponentType == ComponentType.GlobalDefines ||
                    page.Component.ComponentType == ComponentType.Profiles ||
                    page.Component.ComponentType == ComponentType.DataTypes ||
                    page.Component.ComponentType == ComponentType.Variables)
                {
                    // Project-wide editors have no program unit of their own, so their project is
                    // wrapped in a ProjectContainer to act as the find target.
                    FindInEditor(new EditorCommandFindArgv(new ProjectContainer(page.Component.Project), string.Empty));
                }
            }
        }

        private void FindInEditor(EditorCommandFindArgv argv)
        {
            // Keeps at most one find window open by closing any visible one before a new one is
            // shown.
            CloseFindModeless();

            // A blank pattern keeps the remembered one. For example, reopening with "" after
            // searching "Start" shows "Start" again.
            if (!String.IsNullOrWhiteSpace(argv.Pattern))
            {
                findPattern = argv.Pattern;
            }

            // The target is tried as a program, then a graphic, then a project container. Each
            // case needs a project, and its name is stored in findInProject before the dialog
            // opens.
            ProgramModel program = argv.POU as ProgramModel;
            if (program != null && program.Project != null)
            {
                findInProject = program.Project.Name;

                FindInProgram(program);

                return;
            }

            GraphicModel graphic = argv.POU as GraphicModel;
            if (graphic != null && graphic.Project != null)
            {
                findInProject = graphic.Project.Name;

                FindInGraphic(graphic);

                return;
            }

            ProjectContainer project = argv.POU as ProjectContainer;
            if (project != null && project.Project != null)
            {
                findInProject = project.Project.Name;

                FindInProjectContainer(project.Project);
            }
        }

        private void FindInProgram(ProgramModel program)
        {
            // Opens or activates the program's editor first. If no page can be created, no find
            // window is shown.
            ComponentTabViewModel programTabPage = AddProgramEditor(program);
            if (programTabPage == null)
            {
                return;
            }

            // Each lambda binds this program, so the dialog's buttons act on it. The dialog starts
            // from the shared pattern, replacement, scope and option fields, so it reopens with
            // the last settings.
            ProgramFindReplaceModel findModel = new ProgramFindReplaceModel(
                pattern =>
                {
                    OnFindInProgramPressed(pattern, program);
                },
                pattern =>
                {
                    OnFindNextPressed();
                },
                pattern =>
                {
                    OnFindPrevPressed();
                },
                pattern =>
                {
                    OnReplaceAllInProgramPressed(pattern, program);
                },
                pattern =>
                {
                    OnReplaceInProgramPressed(pattern, program);
                },
                findPattern,
                replacePattern,
                scopeForFinding,
                matchCase,
                matchWholeWord,
                false, 
				program.Project.IsProjectConnected, 
				LanguageType.GMAS.ToString());
			// Dialog property changes are passed to OnFindPropertyChanged along with the model
			// that raised them.
			findModel.PropertyChanged +=
				(o, args) => { OnFindPropertyChanged(args, findModel); };
            // The window is kept in the shared field so CloseFindModeless and
            // ChangeFindingParameters can reach it.
            findModelessWindow = ProgramFindReplaceWindow.ShowModelModeless(findModel);
        }

        private void OnFindInProgramPressed(string pattern, ProgramModel program)
        {
            // A blank pattern or a null program does nothing.
            if (!String.IsNullOrWhiteSpace(pattern) && program != null)
            {
                ProgrammingModel.FireFindText(pattern);
                ProgrammingModel.FireOutputCrossRefClear();
                string findPrefix = String.Empty;
                ProjectModel project;
                // With CurrentProject scope all project pages are saved. Otherwise only this
                // program is saved and each result line gets the prefix "Name:", so a program
                // "Main" gives "Main:". The native search below runs over the whole project folder
                // in both cases.
                if (scopeForFinding == ScopeForFinding.CurrentProject)
                {
                    project = program.Project;

                    ProgrammingModel.FireOutputCrossRefMessage(string.Format(Properties.Resources.ProgramEditorsControl_OnFindInProgramPressed_in_Project,
                        "Find All",
                        pattern,
                        project.Name));

                    // Saving first means the folder search sees the edits made in open editors.
                    SaveAllProjectPages(project);
                }
                else
                {
                    project = program.Project;
                    findPrefix = String.Format("{0}:", program.Name);

                    ProgrammingModel.FireOutputCrossRefMessage(string.Format(
                        Properties.Resources.ProgramEditorsControl_OnFindInProgramPressed_in_Program,
                        "Find All",
                        pattern,
                        program.Name,
                        project.Name));

                    SaveProgram(program);
                }


                // The line starting with ">" names the project before the result lines are
                // printed.
                ProgrammingModel.FireOutputCrossRefMessage(String.Format(">{0}", project.Name));

                // The ListBox is never shown. Its window handle receives the result lines from the
                // native search, and it is disposed once they are printed.
                using (System.Windows.Forms.ListBox lbFindResults = new System.Windows.Forms.ListBox())
                {
                    int searchRes = K5WrapRef.FindInFiles(
                        project.Folder,
                        pattern,
                        lbFindResults.Handle,
                        IntPtr.Zero,
                        FlagForFinding,
                        0);

                    // A positive return from the search counts as found; zero or a negative value
                    // is reported as nothing found.
                    PrintFindingResults(searchRes > 0, findPrefix, lbFindResults);
                }
            }
        }

        private void OnReplaceAllInProgramPressed(Tuple<string, string> pattern, ProgramModel program)
        {
            // Rejects a null pattern, empty search text, or a replacement identical to the search
            // text. The comparison is exact and case-sensitive, so "A" to "A" does nothing while
            // "A" to "a" goes ahead.
            if (program == null || program.Project == null || pattern == null ||
                String.IsNullOrEmpty(pattern.Item1) ||
                String.Compare(pattern.Item1, pattern.Item2, StringComparison.InvariantCulture) == 0)
            {
                return;
            }

            ProgrammingModel.FireFindText(pattern.Item1);
            ProgrammingModel.FireOutputCrossRefClear();

            ProgrammingModel.FireOutputCrossRefMessage(String.Format(">{0}", program.Project.Name));

            // Project scope replaces in every file of the project folder after saving all pages.
            // Program scope replaces inside the open editor only.
            if (scopeForFinding == ScopeForFinding.CurrentProject)
            {
                SaveAllProjectPages(program.Project);

                ProgrammingModel.FireOutputCrossRefMessage(string.Format(
                    Properties.Resources.ProgramEditorsControl_OnReplaceAllInProgramPressed_in_Project,
                    "Replace All",
                    pattern.Item1,
                    pattern.Item2,
                    program.Project.Name));
                

                using (System.Windows.Forms.ListBox lbFindResults = new System.Windows.Forms.ListBox())
                {
                    int searchRes = K5WrapRef.ReplaceInFilesMP(
                        program.Project.Folder,
                        pattern.Item1,
                        pattern.Item2,
                        lbFindResults.Handle,
                        FlagForFinding);

                    // Open editors are refreshed from the result list only when something was
                    // replaced, so they show the changed files.
                    if (searchRes > 0)
                    {
                        UpdateEditorsAfterReplacing(program.Project, String.Empty, lbFindResults);
                    }

                    PrintFindingResults(searchRes > 0, String.Empty, lbFindResults);
                }
            }
            else
            {
                // Program-scope replace works on the open editor, so a closed program returns
                // without any change after the output has been cleared.
                if (program.EditorContext == null)
                {
                    return;
                }

                SaveProgram(program);


                ProgrammingModel.FireOutputCrossRefMessage(string.Format(
                    Properties.Resources.ProgramEditorsControl_OnReplaceAllInProgramPressed_in_Program,
                    "Replace All",
                    pattern.Item1,
                    pattern.Item2,
                    program.Name,
                    program.Project.Name));

                using (System.Windows.Forms.ListBox lbFindResults = new System.Windows.Forms.ListBox())
                {
                    // The in-editor replace-all passes 4 as its third argument together with
                    // FlagForReplaceAll. Result lines go to the hidden list as in the project
                    // case.
                    int result = program.EditorContext.Editor.FindReplace(
                        pattern.Item1,
                        pattern.Item2,
                        4u,
                        FlagForReplaceAll,
                        lbFindResults.Handle);

                    PrintFindingResults(result > 0, string.Empty, lbFindResults);
                }
            }
        }

        private void OnReplaceInProgramPressed(Tuple<string, string> pattern, ProgramModel program)
        {
            // Same input checks as replace-all: null or empty search text, or a replacement equal
            // to the search text, is ignored.
            if (program == null || program.Project == null || pattern == null ||
                String.IsNullOrEmpty(pattern.Item1) ||
                String.Compare(pattern.Item1, pattern.Item2, StringComparison.InvariantCulture) == 0)
            {
                return;
            }

            // A single replace needs the open editor. Without one, nothing is done.
            if (program.EditorContext == null)
            {
                return;
            }

            // A single replace always acts on the open editor, whatever the scope.
            SaveProgram(program);

            ProgrammingModel.FireFindText(pattern.Item1);

            // The output is not cleared first, so this result is added after earlier ones.
            ProgrammingModel.FireOutputCrossRefMessage(String.Format(">{0}", program.Project.Name));

            using (System.Windows.Forms.ListBox lbFindResults = new System.Windows.Forms.ListBox())
            {
                // Passes 2 as its third argument with FlagForReplace, where replace-all uses 4
                // with FlagForReplaceAll.
                int replaceRes = program.EditorContext.Editor.FindReplace(
                    pattern.Item1,
                    pattern.Item2,
                    2u,
                    FlagForReplace,
                    lbFindResults.Handle);

                PrintFindingResults(replaceRes > 0, String.Empty, lbFindResults);
            }
        }

        private void FindInGraphic(GraphicModel graphic)
        {
            // Mirrors FindInProgram for graphics: the editor opens first, and the callbacks bind
            // this graphic. It passes GraphicGMAS as the language instead of GMAS.
            ComponentTabViewModel graphicTabPage = AddGraphicEditor(graphic);
            if (graphicTabPage == null)
            {
                return;
            }

            ProgramFindReplaceModel findModel = new ProgramFindReplaceModel(
                pattern =>
                {
                    OnFindInGraphicPressed(pattern, graphic);
                },
                pattern =>
                {
                    OnFindNextPressed();
                },
                pattern =>
                {
                    OnFindPrevPressed();
                },
                pattern =>
                {
                    OnReplaceAllInGraphicPressed(pattern, graphic);
                },
                pattern =>
                {
                    OnReplaceInGraphicPressed(pattern, graphic);
                },
                findPattern,
                replacePattern,
                scopeForFinding,
                matchCase,
                matchWholeWord,
                false, 
				graphic.Project.IsProjectConnected, 
				LanguageType.GraphicGMAS.ToString());
			// Dialog property changes go to the same handler as for programs, so both dialogs
			// update the same shared options.
			findModel.PropertyChanged += (o, args) => { OnFindPropertyChanged(args, findModel); };
            // Stored in the same shared field, so only one find window exists for programs and
            // graphics together.
            findModelessWindow = ProgramFindReplaceWindow.ShowModelModeless(findModel);
        }

        private void OnFindInGraphicPressed(string pattern, GraphicModel graphic)
        {
            // Follows OnFindInProgramPressed, except that the output is cleared before the find
            // text is announced.
            if (!String.IsNullOrWhiteSpace(pattern) && graphic != null)
            {
                ProgrammingModel.FireOutputCrossRefClear();
                ProgrammingModel.FireFindText(pattern);

                string findPrefix = String.Empty;
                ProjectModel project;
                if (scopeForFinding == ScopeForFinding.CurrentProject)
                {
                    project = graphic.Project;

                    ProgrammingModel.FireOutputCrossRefMessage(
                        string.Format(
                            Properties.Resources.ProgramEditorsControl_OnFindInProgramPressed_in_Project,
                            "Find All",
                            pattern,
                            project.Name));

                    SaveAllProjectPages(project);
                }
                else
                {
                    project = graphic.Project;
                    // The graphic's full Name is quoted in the prefix, so a graphic "Panel" gives
                    // "\"Panel\":". The message below uses NameWithoutExtension instead.
                    findPrefix = string.Format(@"""{0}""" + ":", graphic.Name);

                    ProgrammingModel.FireOutputCrossRefMessage(
                        string.Format(
                            Properties.Resources.ProgramEditorsControl_OnFindInGraphicPressed_in_Graphic,
                            "Find All",
                            pattern,
                            graphic.NameWithoutExtension,
                            project.Name));

                    SaveGraphic(graphic);
                }

                ProgrammingModel.FireOutputCrossRefMessage(
                    String.Format(">{0}", project.Name));
                using (System.Windows.Forms.ListBox lbFindResults = new System.Windows.Forms.ListBox())
                {
                    // As for programs, the search covers the whole project folder in both scopes;
                    // only the saved pages and the prefix differ.
                    int searchRes = K5WrapRef.FindInFiles(
                        project.Folder,
                        pattern,
                        lbFindResults.Handle,
                        IntPtr.Zero,
                        FlagForFinding,
                        0);

                    PrintFindingResults(searchRes > 0, findPrefix, lbFindResults);
                }
            }
        }

        #endregion
    }
}
