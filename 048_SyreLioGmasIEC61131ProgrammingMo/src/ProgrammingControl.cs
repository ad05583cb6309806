/*
 * Receives window messages raised for projects, turns each message number into a project id and a
 * database-or-middleware flag, and dispatches the wParam event code and lParam argument to
 * handlers. Middleware handlers refresh status, breakpoints and load progress on the ProjectModel.
 * Database handlers re-parse function blocks, enums or dependencies and fire ProgrammingModel
 * events. Replacing ProgrammingModel runs the virtual uninitialize hook on the old model before
 * the initialize hook on the new one. LoadPercent and LoadComplete are shared by the progress and
 * load-complete handlers, so percentages print in steps and 100 prints once.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Model.Options;
using SyreLio.GmasIEC61131Programming.Model.Properties;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public class ProgrammingControl : Control, IProgrammingModelPresenter
    {
        private ProgrammingModel programmingModel;

        public ProgrammingControl(ProgrammingModel model)
        {
            ProgrammingModel = model;
        }

        public ProgrammingModel ProgrammingModel
        {
            get 
            {
                return programmingModel; 
            }
            set
            {
                // The old model is read before the field changes, so its hook runs while it is
                // still attached; assigning the same model again runs both hooks again.
                var model = ProgrammingModel;
                if (model != null) UninitializePresenter(model);
                programmingModel = value;
                if (value != null) InitializePresenter(value);
            }
        }

        public virtual void InitializePresenter(ProgrammingModel pm)
        {
        }

        public virtual void UninitializePresenter(ProgrammingModel pm)
        {
        }

        protected override void WndProc(ref Message msg)
        {
            // Only message numbers above 16384 are treated as project events, and every message
            // still reaches base.WndProc afterwards. ProgrammingModel must be set by then, since
            // it is used here without a null check.
            if (msg.Msg > 16384)
            {
                var isdatabase = false;
                var id = ProjectModel.GetProjectID((uint)msg.Msg, out isdatabase);
                // Messages for projects the model does not hold are passed on without handling.
                if (ProgrammingModel.ContainsProject(id))
                {
                    var project = ProgrammingModel.GetProjectByID(id);
                    if (isdatabase)
                        DatabaseEventProcessing(project, (uint)msg.WParam.ToInt64(), (uint)msg.LParam.ToInt64());
                    else
                        MiddlewareEventProcessing(project, (uint)msg.WParam.ToInt64(), (uint)msg.LParam.ToInt64());
                }
            }
            base.WndProc(ref msg);
        }

        private void MiddlewareEventProcessing(ProjectModel project, uint wParam, uint lParam)
        {
            switch (wParam)
            {
                case MW.K5MWEV_STATUS: MiddlewareEventStatus(project); break;
                case MW.K5MWEV_CHANGE: MiddlewareEventChange(project, lParam); break;
                case MW.K5MWEV_PROGRESS: MiddlewareEventLoadProgress(project, lParam); break;
                case MW.K5MWEV_TIMING: MiddlewareEventTiming(project); break;
                case MW.K5MWEV_LOADCOMPLETE: MiddlewareEventLoadComplete(project); break;
                case MW.K5MWEV_POLL: MiddlewareEventPolling(project); break;
            }
        }

        private void MiddlewareEventStatus(ProjectModel project)
        {
            if (project == null) return;
            // Status is refreshed first, so the printed text and the checks below read the new
            // communication and application codes.
            project.RefreshProjectStatus();
            var status = String.Format("{0}: {1}", Resources.Model_Project_Status, project.ParseStatus());
            project.Print(status);
            ProgrammingModel.FireOutputMessage(status);
            if (project.ComStatus == (uint)K5Constants.CommunicationLinkStatus.CNX_OK)
            {
                // At a breakpoint only the stepping event fires, with argument 0, and the general
                // status event is skipped.
                if (project.AppStatus == (uint)K5Constants.Application.APP_IN_BREAKPOINT)
                {
                    project.FireProjectStatusEventSteppingEx(0);
                    return;
                }
                // A suspension right after a step command shows the out-of-bounds step message
                // before the usual status event.
                if (project.AppStatus == (uint)K5Constants.Application.APP_SUSPENDED && 
                    project.LastExecutedCommandIsStep())
                {
                    ProgrammingModel.FireRuntimeOutputMessage(Resources.Model_Step_beyond_the_boundaries_of_the_program_code);
                }
                project.FireProjectStatusEvent();
            }
            else if (project.ComStatus == (uint)K5Constants.CommunicationLinkStatus.CNX_ERROR)
            {
                project.FireProjectStatusEvent();
                // On a link error with a live connection, pending window messages are processed,
                // debugging is switched off through the model, and the project disconnects without
                // its breakpoints.
                if (project.IsProjectConnected)
                {
                    Application.DoEvents();
                    ProgrammingModel.FireEnableDebuggingProject(false);
                    project.DisconnectProjectWithoutBreakpoints();
                }
            }
            else project.FireProjectStatusEvent();
        }

        private void MiddlewareEventChange(ProjectModel project, uint id)
        {
            if (project == null) return;
            // The breakpoint range starts at FirstLoopID, so FirstLoopID itself reaches the
            // call-stack branch only when BreakpointsNumber is 0. Example: FirstLoopID 100 with
            // BreakpointsNumber 3 makes ids 100 to 102 breakpoints.
            if (IsBreakpointEventID(project, id)) MiddlewareEventBreakpoint(project, id);
            else if (IsCallStackEventID(project, id)) MiddlewareEventCallStack(project, id);
        }

        private Boolean IsBreakpointEventID(ProjectModel project, uint id)
        {
            return id >= project.FirstLoopID && id < project.FirstLoopID + project.BreakpointsNumber;
        }

        private Boolean IsCallStackEventID(ProjectModel project, uint id)
        {
            return id == project.FirstLoopID;
        }

        private void MiddlewareEventBreakpoint(ProjectModel project, uint id)
        {
            var bname = project.GetIDString(id);
            // Three modes decide the reaction: during forced disconnection and bulk activation
            // events are only printed and counted, while a normal change adds or removes the
            // breakpoint by its name.
            if (project.IsForcedToDisconnect)
            {
                project.Print(String.Format("{0} N{1} [{2}]", Resources.Model_Deactivation_Breakpoint, id, bname));
                // When the counter returns true, a message that all breakpoints were deactivated
                // is fired across threads.
                if (project.BreakpointsEventCounterIncrement())
                {
                    ProgrammingModel.FireProgrammingModelEventCrossThread(
                        ProgrammingModelEventType.RuntimeOutputMessage, 
                        Resources.Model_All_Breakpoints_was_deactivated, false);
                }
            }
            else if (project.IsBreakpointsActivation)
            {
                project.Print(String.Format("{0} N{1} [{2}]", Resources.Model_Activation_Breakpoint, id, bname));
                // When the counter returns true, the project's activation state is reset.
                if (project.BreakpointsEventCounterIncrement()) project.ResetBreakpointsActivation();
            }
            else
            {
                project.Print(String.Format("{0} N{1} [{2}]", Resources.Model_Breakpoint, id, bname));
                // An id whose name string is empty is removed, and one with a name is added under
                // that name, each firing its event.
                if (String.IsNullOrEmpty(bname)) project.RemBreakpointAndFireEvent(id);
                else project.AddBreakpointAndFireEvent(id, bname);
            }
        }

        private void MiddlewareEventCallStack(ProjectModel project, uint id)
        {
        }

        private void MiddlewareEventPolling(ProjectModel project)
        {
        }

        private void MiddlewareEventTiming(ProjectModel project)
        {
        }

        private void MiddlewareEventLoadComplete(ProjectModel project)
        {
            if (project == null) return;
            // Prints 100 percent only if the progress events did not already, and resets the
            // progress state before the status event fires.
            PrintLoad100Percent();
            project.AppStatus = 12;
            project.FireProjectStatusEvent();
        }

        private void MiddlewareEventLoadProgress(ProjectModel project, uint percent)
        {
            if (project == null) return;
            PrintLoadPercent(percent);
        }

        /// <summary>
        /// Loaded
        /// </summary>
        protected Boolean LoadComplete { get; set; }

        /// <summary>
        /// Load Precent
        /// </summary>
        protected uint LoadPercent { get; set; }

        private void PrintLoadPercent(uint percent)
        {
            // Steps smaller than 5 percent are skipped. Example: with 40 stored, 43 gives 3 and
            // nothing prints, while 45 prints and becomes the stored value. Because the
            // subtraction is unsigned, a percent below the stored one wraps to a large number and
            // is printed.
            if (percent == LoadPercent || (percent - LoadPercent) < 5) return;
            LoadPercent = percent;
            // Reaching exactly 100 here marks the load done, so PrintLoad100Percent does not print
            // 100 a second time.
            LoadComplete = LoadPercent == 100;
            ProgrammingModel.FireProgrammingModelEventCrossThread(
                ProgrammingModelEventType.BuildOutputMessage, 
                String.Format(Resources.Model_Application_loaded_by, LoadPercent), false);
        }

        private void PrintLoad100Percent()
        {
            if (!LoadComplete)
                ProgrammingModel.FireProgrammingModelEventCrossThread(
                    ProgrammingModelEventType.BuildOutputMessage, 
                    String.Format(Resources.Model_Application_loaded_by, 100), false);
            // Reset on every completion so the next load counts up from 0 again.
            LoadComplete = false;
            LoadPercent = 0;
        }

        /// <summary>
        /// Parses up status codes to string
        /// </summary>
        public static string ParseStatus(uint comStatus, uint appStatus, bool showNum = true)
        {
            // With showNum each status text is followed by its raw code in square brackets;
            // without it only the texts appear.
            return !showNum ? 
                String.Format("{0}: {1}, {2}: {3}", 
                Resources.Model_Communication_Status, ParseComStatus(comStatus), 
                Resources.Model_Application_Status, ParseAppStatus(appStatus)) : 
                String.Format("{0}: {1} [{2}], {3}: {4} [{5}]",
                Resources.Model_Communication_Status, ParseComStatus(comStatus), comStatus, 
                Resources.Model_Application_Status, ParseAppStatus(appStatus), appStatus);
        }
            
        /// <summary>
        /// Parses up communication status codes to string
        /// </summary>
        public static string ParseComStatus(uint comStatus)
        {
            // Codes without a matching case fall back to their decimal number in the invariant
            // culture.
            string str = comStatus.ToString(CultureInfo.InvariantCulture);
            switch (comStatus)
            {
                case MW.K5MWSTAT_CNXOK: str = Resources.ComStatus_OK; break;
                case MW.K5MWSTAT_CNXINVALID: str = Resources.ComStatus_Invalid; break;
                case MW.K5MWSTAT_CNXNOAPP: str = Resources.ComStatus_NoApp; break;
                case MW.K5MWSTAT_CNXOTHERAPP: str = Resources.ComStatus_OtherApp; break;
                case MW.K5MWSTAT_CNXCOMMERROR: str = Resources.ComStatus_Error; break;
                case MW.K5MWSTAT_CNXLOGON: str = Resources.ComStatus_LogOn; break;
                case MW.K5MWSTAT_CNXLOGOFF: str = Resources.ComStatus_LogOff; break;
            }
            return str;
        }
    
        /// <summary>
        /// Parses up application status codes to string
        /// </summary>
        public static string ParseAppStatus(uint appStatus)
        {
            // Unknown application codes fall back to their decimal number in the same way.
            string str = appStatus.ToString(CultureInfo.InvariantCulture);
            switch (appStatus)
            {
                case MW.K5MWSTAT_APPRUN: str = Resources.AppStatus_Run; break;
                case MW.K5MWSTAT_APPSTOP: str = Resources.AppStatus_Stop; break;
                case (uint)K5Constants.Application.APP_LOADED: str = Resources.AppStatus_Loaded; break;
                case MW.K5MWSTAT_APPSTEPPING: str = Resources.AppStatus_Break; break;
                case MW.K5MWSTAT_APPSFCBREAK: str = Resources.AppStatus_SFCBreak; break;
                case MW.K5MWSTAT_APPERROR: str = Resources.AppStatus_Error; break;
                case MW.K5MWSTAT_APPINVALID: str = Resources.AppStatus_Invalid; break;
            }
            return str;
        }

        private void DatabaseEventProcessing(ProjectModel project, uint wParam, uint lParam)
        {
            // Event codes are grouped into program, data type, variable and library changes; any
            // other code is ignored, and lParam is passed on unchanged.
            switch (wParam)
            {
                case 131073:
                case 131074:
                case 131075:
                case 131076:
                case 131077:
                case 131078:
                case 131080:
                case 131082:
                    FireProgramsEvent(project, wParam, lParam);
                    break;
                case 327681:
                case 327683:
                case 327684:
                case 327687:
                    FireDataTypeUpdateOnTree(project, wParam, lParam);
                    break;
                case 458753:
                case 458754:
                case 458755:
                case 524289:
                    FireVariablesEvent(project, wParam, lParam);
                    break;
                case 2147483660:
                    FireLibrariesEvent(project);
                    break;
            }
        }

        private void FireLibrariesEvent(ProjectModel project)
        {
            // Dependencies are re-parsed against all projects of the model before function blocks
            // and enums, and the libraries event fires even when the project is null.
            if (ProgrammingModel == null) return;
            if (project != null)
            {
                project.ParseDependencies(ProgrammingModel.Projects, false);
                project.ParseFunctionBlocksAndEnums();
            }
            ProgrammingModel.FireLibrariesEvent();
        }

        private void FireVariablesEvent(ProjectModel project, uint wParam, uint lParam)
        {
            if (ProgrammingModel == null) return;
            // Profiles are refreshed for every variable event, before any of the early returns
            // below.
            ProgrammingModel.FireRefreshProfiles();
            if (project != null && wParam == 458754)
            {
                var avar = project.FindVariableByID(lParam);
                // For code 458754, the variable is renamed inside files only when the id resolves
                // to a variable and the RenameVarInFiles option is on.
                if (avar != null && GdiOptions.RenameVarInFiles) avar.RenameVariableInFiles(ProgrammingModel);
            }
            // For these codes the handler returns when no program owns the variable id (458753,
            // 524289) or the parameter id (458755), so neither the re-parse nor the programs event
            // follows.
            if (project != null && 
                (wParam == 458753 || wParam == 524289))
            {
                if (project.FindProgramByVarID(lParam) == null) return;
            }
            if (project != null && wParam == 458755)
            {
                if (project.FindProgramByParamID(lParam) == null) return;
            }
            // This point is reached only with an owning program or a null project; with a null
            // project no lookup runs and the programs event still fires.
            if (project != null) project.ParseFunctionBlocksAndEnums();
            ProgrammingModel.FireProgramsEvent(wParam, lParam);
        }

        private void FireProgramsEvent(ProjectModel project, uint wParam, uint lParam)
        {
            if (ProgrammingModel == null) return;
            if (project != null)
            {
                // The re-parse runs before the programs event is fired.
                project.ParseFunctionBlocksAndEnums();
            }
            ProgrammingModel.FireProgramsEvent(wParam, lParam);
        }

        private void FireDataTypeUpdateOnTree(ProjectModel project, uint wParam, uint lParam)
        {
            if (ProgrammingModel == null || project == null) return;
            // The tree event kind depends on HasStructuresEx. It is fired across threads with the
            // project as its argument, before code 327687 is examined.
            ProgrammingModel.FireProgrammingModelEventCrossThread(
                project.HasStructuresEx ? 
                    ProgrammingModelEventType.StructuresUpdateOnTree :
                    ProgrammingModelEventType.FunctionBlockUpdateOnTree, project, true);
            // For 327687, lParam is looked up as a type id; after a re-parse, its owning program's
            // change is fired as a programs event with code 131082 and that program's id. When no
            // program owns the type, nothing more happens.
            if (wParam == 327687)
            {
                var prog = project.FindProgramByTypeID(lParam);
                if (prog == null) return;
                project.ParseFunctionBlocksAndEnums();
                ProgrammingModel.FireProgramsEvent(131082, prog.ProgramID);
            }
        }
    }
}
