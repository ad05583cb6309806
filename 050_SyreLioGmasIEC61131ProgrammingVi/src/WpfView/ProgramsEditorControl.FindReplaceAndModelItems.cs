/*
 * Handles the find and replace actions of the modeless find window for graphics and project
 * containers, along with the events that select a variable, reopen a changed item or refresh an
 * item's layout. Each replace handler checks its input and saves the affected content. It then
 * runs the search either through the K5 wrapper over the whole project folder or through the open
 * editor, and gets the hits back as lines of a hidden Windows Forms ListBox. PrintFindingResults
 * copies those lines into the cross-reference output. After a folder-wide replace,
 * UpdateEditorsAfterReplacing reads the section names from the same lines and asks the programming
 * model to reopen each touched program, graphic or global defines editor. The pattern, scope and
 * match options are static fields written back by OnFindPropertyChanged, so every later find
 * window starts from the last values entered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.ViewModel;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
using SyreLio.GmasIEC61131Programming.ViewModel.Find;
using SyreLio.GmasIEC61131Programming.View.Find;
using SyreLio.GmasIEC61131Programming.View.Output;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Editors;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
using K5 = SyreLio.GmasIEC61131Programming.Wrappers.K5;
using ListBox = System.Windows.Forms.ListBox;

namespace SyreLio.GmasIEC61131Programming.View.WpfView
{
    public partial class ProgramsEditorControl : UserControl, IWeakEventListener, INotifyPropertyChanged
    {
        /// <summary>
        /// Replaces every match in one graphic or, when the scope is the current project, across
        /// the project folder. It does nothing without a project, with an empty find text, or when
        /// the replace text is identical under a case-sensitive compare: ("Speed", "Speed") returns
        /// at once, but ("Speed", "speed") goes ahead.
        /// </summary>
        private void OnReplaceAllInGraphicPressed(Tuple<string, string> pattern, GraphicModel graphic)
        {
            if (graphic == null || graphic.Project == null || pattern == null ||
                String.IsNullOrEmpty(pattern.Item1) ||
                String.Compare(pattern.Item1, pattern.Item2, StringComparison.InvariantCulture) == 0
                )
            {
                return;
            }

            // The find text is raised first and the output is then cleared and headed with the
            // project name, so the result lines follow that header.
            ProgrammingModel.FireFindText(pattern.Item1);
            ProgrammingModel.FireOutputCrossRefClear();
            ProgrammingModel.FireOutputCrossRefMessage(string.Format(">{0}", graphic.Project.Name));
            if (scopeForFinding == ScopeForFinding.CurrentProject)
            {
                // Every page of the project is saved before the replace runs, because
                // ReplaceInFilesMP is given only the project folder.
                SaveAllProjectPages(graphic.Project);
                ProgrammingModel.FireOutputCrossRefMessage(string.Format(Properties.Resources.ProgramEditorsControl_OnReplaceAllInProgramPressed_in_Project, "Replace All", pattern.Item1, pattern.Item2, graphic.Project.Name));
                // The ListBox is never shown. Its Handle, which is created on first access, is
                // where the wrapper writes one line per change, and the using block frees it once
                // the results have been read.
                using (ListBox listBox = new ListBox())
                {
                    int wereChangedCount = K5.K5WrapRef.ReplaceInFilesMP(graphic.Project.Folder, pattern.Item1, pattern.Item2, listBox.Handle, FlagForFinding);
                    if (wereChangedCount > 0)
                    {
                        // Editors are reopened only when something changed, so they show the
                        // rewritten files. The same ListBox lines name the sections to reopen.
                        UpdateEditorsAfterReplacing(graphic.Project, string.Empty, listBox);
                    }

                    PrintFindingResults(wereChangedCount > 0, string.Empty, listBox);
                }
            }
            else
            {
                // Outside project scope the replace runs inside the graphic's own editor, so a
                // graphic with no open editor is skipped without any message.
                if (graphic.EditorContext == null)
                {
                    return;
                }

                SaveGraphic(graphic);
                ProgrammingModel.FireOutputCrossRefMessage(string.Format(Properties.Resources.ProgramEditorsControl_OnReplaceAllInGraphicPressed_with_in_Graphic, "Replace All", pattern.Item1, pattern.Item2, graphic.NameWithoutExtension, graphic.Project.Name));
                using (ListBox listBox = new ListBox())
                {
                    // The in-editor replace takes 4u and FlagForReplaceAll here, while the single
                    // replace takes 2u and FlagForReplace. Results go to the output, but no editor
                    // is reopened.
                    int wereChangedCount = graphic.EditorContext.Editor.FindReplace(pattern.Item1, pattern.Item2, 4u, FlagForReplaceAll, listBox.Handle);
                    PrintFindingResults(wereChangedCount > 0, string.Empty, listBox);
                }
            }
        }

        /// <summary>
        /// Replaces the next match in the graphic's open editor. It uses the same input checks as
        /// the replace-all handler but ignores the scope, and it does not clear the output before
        /// writing.
        /// </summary>
        private void OnReplaceInGraphicPressed(Tuple<string, string> pattern, GraphicModel graphic)
        {
            if (graphic == null || graphic.Project == null || pattern == null ||
                String.IsNullOrEmpty(pattern.Item1) ||
                String.Compare(pattern.Item1, pattern.Item2, StringComparison.InvariantCulture) == 0
                )
            {
                return;
            }

            // A single replace needs the open editor. Without one, nothing is done.
            if (graphic.EditorContext == null)
            {
                return;
            }

            SaveGraphic(graphic);

            ProgrammingModel.FireFindText(pattern.Item1);
            ProgrammingModel.FireOutputCrossRefMessage(string.Format(">{0}", graphic.Project.Name));
            using (ListBox listBox = new ListBox())
            {
                int wereChangedCount = graphic.EditorContext.Editor.FindReplace(pattern.Item1, pattern.Item2, 2u, FlagForReplace, listBox.Handle);
                PrintFindingResults(wereChangedCount > 0, string.Empty, listBox);
            }
        }

        /// <summary>
        /// Opens the modeless find window for a project container, with the find, replace and
        /// navigation callbacks bound to this project. The window is seeded from the static
        /// pattern, scope and option fields, and each property change is copied back to them by
        /// OnFindPropertyChanged. The literal false, the connection state and the empty string are
        /// passed in constructor order.
        /// </summary>
        private void FindInProjectContainer(ProjectModel project)
        {
            ProgrammingModel.FireOutputCrossRefClear();
            var findModel = new ProgramFindReplaceModel(
                (String pattern) => { OnFindInProjectPressed(pattern, project); },
                (String pattern) => { OnFindNextPressed(); },
                (String pattern) => { OnFindPrevPressed(); },
                (Tuple<String, String> pattern) => { OnReplaceAllInProjectContainerPressed(pattern, project); },
                (Tuple<String, String> pattern) => { OnReplaceInProjectContainerPressed(pattern, project); },
                findPattern,
                replacePattern,
                scopeForFinding,
                matchCase,
                matchWholeWord,
                false,
                project.IsProjectConnected,
                ""
                )
                ;
            
            findModel.PropertyChanged +=
                (object o, PropertyChangedEventArgs args) =>
                {
                    OnFindPropertyChanged(args, findModel);
                };
            // The returned window is kept in findModelessWindow.
            findModelessWindow = ProgramFindReplaceWindow.ShowModelModeless(findModel);
        }

        /// <summary>
        /// Finds every occurrence of the pattern in the project folder. A blank or whitespace
        /// pattern, or a null project, returns before the output is touched.
        /// </summary>
        private void OnFindInProjectPressed(string pattern, ProjectModel project)
        {
            if (string.IsNullOrWhiteSpace(pattern) || project == null)
            {
                return;
            }

            ProgrammingModel.FireOutputCrossRefClear();
            ProgrammingModel.FireFindText(pattern);

            // An empty filter prints every hit. In global scope, only the global defines are saved
            // and the filter keeps just the lines that start with "#define <Global>:", even though
            // FindInFiles still searches the whole folder.
            string filterProject = string.Empty;
            if (scopeForFinding == ScopeForFinding.CurrentProject)
            {
                ProgrammingModel.FireOutputCrossRefMessage(string.Format(Properties.Resources.ProgramEditorsControl_OnFindInProgramPressed_in_Project, "Find All", pattern, project.Name));
                SaveAllProjectPages(project);
            }
            else
            {
                filterProject = "#define <Global>:";
                ProgrammingModel.FireOutputCrossRefMessage(string.Format(Properties.Resources.ProgramEditorsControl_OnFindInProjectPressed_Global_Defines, "Find All", pattern, project.Name));
                SaveGlobalDefines(project);
            }

            ProgrammingModel.FireOutputCrossRefMessage(string.Format(">{0}", project.Name));

            using (ListBox listBox = new ListBox())
            {
                int findingsCount = K5.K5WrapRef.FindInFiles(project.Folder, pattern, listBox.Handle, IntPtr.Zero, FlagForFinding, 0);
                PrintFindingResults(findingsCount > 0, filterProject, listBox);
            }
        }

        /// <summary>
        /// Does the same work as the graphic replace-all, but for a project container. Outside
        /// project scope the container's editor must be an EditDef, and only the global defines are
        /// saved and changed in place.
        /// </summary>
        private void OnReplaceAllInProjectContainerPressed(Tuple<string, string> pattern, ProjectModel project)
        {
            if (project == null || pattern == null ||
                String.IsNullOrEmpty(pattern.Item1) ||
                String.Compare(pattern.Item1, pattern.Item2, StringComparison.InvariantCulture) == 0
                )
            {
                return;
            }

            ProgrammingModel.FireFindText(pattern.Item1);
            ProgrammingModel.FireOutputCrossRefClear();
            ProgrammingModel.FireOutputCrossRefMessage(string.Format(">{0}", project.Name));
            if (scopeForFinding == ScopeForFinding.CurrentProject)
            {
                ProgrammingModel.FireOutputCrossRefMessage(string.Format(Properties.Resources.ProgramEditorsControl_OnReplaceAllInProgramPressed_in_Project, "Replace All", pattern.Item1, pattern.Item2, project.Name));
                SaveAllProjectPages(project);
                using (ListBox listBox = new ListBox())
                {
                    int wereChangedCount = K5.K5WrapRef.ReplaceInFilesMP(project.Folder, pattern.Item1, pattern.Item2, listBox.Handle, FlagForFinding);
                    if (wereChangedCount > 0)
                    {
                        UpdateEditorsAfterReplacing(project, string.Empty, listBox);
                    }
                    
                    PrintFindingResults(wereChangedCount > 0, string.Empty, listBox);
                }
            }
            else
            {
                if (project.EditorContext == null)
                {
                    return;
                }

                var editor = project.EditorContext.Editor as EditDef;
                if (editor == null)
                {
                    return;
                }
            
                SaveGlobalDefines(project);
        
                ProgrammingModel.FireOutputCrossRefMessage(string.Format(Properties.Resources.ProgramEditorsControl_OnReplaceAllInProjectContainerPressed_with_Global_Defines, "Replace All", pattern.Item1, pattern.Item2, project.Name));
                using (ListBox listBox = new ListBox())
                {
                    int wereChangedCount = editor.FindReplace(pattern.Item1, pattern.Item2, 4u, FlagForReplaceAll, listBox.Handle);
                    PrintFindingResults(wereChangedCount > 0, string.Empty, listBox);
                }
            }
        }

        /// <summary>
        /// Replaces the next match in the project container's open editor, which must be an EditDef
        /// or an EditVar. Any other editor type, or no editor at all, ends the call before anything
        /// is saved or written to the output.
        /// </summary>
        private void OnReplaceInProjectContainerPressed(Tuple<string, string> pattern, ProjectModel project)
        {
            if (project == null || pattern == null ||
                String.IsNullOrEmpty(pattern.Item1) ||
                String.Compare(pattern.Item1, pattern.Item2, StringComparison.InvariantCulture) == 0
                )
            {
                return;
            }

            if (project.EditorContext == null)
            {
                return;
            }

            var editor = project.EditorContext.Editor;
            if (!(editor is EditDef) && !(editor is EditVar))
            {
                return;
            }

            SaveGlobalDefines(project);

            ProgrammingModel.FireFindText(pattern.Item1);
            ProgrammingModel.FireOutputCrossRefMessage(string.Format(">{0}", project.Name));
            using (ListBox listBox = new ListBox())
            {
                int wereChangedCount = editor.FindReplace(pattern.Item1, pattern.Item2, 2u, FlagForReplace, listBox.Handle);
                PrintFindingResults(wereChangedCount > 0, string.Empty, listBox);
            }
        }

        /// <summary>
        /// Next and previous only move through the lines already in the cross-reference output.
        /// Neither one searches again.
        /// </summary>
        private void OnFindNextPressed()
        {
            ProgrammingModel.FireOutputCrossRefNextLineMessage();
        }

        private void OnFindPrevPressed()
        {
            ProgrammingModel.FireOutputCrossRefPrevLineMessage();
        }

        /// <summary>
        /// Turns result lines into section names and asks the model to reopen whatever each name
        /// matches. Only the lines that pass the filter are read, and the call stops when fewer
        /// than one is returned.
        /// </summary>
        private void UpdateEditorsAfterReplacing(ProjectModel project, string filter, ListBox listBox)
        {
            List<string> lines;
            if (ListBoxEx.GetListBoxLines(listBox.Handle, filter, out lines) < 1)
            {
                return;
            }

            // A section name is the text before the first colon. "Main:12: x := 1" gives "Main", a
            // line that starts with a colon (index 0) is dropped, and so is a line with no colon
            // (index -1).
            var sectionNames = 
                (from line in lines 
                let index = line.IndexOf(':') 
                where index >= 1 
                select line.Substring(0, index)).ToList();

            if (sectionNames.Count <= 0)
            {
                return;
            }

            // One name can match a program and a graphic at once, so both are tested. Duplicate
            // names are not merged, so an item may be reopened more than once.
            foreach (var sectionName in sectionNames)
            {
                var program = project.GetProgram(sectionName);
                if (program != null)
                {
                    ProgrammingModel.FireReopenProjectsItem(program);
                }

                var graphic = project.GetGraphic(sectionName);
                if (graphic != null)
                {
                    ProgrammingModel.FireReopenProjectsItem(graphic);
                }

                // The global defines section reopens the project item itself, and the compare
                // ignores case.
                if (String.Compare(sectionName, "#define <Global>", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    ProgrammingModel.FireReopenProjectsItem(project);
                }
            }
        }

        /// <summary>
        /// Reads the ListBox lines only when the caller reported a hit. Otherwise lines stays null
        /// and the overload below prints the nothing-found message.
        /// </summary>
        private void PrintFindingResults(bool wasFound, string filter, ListBox listBox)
        {
            List<string> lines = null;

            if (wasFound)
            {
                ListBoxEx.GetListBoxLines(listBox.Handle, out lines);
            }

            PrintFindingResults(filter, lines);
        }

        /// <summary>
        /// Writes result lines to the cross-reference output. A blank filter writes them all.
        /// Otherwise it writes only the lines that start with the filter, ignoring case, so the
        /// filter "#define &lt;Global&gt;:" keeps "#define &lt;Global&gt;:3:..." and drops
        /// "Main:4:...".
        /// </summary>
        private void PrintFindingResults(string filter, List<string> lines)
        {
            bool wasFound;
            if (wasFound = (lines != null && lines.Count > 0))
            {
                if (String.IsNullOrWhiteSpace(filter))
                {
                    foreach (var line in lines)
                    {
                        ProgrammingModel.FireOutputCrossRefMessage(line);
                    }
                }
                else
                {
                    // With a filter, wasFound is reset and set again only when a line passes, so
                    // if every line is filtered out the nothing-found message is shown.
                    wasFound = false;
                    foreach (var line in lines.Where(line => line.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) == 0))
                    {
                        ProgrammingModel.FireOutputCrossRefMessage(line);
                        wasFound = true;
                    }
                }
            }

            if (!wasFound)
            {
                ProgrammingModel.FireOutputCrossRefMessage(Properties.Resources.ProgramEditorsControl_PrintFindingResults_Nothing_was_found);
            }
                
            // Every call ends by sending -1 to the output's select event, whether or not anything
            // was found.
            ProgrammingModel.FireOutputCrossRefSelect(-1);
        }

        /// <summary>
        /// Copies one changed property of the find model into the matching static field, matching
        /// the property name without regard to case. Because the fields are static, every instance
        /// of this control shares them. Property names not listed here are ignored.
        /// </summary>
        private static void OnFindPropertyChanged(PropertyChangedEventArgs args, ProgramFindReplaceModel findModel)
        {
            if (String.Compare(args.PropertyName, "FindPattern", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                findPattern = findModel.FindPattern;
                return;
            }

            if (String.Compare(args.PropertyName, "ReplacePattern", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                replacePattern = findModel.ReplacePattern;
                return;
            }

            if (String.Compare(args.PropertyName, "ScopeForFinding", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                scopeForFinding = findModel.ScopeForFinding;
                return;
            }

            if (String.Compare(args.PropertyName, "MatchCase", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                matchCase = findModel.MatchCase;
                return;
            }

            if (String.Compare(args.PropertyName, "MatchWholeWord", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                matchWholeWord = findModel.MatchWholeWord;
            }
        }

        /// <summary>
        /// Sets the level-two language of an SFC step or transition. It works only when the
        /// argument is an SfcLevelTwoProgramModel whose program page is open and hosts an
        /// SfcEditor, and it silently returns at each failed step.
        /// </summary>
        private void ChangeLevelTwoLanguage(EditorCommandLevelTwoLanguageArgv argv)
        {
            if (argv == null)
            {
                return;
            }

            var levelTwoModel = argv.POU as SfcLevelTwoProgramModel;
            if (levelTwoModel == null)
            {
                return;
            }

            var page = FindProgramPage(levelTwoModel.Program);
            if (page == null)
            {
                return;
            }

            var sfcEditor = GetEditorControl(page) as SfcEditor;
            if (sfcEditor == null)
            {
                return;
            }

            sfcEditor.SetSfcLevelTwoLanguage(levelTwoModel.StepReference, levelTwoModel.TransitionReference, levelTwoModel.LevelTwoQualifierName, argv.ChangeLanguageTo);
        }

        /// <summary>
        /// Routes a selected variable to a dictionary view. When a program page is active and the
        /// variable is not a profile member, the auxiliary dictionary handles it. Otherwise local
        /// and global variables follow separate paths.
        /// </summary>
        private void OnProgrammingModelEventSelectVariable(object[] parameters)
        {
            var variable = BaseCommandParameterConverter.GetVariableModel(parameters);
            if (variable == null || variable.Project == null)
            {
                return;
            }

            var curPage = SelectedPage;

            if (curPage != null && curPage.Component.ComponentType == ComponentType.Program && !variable.IsProfileMember && ShowInEditorDictionary(variable))
            {
                return;
            }

            if (variable.IsLocalVariable)
            {
                ShowLocalVariableInEditor(curPage, variable);
            }
            else
            {
                ShowGlobalVariableInEditor(curPage, variable);
            }
        }

        /// <summary>
        /// Tries, in order: the dictionary inside a graphic page of the same project, the auxiliary
        /// dictionary when any page of that project is active, the program editor path, and finally
        /// the project's dictionary page.
        /// </summary>
        private void ShowGlobalVariableInEditor(ComponentTabViewModel curPage, VariableModel variable)
        {
            var graphic = curPage;
            if (graphic != null && graphic.Component.ComponentType == ComponentType.Graphic && graphic.Component.Project == variable.Project)
            {
                ShowInDictionary(graphic, variable);
                return;
            }

            if (curPage != null && curPage.Component.Project == variable.Project && ShowInEditorDictionary(variable))
            {
                return;
            }

            var page = curPage as EditorTabViewModel;
            if (page != null)
            {
                var program = curPage.Component as ProgramModel;
                if (program != null && program.Project == variable.Project)
                {
                    ShowInEditor(variable);
                    return;
                }
            }

            ShowDictionary(variable);
        }

        /// <summary>
        /// A local variable's GroupName is used to look up its program. If no program is found, the
        /// variable is shown in the project dictionary instead.
        /// </summary>
        private void ShowLocalVariableInEditor(ComponentTabViewModel curPage, VariableModel variable)
        {
            var program = variable.Project.GetProgramEx(variable.GroupName);
            if (program == null)
            {
                ShowDictionary(variable);
                return;
            }

            if (curPage != null && curPage.Component.ComponentType == ComponentType.Graphic && curPage.Component.Project == variable.Project)
            {
                ShowInDictionary(curPage, variable);
                return;
            }

            if (curPage != null && curPage.Component.ComponentType == ComponentType.Program && curPage.Component.Project == variable.Project && ShowInEditorDictionary(variable))
            {
                return;
            }

            // The program's page is selected, or created when it does not exist yet.
            curPage = FindProgramPage(program);
            if (curPage == null)
            {
                curPage = AddProgramEditorPage(program, true);

                // DoEvents lets queued window messages run after the new page is added and before
                // the variable is shown in it.
                System.Windows.Forms.Application.DoEvents();
            }
            else
            {
                SelectedPage = curPage;
            }

            if (curPage == null)
            {
                ShowDictionary(variable);
            }
            else
            {
                ShowInEditor(variable);
            }
        }

        /// <summary>
        /// Falls back to the project dictionary page only when the auxiliary dictionary reports
        /// that it did not handle the variable.
        /// </summary>
        private void ShowInEditor(VariableModel variable)
        {
            if (ShowInEditorDictionary(variable))
            {
                return;
            }

            ShowDictionary(variable);
        }

        /// <summary>
        /// Opens the project's dictionary page, reusing and selecting an existing page or adding a
        /// new one, and then selects the variable in it.
        /// </summary>
        private void ShowDictionary(VariableModel variable)
        {
            var page = FindDictionaryEditorPage(variable.Project);
            if (page == null)
            {
                page = AddDictionaryEditorPage(variable.Project, true);
            }
            else
            {
                SelectedPage = page;
            }
            
            ShowInDictionary(page, variable);
        }

        /// <summary>
        /// Walks from the tab's view model to its TabItem, then to the WindowsFormsHost and then to
        /// the hosted DictionaryControl. If any link is missing, for example a tab whose container
        /// has not been generated, the variable is not selected.
        /// </summary>
        private void ShowInDictionary(ComponentTabViewModel page, VariableModel variable)
        {
            var container = tabcontrol.ItemContainerGenerator.ContainerFromItem(page) as TabItem;
            if (container != null)
            {
                var editorHost = container.Content as WindowsFormsHost;
                if (editorHost != null)
                {
                    var dictionaryControl = editorHost.Child as DictionaryControl;
                    if (dictionaryControl != null)
                    {
                        dictionaryControl.SelectVariable(variable);
                    }
                }
            }
        }

        /// <summary>
        /// Selects the variable in the auxiliary dictionary and always returns true, and callers
        /// treat true as handled.
        /// </summary>
        private bool ShowInEditorDictionary(VariableModel variable)
        {
            this.auxiliaries.Dictionary.SelectVariable(variable);
            return true;
        }

        /// <summary>
        /// The item to reopen is at index 3 of the event parameters, so shorter arrays and null
        /// items are ignored. A ProjectModel item stands for its global defines.
        /// </summary>
        private void OnProgrammingModelEventReopenProjectsItem(object[] parameters)
        {
            if (parameters.Length < 4) 
                return;

            var item = parameters[3];
            if (item == null)
                return;

            if (item is ProgramModel)
            {
                ReopenProgramItem(item as ProgramModel);
                return;
            }

            if (item is GraphicModel)
            {
                ReopenGraphicItem(item as GraphicModel);
                return;
            }

            if (item is ProjectModel)
            {
                ReopenGlobalDefines(item as ProjectModel);
                return;
            }
        }

        private void ReopenGlobalDefines(ProjectModel project)
        {
            var editor = FindGlobalDefinesEditor(project);
            if (editor == null)
            {
                return;
            }

            // The global defines are reloaded by opening a ProjectContainer named "GlobalDefines"
            // for the project in its existing editor. Nothing is done when no such editor is open.
            editor.OpenProgram(new ProjectContainer("GlobalDefines", project));
        }

        private void ReopenProgramItem(ProgramModel program)
        {
            var editor = FindProgramEditor(program);
            if (editor == null)
            {
                return;
            }

            editor.OpenProgram(program);
        }

        private void ReopenGraphicItem(GraphicModel graphic)
        {
            var editor = FindGraphicEditor(graphic);
            if (editor == null)
            {
                return;
            }

            editor.OpenProgram(graphic);
        }

        /// <summary>
        /// Needs at least four parameters, a non-null item at index 3 and a ProjectModel at index
        /// 2. The project is only checked here and is not otherwise used.
        /// </summary>
        private void OnProgrammingModelEventRefreshProjectsItemLayout(object[] parameters)
        {
            if (parameters.Length < 4) 
                return;

            var item = parameters[3];
            if (item == null)
                return;

            var project = parameters[2] as ProjectModel;
            if (project == null)
            {
                return;
            }

            var program = item as ProgramModel;
            if (program != null)
            {
                RefreshProgramItemLayout(program);
                return;
            }

            var graphic = item as GraphicModel;
            if (graphic != null)
            {
                RefreshGraphicItemLayout(graphic);
            }
        }

        /// <summary>
        /// Gives the program a layout taken from its open page when that page implements
        /// IStorableLayout. Otherwise the program gets a NotFoundLayout, which also covers the case
        /// where no page is open.
        /// </summary>
        private void RefreshProgramItemLayout(ProgramModel program)
        {
            var editor = FindProgramPage(program) as IStorableLayout;
            program.Layout = (editor == null) ? new NotFoundLayout() : new BaseStorableLayout(editor);
        }

        private void RefreshGraphicItemLayout(GraphicModel graphic)
        {
            var editor = FindGraphicPage(graphic) as IStorableLayout;
            graphic.Layout = (editor == null) ? new NotFoundLayout() : new BaseStorableLayout(editor);
        }

        /// <summary>
        /// Handles only events from ProgrammingWeakEventManager and returns true for them, even
        /// when the args carry no parameters. In that case null is passed on. Any other manager
        /// gets false.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(ProgrammingWeakEventManager))
            {
                object[] parameters = null;

                var args = e as ProgrammingEventArgs;
                if (args != null)
                {
                    parameters = args.Parameters;
                }

                this.OnProgrammingModelEvent(parameters);

                return true;
            }

            return false;
        }

    }
}
