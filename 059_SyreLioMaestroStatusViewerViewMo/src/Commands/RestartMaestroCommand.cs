/*
 * Forwards a restart request to the MaestroStatusViewerToolModel passed as the command parameter,
 * and lets that model's RestartMaestroCommandEnabled flag decide whether the command can run.
 */
using SyreLio.Core.UI.WPF;
using SyreLio.Workspace.Action;

namespace SyreLio.MaestroStatusViewer.ViewModel.Commands
{
    public class RestartMaestroCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!(parameter is MaestroStatusViewerToolModel)) {
            return;
          }
          {
            (((MaestroStatusViewerToolModel)parameter)).OnRestartMaestro();
            return;
          }
        }

        public override bool CanExecute(object parameter)
        {
            // A null or non-model parameter reports false, which matches Execute ignoring such
            // parameters.
            if (!(parameter is MaestroStatusViewerToolModel)) {
            return false;
          }
          {
            return (((MaestroStatusViewerToolModel)parameter)).RestartMaestroCommandEnabled;
          }
        }
    }
}
