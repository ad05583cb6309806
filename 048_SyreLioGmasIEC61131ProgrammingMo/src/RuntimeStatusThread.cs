/*
 * Background worker that keeps each Maestro target's RuntimeStatus current for the programming
 * model passed to DoWork. Each loop pass starts with IsAborting(LoopTimeout). If bulk reading is
 * enabled in the general settings, the pass gathers the Maestro targets and sets status 1 for a
 * target whose linked project is connected; for any other target it asks MaestroHelper whether the
 * runtime is started. When any status changed, it raises FireBuildTree and then
 * FireUpdateAccessibility, checking IsAborting(0) between steps so that an abort ends the work
 * promptly.
 */
using SyreLio.Core.Model;
using SyreLio.GmasIEC61131Programming.Helper.Com;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.Target.Model;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public class RuntimeStatusThread : ThreadHelper
    {
        public const int LoopTimeout = 5000;

        public override string WorkThreadName
        {
            get
            {
                return "RuntimeStatusThread";
            }
        }

        public override string AbortEventName
        {
            get
            {
                return "RuntimeStatusThread";
            }
        }

        public override void DoWork(object data)
        {
            ProgrammingModel pm = data as ProgrammingModel;
            // Any other kind of data, or a workspace without targets, ends the thread at once with
            // no polling.
            if (pm == null || pm.Workspace == null || pm.Workspace.Targets == null)
            {
                return;
            }

            while (!IsAborting(LoopTimeout))
            {
                if (EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings.IsBulkReadingThreadEnable)
                {
                    // A new collection is made on each pass; the ref call fills it and may replace
                    // it, which is why the null check follows.
                    TargetModelsCollection container = new TargetModelsCollection();
                    pm.Workspace.Targets.GetMaestroTargets(ref container);
                    if (container != null)
                    {
                        bool changed = false;
                        bool forceToDisonnect = false;

                        foreach (TargetModel target in container)
                        {
                            if (IsAborting(0))
                            {
                                return;
                            }
                            uint status = target.Parameters.RuntimeStatus;

                            ProjectModel Project = pm.GetLinkedProject(target);
                            uint new_status;
                            if (Project != null && Project.IsProjectConnected)
                            {
                                new_status = 1;
                            }
                            else
                            {
                                new_status = MaestroHelper.IsRuntimeStarted(target) ? (uint)1 : (uint)0;
                            }

                            if (status != new_status)
                            {
                                target.Parameters.RuntimeStatus = new_status;
                                changed = true;

                                // The force flags are read only for targets whose status changed
                                // in this pass.
                                if (Project != null)
                                {
                                    if (Project.IsForcedToDisconnect || Project.IsForceToStopDebugging)
                                    {
                                        forceToDisonnect = true;
                                    }
                                }
                            }
                        }
                        // Statuses are stored either way, but a single forced disconnect skips the
                        // refresh. For example, if targets A and B both change and B's project has
                        // IsForceToStopDebugging set, neither the tree rebuild nor the
                        // accessibility update runs.
                        if (changed && !forceToDisonnect)
                        {
                            if (IsAborting(0))
                            {
                                return;
                            }

                            pm.FireBuildTree();
                            if (IsAborting(0))
                            {
                                return;
                            }

                            pm.FireUpdateAccessibility();
                        }
                    }
                }
            }
        }
    }
}
