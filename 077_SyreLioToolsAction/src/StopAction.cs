using System;
using SyreLio.Controller.Action;
using SyreLio.Tools.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Tools.Action.Properties;
using System.Windows.Forms;

namespace SyreLio.Tools.Action
{
    public class StopAction : IActionBaseExt<ModbusConfigurationToolModel>
    {
        /// <summary>
        /// Stops polling only when a connected target is selected; otherwise shows an error and
        /// leaves the server state unchanged.
        /// </summary>
        public void Execute(ModbusConfigurationToolModel param)
        {
            if (param.SelectedGmas == null)
            {
                MessagePanel.ShowErrorMessagePanel(Resource.GetDataFailed, Resource.NoSelectedGmas, MessageBoxButtons.OK);
            }
            else if (param.SelectedGmas.Target == null || !param.SelectedGmas.Target.Connected)
            {
                MessagePanel.ShowErrorMessagePanel(Resource.GetDataFailed, Resource.NoSelectedGmas, MessageBoxButtons.OK);
            }
            else
            {
                // Requests the tool to close before marking the server inactive.
                param.RequestClose = true;
                param.IsServerActive = false;
            }
        }

        public void Execute()
        {
        }
    }
}
