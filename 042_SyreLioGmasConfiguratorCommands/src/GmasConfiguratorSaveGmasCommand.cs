/*
 * Saves the GMAS target's parameters through CommonFunctions.SaveParameters and records the
 * outcome in the tool model's StatusICommand. A success also shows an "operation completed"
 * message. The command is enabled only when a connected target is selected.
 */
using SyreLio.GmasConfigurator.ViewModel;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.ParameterExplorer;
using System.Windows.Input;

namespace SyreLio.GmasConfigurator.Commands
{
    public class GmasConfiguratorSaveGmasCommand : ICommand
    {
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            GmasConfiguratorToolModel model = parameter as GmasConfiguratorToolModel;
            if (model != null && model.SelectedTarget != null && model.SelectedTarget.Connected)
            {
                return true;
            }
            return false;
        }

        public event System.EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            GmasConfiguratorToolModel tool = parameter as GmasConfiguratorToolModel;
            if (tool != null)
            {
                MaestroTargetModel maestroTarget = tool.GmasTarget;
                if (maestroTarget != null)
                {
                    // On success the flag is set to true and the method returns at once, so the
                    // false assignment below is reached only on failure.
                    if (CommonFunctions.SaveParameters(maestroTarget))
                    {
                        tool.StatusICommand = true;
                        SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowInfoMessagePanel(SyreLio.Tools.Action.Properties.Resource.OperationCompletedCaption, SyreLio.Tools.Action.Properties.Resource.OperationCompletedMessage, System.Windows.Forms.MessageBoxButtons.OK);
                        return;
                    }
                    // When the argument is not a tool model or there is no GmasTarget,
                    // StatusICommand is left unchanged.
                    tool.StatusICommand = false;
                }
            }
        }
        #endregion
    }
}
