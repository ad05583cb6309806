/*
 * Saves and compiles a project, reporting the outcome in the build output and through IsOk.
 * Execute resolves the parameter's project or falls back to the active one, then runs
 * PrepareProject, CompileProject and PostBuildAction in that order. Access is denied at the start
 * and allowed again at the end, and PostBuildAction runs whatever the compile result.
 * Application.DoEvents calls between the steps let the UI handle pending messages, so fired events
 * take effect before the next blocking step.
 */
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    #region CompileProjectIECCommand Command

    public class CompileProjectIECCommand : BaseCommandEx
    {
        #region Const

        public const string ProjectTag = "#Project:";

        #endregion

        #region Operations

        public override void Execute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
            {
                // IsOk is cleared on each early exit so it reads false when no compile ran.
                IsOk = false;
                return;
            }

            // ReSharper disable once PossibleNullReferenceException
            var project = GetProjectModel(parameter) ?? programmingModel.ActiveProject;
            if (project == null)
            {
                IsOk = false;
                return;
            }

            // The keeper is disposed when the block ends, including when a step throws.
            using (new WfCursorKeeper())
            {
                PrepareProject(programmingModel, project);
                CompileProject(programmingModel, project);
                PostBuildAction(programmingModel);
            }
        }

        public override bool CanExecute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
                return false;
            
            var project = GetProjectModel(parameter) ?? programmingModel.ActiveProject;
            if (project == null)
                return false;

            return project.IsProjectOpened && project.IsProjectNotConnected;
        }

        private static void PrepareProject(ProgrammingModel pm, ProjectModel prj)
        {
            pm.FireAccessDenied();
            Application.DoEvents();

            // Saving is started, announced through FireProjectSave, then awaited with
            // WaitForSaving before CompileProject runs.
            prj.StartSaving();
            pm.FireProjectSave(prj);
            prj.WaitForSaving(100);
        }

        private void CompileProject(ProgrammingModel pm, ProjectModel prj)
        {
            pm.FireProjectBuilding(prj);
            Application.DoEvents();

            // Failed sets IsOk false and returns early, skipping the final DoEvents; OK and
            // UpToDate set it true; any other result leaves IsOk unchanged.
            switch (prj.CompileProject(pm.OutputBuildHandle))
            {
                case CompilationResult.Failed:
                    pm.FireBuildOutputMessage(string.Format(Resources.CompileProjectIECCommand_CompileProject_Compiling_failed, ProjectTag, prj.Name));
                    IsOk = false;
                    return;
                case CompilationResult.OK:
                    pm.FireBuildOutputMessage(string.Format(Resources.CompileProjectIECCommand_CompileProject__Compiling_succeeded, ProjectTag, prj.Name));
                    IsOk = true;
                    break;

                case CompilationResult.UpToDate:
                    pm.FireBuildOutputMessage(string.Format(Resources.CompileProjectIECCommand_CompileProject__Up_to_date, ProjectTag, prj.Name));
                    IsOk = true;
                    break;
            }
            
            Application.DoEvents();
        }

        private void PostBuildAction(ProgrammingModel pm)
        {
            pm.FireAccessAllowed();
            Application.DoEvents();

            pm.FireProjectEditing();
            Application.DoEvents();
        }
        #endregion
    }
    #endregion
}
