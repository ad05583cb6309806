/*
 * Forwards an error reset to the MaestroStatusViewerToolModel passed as the command parameter, and
 * lets that model's ResetErrorsCommandEnabled flag decide whether the command can run.
 */
using SyreLio.Core.UI.WPF;
using SyreLio.Workspace.Action;

namespace SyreLio.MaestroStatusViewer.ViewModel.Commands
{
    public class ResetMaestroErrorsCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            // Any other parameter, including null, makes the command do nothing instead of
            // throwing on the cast.
            if (!(parameter is MaestroStatusViewerToolModel)) {
            return;
          }
          {
            (((MaestroStatusViewerToolModel)parameter)).OnResetErrors();
            return;
          }
        }

        public override bool CanExecute(object parameter)
        {
            if (!(parameter is MaestroStatusViewerToolModel)) {
            return false;
          }
          {
            return (((MaestroStatusViewerToolModel)parameter)).ResetErrorsCommandEnabled;
          }
        }
    }
}
