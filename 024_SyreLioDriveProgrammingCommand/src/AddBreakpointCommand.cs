/*
 * Adds a breakpoint at the caret line of the active program to the selected project, and to a
 * running debug session when that session belongs to the project. CanExecute limits this to
 * debug-mode projects whose active program is open, at a caret line without a breakpoint. Execute
 * resolves the line through the image parser when the image file exists, falls back to the caret
 * line otherwise, and its finally block refreshes breakpoints and publishes UpdateToolModelUIEvent
 * on every exit.
 */
using System;
using SyreLio.Core.Programs;
using SyreLio.Core.UI.WPF;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.DriveProgramming.Model;
using SyreLio.Core.Base.Prism;
using SyreLio.Tools.Model;
using System.IO;
using SyreLio.ErrorProcessing;
using SyreLio.DriveProgramming.Debugger.SimpleIQDebugger;

namespace SyreLio.DriveProgramming.Command
{
    public class AddBreakpointCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            DriveProjectModel projectModel = null;
            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            try
            {
                // Minus one marks that no zero-based line has been chosen yet; later steps test
                // for it to fall back to the caret line.
                int bpLine = -1;
                uint offSet = 0;
                projectModel = toolModel.GetProjectModel(toolModel.ActiveEditorModel);

                if (projectModel != null)
                {
                    // Breakpoints are reinitialized before the count check, so the limit of five
                    // is tested against the project's current list; a sixth request shows the
                    // warning and adds nothing.
                    toolModel.ReInitializeBreakpoints(projectModel);
                    if (projectModel.Breakpoints != null && projectModel.Breakpoints.Count >= 5)
                    {
                        Core.UI.DynamicDialog.MessagePanel.ShowWarningMessagePanel(Properties.Resources.BreakpointOverLimit, Properties.Resources.BreakpointOverLimitMsg, System.Windows.Forms.MessageBoxButtons.OK);
                        return;
                    }
                    if (toolModel.DebugModel != null)
                    {
                        int editorLineNumber = DriveProgrammingUtils.GetCurrentEditorCurrentLineNumber(toolModel);
                        if (editorLineNumber < 1)
                        {
                            return;
                        }

                        string imgPath = DriveProgrammingUtils.GetImagePath(toolModel.SelectedProject, toolModel.ActiveTarget);
                        // Without the image file there is no parser to consult, so the raw
                        // one-based caret line is stored and no live breakpoint is set.
                        if (!System.IO.File.Exists(imgPath))
                        {
                            projectModel.AddBreakpoint(projectModel.ActiveProgramPath, editorLineNumber);
                            return;
                        }

                        SimpleIQImageParser parser = null;
                        SingleAxisTargetModel target = toolModel.ActiveTarget as SingleAxisTargetModel;
                        if (target != null)
                        {
                            // When no parser exists for the target's firmware version, symbols are
                            // loaded from the image file and the lookup is repeated.
                            parser = projectModel.GetParser(target.FirmwareVersion);
                            if (parser == null && toolModel.ActiveTarget != null)
                            {
                                projectModel.LoadSymbols(imgPath, target.FirmwareVersion);
                                parser = projectModel.GetParser(target.FirmwareVersion);
                            }

                            // The parser is asked for the next valid location from the zero-based
                            // caret line; if it reports none, nothing is added. A null parser
                            // skips this check.
                            if (parser != null && !parser.ImgGetNextValidBP(editorLineNumber - 1, ref bpLine, ref offSet))
                            {
                                return;
                            }
                            // When the parser left bpLine unchanged, the editor line is used
                            // instead, converted to the same zero-based convention.
                            if (bpLine == -1)
                            {
                                bpLine = editorLineNumber - 1;
                            }
                            // The live debugger gets the breakpoint only for a connected target, a
                            // session whose status is not NONE, and a selected project that is
                            // both active and the session's project.
                            if (toolModel.ActiveTarget != null && toolModel.ActiveTarget.Connected && toolModel.DebugModel.DebuggerStatus != DebuggerStatuses.NONE && toolModel.SelectedIsActive() && toolModel.IsDebugModelProjectSameAsActiveProject)
                            {
                                toolModel.DebugModel.AddBreakpoint(bpLine);
                            }
                        }

                    }

                    // Reached without a line when DebugModel is null or the target is not a
                    // SingleAxisTargetModel.
                    if (bpLine == -1)
                    {
                        bpLine = DriveProgrammingUtils.GetCurrentEditorCurrentLineNumber(toolModel) - 1;
                    }
                    // bpLine is zero-based (from the parser or the caret), so one is added for the
                    // project's one-based list; for example, parser line 11 is stored as line 12.
                    projectModel.AddBreakpoint(toolModel.SelectedProject.ActiveProgramPath, bpLine + 1);
                }
            }
            finally
            {
                // Runs after every return above, including the limit warning; projectModel may
                // still be null here.
                toolModel.RefreshBreakpoints(projectModel);
                Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(toolModel);
            }
        }

        public override bool CanExecute(object parameter)
        {
            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            if ((toolModel == null) || (toolModel.SelectedProject == null) || (toolModel.SelectedProject.Mode == CompilationMode.RELEASE) ||
                 (String.IsNullOrEmpty(toolModel.SelectedProject.ActiveProgramPath)))
            {
                return false;
            }
            if (toolModel.ActiveEditorModel == null)
            {
                return false;
            }
            if (toolModel.ActiveEditorModel.FilePath != toolModel.SelectedProject.ActiveProgramPath)
            {
                return false;
            }
            int editorLineNumber = DriveProgrammingUtils.GetCurrentEditorCurrentLineNumber(toolModel);
            // A caret line that already holds a breakpoint disables the command, so the same line
            // is not added twice.
            if ((editorLineNumber < 1) || toolModel.SelectedProject.IsBreakpointOnLine(editorLineNumber))
            {
                return false;
            }
            SingleAxisTargetModel target = toolModel.ActiveTarget as SingleAxisTargetModel;
            if ((target != null) && (target.DataLoadOn))
            {
                return false;
            }
            return true;
        }
    }
}
