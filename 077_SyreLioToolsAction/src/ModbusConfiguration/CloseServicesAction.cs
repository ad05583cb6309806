/*
 * Shuts down Modbus for the tool: the model's protocol is closed first, then the selected device's
 * host connection is told to stop its Modbus server.
 */
using SyreLio.Controller.Action;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model;
using System;

namespace SyreLio.Tools.Action.ModbusConfiguration
{
    public class CloseServicesAction : IActionBaseExt<ModbusConfigurationToolModel>
    {
        public void Execute(ModbusConfigurationToolModel param)
        {
            param.Modbus.CloseProtocol();
            param.SelectedGmas.HostComm.GMASStopModbusServer();
        }

        public void Execute()
        {
            throw new NotSupportedException();
        }
    }
}
