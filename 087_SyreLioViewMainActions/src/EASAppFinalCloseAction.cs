/*
 * Runs the last stage of shutdown. It calls Deactivate on every non-null tool in each activity's
 * current toolset, then calls Stop on each thread that ActiveThreadPool reports as active. The
 * thread loop walks a copy of that list, so changes the pool makes to its own list during Stop do
 * not disturb the iteration. No exception is caught here; the finally only restores the default
 * cursor.
 */
using System;
using System.Collections.Generic;
using SyreLio.Activity.Model;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Main.Model;
using SyreLio.Tools.Model;
using SyreLio.Perspectives.Model;
using SyreLio.Settings.Model;
using SyreLio.Workspace.Action;
using SyreLio.View.Main.Actions.Properties;


using SyreLio.Core.Base.Threading;

namespace SyreLio.View.Main.Actions
{
    public class EASAppFinalCloseAction : IActionBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(EASAppFinalCloseAction));

        public void Execute()
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                // final close
                log.Info("Running EAS app final closing action");

                log.Info("Deactivating all tools");

                // stop active tools
                foreach (var type in ActivityModelRepository.Instance.ActivitiesTypes)
                {
                    // Activities without a current toolset have nothing to deactivate and are
                    // skipped.
                    if (ActivityModelRepository.Instance[type].CurrentToolset != null)
                    {
                        foreach (var tool in ActivityModelRepository.Instance[type].CurrentToolset.Tools)
                        {
                            if (tool != null)
                            {
                                log.Debug(String.Format("calling {0}.Deactivate()", tool.Name));
                                tool.Deactivate();
                            }
                        }
                    }
                }

                log.Info("All tools Deactivated");


                log.Info("Stoping all threads");
                // stop active threads
                foreach (var thread in new List<ThreadBase>(ActiveThreadPool.Instance.GetActiveThreads()))
                {
                    thread.Stop();
                }

                log.Info("All threads Stopped");
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }
    }
}
