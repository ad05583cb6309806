/*
 * The GMAS filter runs first. The item is then hidden if its command cannot execute, and otherwise
 * shown and enabled only on an EtherCAT Maestro target. One class serves several menu items, which
 * are told apart by their text.
 */
using System;
using SyreLio.Core.UI.ContextMenus;
using SyreLio.Core.UI.Tree;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.View.Model.WorkspaceTreeUpdateCommands
{
    public class WorkspaceTreeUpdateCreateEtherCATConfigCommand : WorkspaceTreeUpdateGMASCommand
    {
        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            // _model.Command is dereferenced before any null check, so this command requires a
            // parsed item with a Command.
            if (!(_model.Command.CanExecute(_node))) _model.ShowItem = false;

            if (_node != null && _model != null && _model.ShowItem)
            {
                _model.ShowItem = _node.Target.IsEthercatMaestro();
                if (_model.ShowItem) _model.Enabled = true;
            }                

            if (parameter is MenuItemUpdateParameters)
            {
                MenuItemUpdateParameters tpar = parameter as MenuItemUpdateParameters;
                // Matching is on the exact item text. Because this line runs after the enabling
                // step, the diagnose item always ends up disabled even when it is shown.
                if (tpar.Item.Text.Equals("Diagnose Ethercat Configuration")) _model.Enabled = false;
                else return;
            }
        }
    }
}
