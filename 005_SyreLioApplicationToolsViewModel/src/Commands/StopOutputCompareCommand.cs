/*
 * Stops a running output compare on the active model, reached through the application tools
 * model's current page. CanExecute uses the same chain as the start command, but requires the
 * model to be running, with a connected single-axis target. Execute rechecks these conditions,
 * then calls RunModule(false).
 */
using SyreLio.ApplicationTools.Model;
using SyreLio.ApplicationTools.ViewModel.OutputCompare;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model;


namespace SyreLio.ApplicationTools.ViewModel.Commands
{
    public class StopOutputCompareCommand : CommandWithToolModel
    {
        public override bool CanExecute(object parameter)
        {
            var oc = parameter as ApplicationToolsToolModel;
            if (oc != null)
            {
                var vm = oc.CurrentPage as OutputCompareVM;
                if (vm != null)
                {
                    var model = vm.GetActiveModel();
                    if (model != null)
                    {
                        var target = oc.SelectedTarget as SingleAxisTargetModel;
                        if (target != null && target.Connected && model.IsRunning)
                            return true;
                    }
                }
            }
            return false;
        }

        public override void Execute(object parameter)
        {
            // The recheck means the stop request is sent only while the drive is connected and the
            // model is running.
            if (CanExecute(parameter) == false)
                return;

            var oc = parameter as ApplicationToolsToolModel;
            if (oc != null)
            {
                var vm = oc.CurrentPage as OutputCompareVM;
                if (vm != null)
                {
                    var model = vm.GetActiveModel();
                    if (model != null)
                    {
                        // Unlike starting, stopping leaves any pending parameter changes
                        // unapplied.
                        model.RunModule(false);
                    }
                }
            }
        }
    }
}
