/*
 * Starts the selected device's Modbus server when it isn't already running and marks the model's
 * server as active. Without a host connection it shows an error and returns, leaving
 * IsServerActive unchanged.
 */
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model;
using System;
using System.Windows.Forms;

namespace SyreLio.Tools.Action
{
    public class PlayAction : IActionBaseExt<ModbusConfigurationToolModel>
    {
        public void Execute(ModbusConfigurationToolModel param)
        {
            if(param.SelectedGmas.HostComm== null)
            {
                MessagePanel.ShowErrorMessagePanel(Resource.GetDataFailed, Resource.NoSelectedGmas, MessageBoxButtons.OK);
                return;
            }
            
            if (!param.SelectedGmas.HostComm.GMASModbusServerIsRunning())
            {
                // Start
                param.SelectedGmas.HostComm.GMASStartModbusServer(0x0001);
            }
            // Set on both paths, whether the server was started here or was already running.
            param.IsServerActive = true;
        }

       
        public void Execute()
        {
            throw new NotSupportedException();
        }


    }
}
