/*
 * Loads saved multi-axis motion parameters for each Maestro target in the workspace. For each
 * Maestro it builds the MultiAxesMotion.mga path under the workspace's Targets folder. If that
 * file exists, it parses the file as XML and passes it with the target to
 * LoadMaestroMotionParametersAction. A failure on one target is logged, and the remaining targets
 * are still processed.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Main.Model;

namespace SyreLio.Workspace.Action
{
    public   class LoadAllMaestroMotionParametersAction : IActionBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(LoadAllMaestroMotionParametersAction));

        public void Execute()
        {
            // ToList takes the Maestro targets into a separate list before any loading starts.
            var maestroTargets = MainModel.Instance.Workspace.Targets.Where(t => t.IsMaestro()).ToList();

            foreach (var target in maestroTargets)
            {
                // For example, workspace path "ws\proj.wsp" and target "M1" give
                // "ws\Targets\M1\MultiAxesMotion.mga".
                var axesMotionFileLocation = Path.GetDirectoryName(MainModel.Instance.Workspace.Path) + @"\Targets\" + target.Name + @"\MultiAxesMotion.mga";
                
                if(File.Exists(axesMotionFileLocation))
                {

                    try
                    {
                        var doc = XDocument.Load(axesMotionFileLocation);
                        var action = new LoadMaestroMotionParametersAction();
                        action.Execute(new Tuple<MaestroTargetModel, XDocument>(target as MaestroTargetModel, doc));

                    }
                    catch (Exception ex)
                    {
                        // Parse and load errors for this target are logged, and the loop moves on
                        // to the next Maestro.
                        log.Error("exception in LoadAllMaestroMotionParametersAction.Execute, e = " + ex);
                        continue;
                    }
                }
            }    
        }
    }
}
