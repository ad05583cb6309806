/*
 * Lets the user pick which of the active project's global variables feed the record-variable
 * mapping of a single-axis target. Execute builds a RecordVariableMapContext from the project's
 * current MapDataObject. It fills that context with global-variable names taken from the parser
 * matching the target's firmware version, then shows the "RecordVariablesMappingView" window as a
 * modal dialog bound to it. Only when the dialog reports IsAccepted is the context stored back on
 * the project and pushed to the target through SetRecordVariables. A missing parser or an empty
 * variable list produces a warning instead of the dialog.
 */
#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using System.Collections.Generic;
    using System.Windows;
    using SyreLio.Core.Base;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Debugger;
    using SyreLio.DriveProgramming.Model;
    using SyreLio.Target.Model;
    using SyreLio.Target.Model.TargetDevices;
    using SyreLio.Core.UI.DynamicDialog;
    using SimpleIQDebugger = SyreLio.DriveProgramming.Debugger.SimpleIQDebugger;
    using System.Collections;
    using SyreLio.Settings.Model;
    using System.Windows.Forms;

    public class MapGlobalVarsCommand : CommandImpl
    {
        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            var workspaceModel = parameter as DriveUPtoolModel;
            if (workspaceModel != null)
            {
                var view = ClassFactory.Instance.GetObject("RecordVariablesMappingView") as Window;
                // The context starts from the existing mapping, and the project keeps its old
                // MapDataObject unless the dialog is accepted.
                var vm = new RecordVariableMapContext(workspaceModel.ActiveProject.MapDataObject);

                var target = workspaceModel.ActiveTarget as SingleAxisTargetModel;
                // Targets that are not a SingleAxisTargetModel get neither the dialog nor a
                // warning.
                if (target != null)
                {
                    // A parser is looked up per firmware version; a null result is reported as no
                    // valid compilation.
                    var parser = workspaceModel.ActiveProject.GetParser(target.FirmwareVersion);
                    if (parser != null)
                    {
                        vm.GlobalVariables = GetGlobalVars(parser.GetVariableList());
                        var collection = vm.GlobalVariables as ICollection;
                        // The count is read through ICollection because GlobalVariables is loosely
                        // typed. Zero names means a warning rather than an empty dialog.
                        if (collection != null && collection.Count > 0)
                        {
                            view.DataContext = vm;
                            view.ShowDialog();

                            // The accepted context replaces the project's MapDataObject and is
                            // applied to the active target.
                            if (vm.IsAccepted)
                            {
                                workspaceModel.ActiveProject.MapDataObject = vm;
                                workspaceModel.SetRecordVariables(workspaceModel.ActiveTarget as SingleAxisTargetModel, vm);
                            }
                        }
                        else
                        {
                            MessagePanel.ShowWarningMessagePanel(Properties.Resources.RecordVariablesMapping, Properties.Resources.NoGlobalVariables, MessageBoxButtons.OK);
                        }
                    }
                    else
                    {
                        MessagePanel.ShowWarningMessagePanel(Properties.Resources.RecordVariablesMapping, Properties.Resources.NoValidCompilation, MessageBoxButtons.OK);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the names of symbols whose SymbolType is GlobalVariable, in list order. For
        /// example, speed (global), main (another type) and pos (global) yield ["speed", "pos"]. A
        /// null list yields an empty list, which Execute reports as no global variables.
        /// </summary>
        private IEnumerable GetGlobalVars(List<SimpleIQDebugger.SymbolInfo> list)
        {
            List<string> vars = new List<string>();
            if (list != null)
            {
                foreach (var symbol in list)
                {
                    if (symbol.SymbolType == SimpleIQDebugger.SymbolType.GlobalVariable)
                    {
                        vars.Add(symbol.Name);
                    }
                }
            }
            return vars;
        }

        /// <summary>
        /// Determines whether this instance [can execute] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if this instance [can execute] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanExecute(object parameter)
        {
            var workspaceModel = parameter as DriveUPtoolModel;

            // The command needs a connected active target and an active project.
            if (workspaceModel == null || workspaceModel.ActiveTarget == null || !workspaceModel.ActiveTarget.Connected
                || workspaceModel.ActiveProject == null)
            {
                return false;
            }

            SingleAxisTargetModel target = workspaceModel.ActiveTarget as SingleAxisTargetModel;
            // The command is disabled while a SingleAxisTargetModel has DataLoadOn set; other
            // target types skip this check.
            if (target != null && target.DataLoadOn)
            {
                return false;    
            }
            
            return true;
        }
    }
}
