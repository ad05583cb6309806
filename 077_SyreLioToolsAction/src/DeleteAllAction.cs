/*
 * Empties the selected device's data rows and register map and saves the result; with no device
 * selected it does nothing. Edited is set before clearing, and the parameterless Execute is
 * unsupported.
 */
using SyreLio.Controller.Action;
using SyreLio.Tools.Model;
using System;
using Resx = SyreLio.Tools.Action.Properties.Resource;

namespace SyreLio.Tools.Action
{
    public class DeleteAllAction : IActionBaseExt<ModbusConfigurationToolModel>
    {
        public void Execute(ModbusConfigurationToolModel param)
        {
            if (param.SelectedGmas!=null)
            {
                // Avoid read
                param.SelectedGmas.Edited = true;
                param.SelectedGmas.Data.Clear();
                param.SelectedGmas.Registers.Clear();
                param.Save();
            }
            
        }

        public void Execute()
        {
            throw new NotSupportedException();
        }
    }
}
