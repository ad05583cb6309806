/*
 * On exit, saves every table marked dirty across all targets of a path editor view model, with one
 * SavePathSimulationTable call per dirty table. The command is always enabled, and a parameter
 * that is not a PathEditorToolViewModel, or that has no ModelForTargets, is ignored.
 */
using SyreLio.Core.UI.WPF;
using SyreLio.PathEditor.Model;

namespace SyreLio.PathEditor.ViewModel.Commands
{
    public class SavePathEditorFilesOnExitCommand : CommandImpl
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            var pathEditor = parameter as PathEditorToolViewModel;

            if(pathEditor != null && pathEditor.ModelForTargets != null)
            {
                // Each entry's Value is a per-target model; entries whose TablesList is null are
                // skipped.
                foreach(var item in pathEditor.ModelForTargets) 
                {
                    var maestroPathEditorModel = item.Value;

                    if(maestroPathEditorModel.TablesList != null)
                    {
                        foreach(var tableEditingBaseModel in maestroPathEditorModel.TablesList)
                        {
                            // Null entries are skipped.
                            TableEditingBaseModel innerTableEditingBaseModel = tableEditingBaseModel;

                            if(innerTableEditingBaseModel != null && innerTableEditingBaseModel.IsDirty == true)
                            {
                                // A new SavePathSimulationUtils is created for each table. This
                                // command reads no outcome from the call and does not itself clear
                                // IsDirty.
                                new SavePathSimulationUtils().SavePathSimulationTable(pathEditor, innerTableEditingBaseModel);
                            }
                        }
                    }
                }

            }
        }
    }
}
