/*
 * Starts output compare on the active model. The command parameter is the application tools model,
 * and the view model is reached through its current page. CanExecute needs that page to be an
 * OutputCompareVM with an active model that is not running, plus a connected single-axis target.
 * Execute rechecks these conditions, applies any pending parameter changes and refreshes the
 * apply/revert state, and only then starts the run.
 */
using SyreLio.ApplicationTools.Model;
using SyreLio.ApplicationTools.ViewModel.OutputCompare;
using SyreLio.Core.UI.WPF;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model;


namespace SyreLio.ApplicationTools.ViewModel.Commands
{
    public class StartOutputCompareCommand : CommandWithToolModel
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
                        if (target != null && target.Connected && !model.IsRunning)
                            return true;
                    }
                }
            }
            return false;
        }

        public override void Execute(object parameter)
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
                        // Rechecked so a start never goes to a disconnected drive or an already
                        // running model.
                        if (CanExecute(parameter) == false)
                            return;
                        if (oc != null)
                        {
                            // Pending parameter edits are applied before starting, so the run uses
                            // them rather than the drive's older values.
                            if (oc.ChangedParams.Params.Count > 0)
                            {
                                vm.ApplyChangedParams();
                                oc.UpdateApplyRevert();
                            }
                        }
                        model.StartOutputCompare();
                    }
                }
            }
        }
    }
}
