using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Input;
using DraleLix.Drive.EASComponents.DriveCompiler;
using SyreLio.Core.Base;
using SyreLio.DriveProgramming.Model;
using SyreLio.Tools.Model;
using Xunit;

namespace SyreLio.Tests.DriveProgramming
{
    public class DriveProgramCompileTests
    {
        /// <summary>
        /// Compiles the project's program with the compile command, as the build ribbon does, and
        /// returns the compiler's responses once it has finished and the build is idle again.
        /// </summary>
        static List<CompileResponse> Compile(DriveUPtoolModel tool)
        {
            var responses = new List<CompileResponse>();
            var finished = new ManualResetEventSlim();
            tool.OnCompilerMessage += r =>
            {
                lock (responses) responses.Add(r);
                if (r.Response == ResponseType.Finish) finished.Set();
            };
            var compile = (ICommand)ClassFactory.Instance.GetObject("DriveUPCompileCommand");
            Assert.True(compile.CanExecute(tool));
            compile.Execute(tool);
            Assert.True(finished.Wait(TimeSpan.FromMinutes(1)));
            Assert.True(SpinWait.SpinUntil(() => tool.BuildSM.IsCurrentState(BuildStates.Idle), TimeSpan.FromSeconds(10)));
            lock (responses) return new List<CompileResponse>(responses);
        }

        static DriveUPtoolModel ToolWithProgram(string folder, params string[] lines)
        {
            var tool = (DriveUPtoolModel)ToolModelFactory.Instance.GetToolModel("DriveUPToolModel");
            var project = new DriveProjectModel("Motion", Path.Combine(folder, "Motion"));
            string program = Path.Combine(project.ProjectDirectory, "Motion.ehl");
            File.WriteAllLines(program, lines);
            project.AddProgram(program);
            tool.Solution.AddProject(project);
            tool.ActiveProject = project;
            tool.SelectedProject = project;
            return tool;
        }

        [Fact]
        public void ATwoLineProgramCompilesToAnImageOfTheProject()
        {
            Definitions.Load();
            string folder = Path.Combine(Path.GetTempPath(), "drive-program-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var tool = ToolWithProgram(folder, "int count", "count = 5");
                var project = tool.ActiveProject;
                DateTime before = DateTime.Now;

                var responses = Compile(tool);

                Assert.DoesNotContain(responses, r => r.Response == ResponseType.Error);
                Assert.Contains(responses, r => r.Response == ResponseType.Success);
                Assert.True(File.Exists(DriveProgrammingUtils.GetImagePath(project, null)));
                Assert.True(project.CompilationTime >= before);
                Assert.False(tool.IsCompilationNeeded(project, null));
            }
            finally { Directory.Delete(folder, true); }
        }

        /// <summary>
        /// A breakpoint set on a program compiled with no drive active stands on the caret's line.
        /// </summary>
        [Fact]
        public void ABreakpointWithNoDriveActiveStandsOnTheCaretLine()
        {
            Definitions.Load();
            string folder = Path.Combine(Path.GetTempPath(), "drive-program-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var tool = ToolWithProgram(folder, "int count", "count = 5", "count = 6");
                var project = tool.ActiveProject;
                project.Mode = SyreLio.Core.Programs.CompilationMode.Debug;
                Compile(tool);
                Assert.True(File.Exists(DriveProgrammingUtils.GetImagePath(project, null)));

                // As the editor's tab on top and a click in its margin on line 2 hand them to the tool.
                tool.OnSelectedTabChanged(tool.ProgramTabsModel.AddFile(project.ActiveProgramPath));
                tool.CurrentEditorLine = 2;
                var add = new SyreLio.DriveProgramming.Command.AddBreakpointCommand();
                Assert.True(add.CanExecute(tool));
                add.Execute(tool);
                Assert.Equal(2, Assert.Single(project.Breakpoints).Line);
            }
            finally { Directory.Delete(folder, true); }
        }

        [Fact]
        public void AProgramWithABadLineReportsThatLine()
        {
            Definitions.Load();
            string folder = Path.Combine(Path.GetTempPath(), "drive-program-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var tool = ToolWithProgram(folder, "int count", "count = = 5");

                var responses = Compile(tool);

                var error = Assert.Single(responses, r => r.Response == ResponseType.Error && r.Line != -1);
                Assert.Equal(2, error.Line);
                Assert.DoesNotContain(responses, r => r.Response == ResponseType.Success);
                Assert.False(File.Exists(DriveProgrammingUtils.GetImagePath(tool.ActiveProject, null)));
            }
            finally { Directory.Delete(folder, true); }
        }
    }
}
