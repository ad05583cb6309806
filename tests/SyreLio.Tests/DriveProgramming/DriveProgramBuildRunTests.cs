using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DriveStandIn;
using SyreLio.Activity.Action;
using SyreLio.Activity.Model;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Controller.Action;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Programs;
using SyreLio.DriveProgramming.Command;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Model.DeviceTree;
using SyreLio.DriveProgramming.Model.SolutionTree;
using SyreLio.DriveProgramming.ViewModel;
using SyreLio.Main.Model;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Ribbons.ViewModel.RibbonTabs;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Workspace.Action;
using SyreLio.Workspace.Action.ErrorHandling;
using Xunit;

namespace SyreLio.Tests.DriveProgramming
{
    /// <summary>
    /// The Build/Run tab of the drive programming toolset on a project of the new-project dialog's
    /// model, linked to a drive of the stand-in that is picked in the device tree. The tool's view
    /// (WPF) is followed through its view model, made as the view makes it, handed the tool before
    /// the toolset view activates the tool.
    /// </summary>
    public class DriveProgramBuildRunTests
    {
        static DriveProgrammingViewModel _view;

        /// <summary>
        /// The drive, without a program, tells -2 (power auto phasing), from which Build starts and
        /// asks nothing; the status register's program bit shows the run when the program reads it.
        /// </summary>
        [Fact]
        public void APickedDriveBuildsItsProjectOnceAndRunsIt()
        {
            OnAPickedDrive((tool, tab, drive, project) =>
            {
                File.WriteAllLines(project.ActiveProgramPath, new[] { "int count", "count = = 5" });
                Assert.True(tab.BuildCommand.CanExecute(null));
                var states = Build(tool, tab);
                Assert.Contains(BuildStates.CompilingError, states);
                Assert.DoesNotContain(BuildStates.Downloading, states);
                Assert.True(tool.IsCompilationNeeded(project, drive));
                Assert.Equal("-2", StandInDrive.Read(drive, "PS"));

                File.WriteAllLines(project.ActiveProgramPath, new[] { "int count", "count = 5" });
                states = Build(tool, tab);
                Assert.Single(states, BuildStates.Downloading);
                Assert.Contains(BuildStates.DownloadingFinished, states);
                Assert.False(tool.IsCompilationNeeded(project, drive));
                Assert.Equal("0", StandInDrive.Read(drive, "PS"));

                Assert.True(tab.StartRunningCommand.CanExecute(null));
                tab.StartRunningCommand.Execute(null);
                // The status register's program bit, as the start's reading of it brings it.
                Assert.True(SpinWait.SpinUntil(() => drive.CurrentStatus.ProgramStatus == ProgramStatus.Running, TimeSpan.FromSeconds(15)));
                Assert.False(tab.StartRunningCommand.CanExecute(null));

                tab.StopProgramOrDebuggingCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => drive.CurrentStatus.ProgramStatus == ProgramStatus.Stopped, TimeSpan.FromSeconds(15)));
                Assert.Equal("0", StandInDrive.Read(drive, "PS"));
                Assert.True(tab.StartRunningCommand.CanExecute(null));
                Assert.True(tab.BuildCommand.CanExecute(null));
            });
        }

        /// <summary>
        /// After a good build, a line changed in the program's editor and saved from the Edit tab
        /// makes the project need a compile: the drive's program no longer is its source's.
        /// </summary>
        [Fact]
        public void AnEditSavedFromTheEditTabNeedsACompile()
        {
            OnAPickedDrive((tool, tab, drive, project) =>
            {
                File.WriteAllLines(project.ActiveProgramPath, new[] { "int count", "count = 5" });
                Assert.Single(Build(tool, tab), BuildStates.Downloading);
                Assert.False(tool.IsCompilationNeeded(project, drive));
                Assert.True(tool.CheckDriveProgramCorrespondToSourceCode());

                var edit = EditTab(tool);
                // As the editor's tab on top hands its model to the tool, and the edited text to its model.
                var editor = tool.ProgramTabsModel.AddFile(project.ActiveProgramPath);
                tool.OnSelectedTabChanged(editor);
                editor.EditorContent = "int count\r\ncount = 6\r\n";
                Assert.True(edit.SaveFileCommand.CanExecute(null));
                edit.SaveFileCommand.Execute(null);
                Assert.Equal("count = 6", File.ReadAllLines(project.ActiveProgramPath)[1]);
                Assert.True(tool.IsCompilationNeeded(project, drive));
                Assert.False(tool.CheckDriveProgramCorrespondToSourceCode());
            });
        }

        /// <summary>
        /// The project removed from the Edit tab leaves the solution, and its drive is linked to it
        /// no more.
        /// </summary>
        [Fact]
        public void AProjectRemovedFromTheEditTabLeavesNoDriveLinkedToIt()
        {
            OnAPickedDrive((tool, tab, drive, project) =>
            {
                var edit = EditTab(tool);
                Assert.True(edit.RemoveProjectCommand.CanExecute(null));
                edit.RemoveProjectCommand.Execute(null);
                Assert.Null(tool.Solution.GetProjectByName(project.ProjectName));
                Assert.DoesNotContain(tool.UserProgramModel.TargetProjectRelationships.Values, link => link.Project != null && link.Project.ProjectName == project.ProjectName);
            }, "Reel");
        }

        /// <summary>
        /// The Edit tab of the tool, handed the tool as the ribbon container hands it when it shows.
        /// </summary>
        static DriveProgrammingEditRibbonViewModel EditTab(DriveUPtoolModel tool)
        {
            var edit = RibbonExRepository.Instance.GetRibbonsByToolID(tool.ID).OfType<DriveProgrammingEditRibbonViewModel>().Single();
            ((IToolRibbonTab)edit).ToolModel = tool;
            return edit;
        }

        /// <summary>
        /// A breakpoint set from the tab on a line of the program built to the drive: debugging halts
        /// on it, Step Over goes to the next line, Stop ends the session.
        /// </summary>
        [Fact]
        public void DebuggingHaltsOnTheBreakpointAndStepsOverToTheNextLine()
        {
            OnAPickedDrive((tool, tab, drive, project) =>
            {
                BuildWithABreakpointOnLine4(tool, tab, project);

                Assert.True(tab.StartDebuggingCommand.CanExecute(null));
                tab.StartDebuggingCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => tool.DebugModel.CurrentLine == 4, TimeSpan.FromSeconds(30)));
                Assert.Equal(DebuggerStatuses.Stepover, tool.DebugModel.DebuggerStatus);

                Assert.True(tab.StepOverCommand.CanExecute(null));
                tab.StepOverCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => tool.DebugModel.CurrentLine == 5, TimeSpan.FromSeconds(10)));

                tab.StopProgramOrDebuggingCommand.Execute(null);
                Assert.False(tool.DebugModel.IsRunning());
                Assert.Equal("0", StandInDrive.Read(drive, "PS"));
            }, "Winder", CompilationMode.Debug);
        }

        /// <summary>
        /// Run to Cursor pressed on line 4 of a program built to the drive, after a debug session on
        /// it was stopped: the session it starts halts on that line, not on the next one.
        /// </summary>
        [Fact]
        public void RunToCursorAfterAStoppedSessionHaltsOnTheCursorLine()
        {
            OnAPickedDrive((tool, tab, drive, project) =>
            {
                File.WriteAllLines(project.ActiveProgramPath, new[] { "##Spool", "int turns", "turns = 1", "turns = turns + 1", "turns = turns * 2", "turns = 0", "return" });
                project.EntryPoint = "Spool";
                Assert.Single(Build(tool, tab), BuildStates.Downloading);
                tab.StartDebuggingCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => tool.DebugModel.IsRunning(), TimeSpan.FromSeconds(30)));
                tab.StopProgramOrDebuggingCommand.Execute(null);
                Assert.Equal(DebuggerStatuses.NotRunning, tool.DebugModel.DebuggerStatus);

                // As the editor's tab on top and its caret on line 4 hand them to the tool.
                tool.OnSelectedTabChanged(tool.ProgramTabsModel.AddFile(project.ActiveProgramPath));
                tool.CurrentEditorLine = 4;
                Assert.True(tab.RunToCursorCommand.CanExecute(null));
                tab.RunToCursorCommand.Execute(null);
                tool.CurrentEditorLine = -1;
                Assert.True(SpinWait.SpinUntil(() => tool.DebugModel.CurrentLine > 0, TimeSpan.FromSeconds(30)));
                Assert.Equal(4, tool.DebugModel.CurrentLine);

                tab.StopProgramOrDebuggingCommand.Execute(null);
                Assert.False(tool.DebugModel.IsRunning());
            }, "Runner", CompilationMode.Debug);
        }

        /// <summary>
        /// A program from its label Spool built to the drive, and a breakpoint set from the tab on its
        /// line 4.
        /// </summary>
        static void BuildWithABreakpointOnLine4(DriveUPtoolModel tool, DriveProgrammingBuildRunRibbonViewModel tab, DriveProjectModel project)
        {
            File.WriteAllLines(project.ActiveProgramPath, new[] { "##Spool", "int turns", "turns = 1", "turns = turns + 1", "turns = turns * 2", "turns = 0", "return" });
            // As the entry point item sets it once its list closes on the label.
            project.EntryPoint = "Spool";
            Assert.Single(Build(tool, tab), BuildStates.Downloading);
            // As the editor's tab on top and a click in its margin on line 4 hand them to the tool.
            tool.OnSelectedTabChanged(tool.ProgramTabsModel.AddFile(project.ActiveProgramPath));
            tool.CurrentEditorLine = 4;
            Assert.True(tab.SetBreakpointCommand.CanExecute(null));
            tab.SetBreakpointCommand.Execute(null);
            tool.CurrentEditorLine = -1;
            Assert.Equal(4, project.Breakpoints.Single().Line);
        }

        /// <summary>
        /// Start Debugging pressed right after a run is stopped, while the status register reading
        /// still holds the run: the session halts on its breakpoint and stays there past the next
        /// reading, which sees a halted program as a running one.
        /// </summary>
        [Fact]
        public void DebuggingStartedRightAfterAStoppedRunStaysOnItsBreakpointPastTheNextReading()
        {
            OnAPickedDrive((tool, tab, drive, project) =>
            {
                BuildWithABreakpointOnLine4(tool, tab, project);

                tab.StartRunningCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => drive.CurrentStatus.ProgramStatus == ProgramStatus.Running, TimeSpan.FromSeconds(15)));
                tab.StopProgramOrDebuggingCommand.Execute(null);
                Assert.True(tab.StartDebuggingCommand.CanExecute(null));
                tab.StartDebuggingCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => tool.DebugModel.CurrentLine == 4, TimeSpan.FromSeconds(30)));

                // A reading past the halt: the one that brings the motor switched on in the status register.
                var read = new ManualResetEventSlim();
                System.ComponentModel.PropertyChangedEventHandler seen = (sender, e) =>
                {
                    if (e.PropertyName == "StatusRegister" && (drive.CurrentStatus.StatusRegister & 1 << 4) != 0) read.Set();
                };
                drive.PropertyChanged += seen;
                try
                {
                    StandInDrive.Read(drive, "MO=1");
                    Assert.True(read.Wait(TimeSpan.FromSeconds(30)));
                }
                finally { drive.PropertyChanged -= seen; }
                Assert.Equal(ProgramStatus.Running, drive.CurrentStatus.ProgramStatus);
                Assert.True(tool.DebugModel.IsRunning());
                Assert.Equal(DebuggerStatuses.Stepover, tool.DebugModel.DebuggerStatus);
                Assert.Equal("4", StandInDrive.Read(drive, "PS"));

                tab.StopProgramOrDebuggingCommand.Execute(null);
                Assert.False(tool.DebugModel.IsRunning());
                StandInDrive.Read(drive, "MO=0");
            }, "Reeler", CompilationMode.Debug);
        }

        /// <summary>
        /// Runs the tab's Build and returns the build machine's states until it is idle again.
        /// </summary>
        internal static List<BuildStates> Build(DriveUPtoolModel tool, DriveProgrammingBuildRunRibbonViewModel tab)
        {
            var states = new List<BuildStates>();
            var idle = new ManualResetEventSlim();
            StateMachine<SmPayload, BuildStates>.StateChange follow = (from, to, name) =>
            {
                lock (states) states.Add(to);
                if (to == BuildStates.Idle) idle.Set();
            };
            tool.BuildSM.OnStateChanged += follow;
            try
            {
                tab.BuildCommand.Execute(null);
                Assert.True(idle.Wait(TimeSpan.FromMinutes(1)));
                lock (states) return new List<BuildStates>(states);
            }
            finally { tool.BuildSM.OnStateChanged -= follow; }
        }

        /// <summary>
        /// The drive programming toolset current, and a drive of a workspace opened as the start
        /// opens one, connected to the stand-in; a project made with the new-project dialog's model,
        /// linked to the drive as the link item links it, and the drive picked in the device tree.
        /// The tool, its view and its solution live on from test to test, as in the program.
        /// </summary>
        internal static void OnAPickedDrive(Action<DriveUPtoolModel, DriveProgrammingBuildRunRibbonViewModel, SingleAxisTargetModel, DriveProjectModel> test, string name = "Spooler", CompilationMode mode = CompilationMode.Release)
        {
            Definitions.Load();
            // The start reads the status registers of the drives that connect after it.
            SRReading.GetInstance();
            string folder = Path.Combine(Path.GetTempPath(), "drive-build-run-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var workspace = MainModel.Instance.Workspace;
            using (var listener = new DriveListener(0, "1"))
            {
                var activity = ActivityModelRepository.Instance[typeof(DriveProgrammingActivityModel)];
                if (activity.CurrentToolset == null)
                    activity.CurrentToolset = activity.GetToolsets()[0];
                ActionsRepository.Instance.GetIAction(typeof(DriveProgrammingSelectionAction)).Execute();
                IToolsetModel toolset = MainModel.Instance.CurrentActivity.CurrentToolset;
                var tool = (DriveUPtoolModel)toolset.MainTool;
                var devices = (DeviceTreeModel)toolset.TreeModels[0];
                // As the toolset view does: the tool's view (made once, as the tool) gets the trees
                // and the tool, which it hands to its view model, and then the tool is activated.
                devices.ToolModel = tool;
                ((SolutionTreeModel)toolset.TreeModels[1]).ToolModel = tool;
                if (_view == null || _view.ToolModel != tool)
                {
                    _view = new DriveProgrammingViewModel();
                    _view.WatchViewModel = new WatchViewModel(_view);
                    _view.ToolModel = tool;
                }
                toolset.ActivateTool(tool);
                var tab = RibbonExRepository.Instance.GetRibbonsByToolID(tool.ID).OfType<DriveProgrammingBuildRunRibbonViewModel>().Single();
                ((IToolRibbonTab)tab).ToolModel = tool;
                try
                {
                    workspace.RemoveAllTargets();
                    workspace.Path = Path.Combine(folder, "New.GallerexWS");
                    ActionsRepository.Instance.GetIAction(typeof(CreateGoldDriveTargetAction)).Execute();
                    ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceAction)).Execute();
                    workspace.RemoveAllTargets();
                    workspace.PathToLoad = workspace.Path;
                    ActionsRepository.Instance.GetIAction(typeof(LoadWorkspaceAction)).Execute();
                    var drive = StandInDrive.Connect(workspace.Targets.OfType<SingleAxisTargetModel>().Single(), listener);
                    // The connect action's last step: the drive tells it is connected.
                    drive.InvokeCommunicationEvent(new SyreLio.Communication.Base.CommunicationEventArgs(SyreLio.Communication.Base.CommunicationEventType.Connect));
                    var dialog = (NewProjectViewModel)ClassFactory.Instance.GetObject("NewProjectViewModel");
                    dialog.Location = folder;
                    dialog.CreateFolder = true;
                    dialog.CreateEmptyProgram = true;
                    dialog.CompilationMode = mode;
                    dialog.ProjectName = name;
                    ((System.Windows.Input.ICommand)dialog.cmdCreate).Execute(null);
                    var project = NewProjectCommand.CreateNewProject(tool, dialog);
                    tool.UserProgramModel.LinkProjectToTarget(drive.Name, project.GetLink());

                    // As the WPF tree's click does: the node's model is marked selected.
                    devices.GetTreeNode(drive).Selected = true;
                    Assert.Same(drive, tool.ActiveTarget);
                    Assert.Same(project, tool.ActiveProject);
                    test(tool, tab, drive, project);
                }
                finally
                {
                    foreach (var target in workspace.Targets.ToList())
                    {
                        target.Disconnect();
                        // As the detach item takes the project off the drive.
                        tool.UserProgramModel.UnlinkProjectFromTarget(target.Name);
                    }
                    tool.Solution.RemoveProject(tool.Solution.GetProjectByName(name));
                    toolset.DeactivateTool(tool);
                    workspace.RemoveAllTargets();
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
