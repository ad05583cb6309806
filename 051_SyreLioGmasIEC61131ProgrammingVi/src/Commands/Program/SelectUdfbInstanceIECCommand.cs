/*
 * Lets the user choose which instance of a user-defined function block the editor shows. Both
 * methods find the program in three steps: a program model in the parameter, then a program
 * container's Program, and finally the program named by a variable's GroupName in that variable's
 * project. Execute shows the instance paths from UDFBInstances.CollectInstances in a modal list,
 * preselecting the instance the editor currently shows, and sends the chosen path to the
 * programming model as a UDFBInstanceModel. CanExecute offers this only while the project
 * application runs.
 */
using System;
using System.Linq;
using SyreLio.Core.WPF;
using SyreLio.Core.Base;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program
{
    public class SelectUdfbInstanceIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            ProgrammingModel programming = GetProgrammingModel(parameter);
            if (programming == null)
                return;

            ProgramModel program = GetProgramModel(parameter); // try first to find program model
            if (program == null)
            {
                ProgramContainer pc = GetProgramContainer(parameter); // if can't find program model then  try to finde program container
                if (pc != null)
                    program = pc.Program;
                if (program == null)
                {
                    VariableModel varModel = GetVariableModel(parameter);
                    if (varModel != null && varModel.Project != null)
                    {
                        // The variable's group name is used as the name of the program that owns
                        // it.
                        program = varModel.Project.GetProgram(varModel.GroupName);
                    }

                }
            }
            // A program that is not a UDFB, or one without a project, ends the command here.
            if (program == null || program.Project == null || !program.IsUDFB())
                return;

            UDFBInstances instances = UDFBInstances.CollectInstances(program,true);
            if (instances == null)
                return;
            var instanceWithSelection = new Core.WPF.ControlHost.ObservableStringListWithSelection();

            instanceWithSelection.AddRange(instances.Select(instance => instance.InstancePath));

            // Without an editor context or editor, this method sets no current item.
            if (program.EditorContext != null && program.EditorContext.Editor != null)
            {
                string instance = program.EditorContext.Editor.GetInstance();
                string parent = program.EditorContext.Editor.GetParent();
                if (String.IsNullOrEmpty(instance))
                {
                    instanceWithSelection.FirstAsCurrent();
                }
                else
                {
                    // The editor's instance is qualified by its parent when one exists, so parent
                    // "Main" and instance "Fb1" give "Main/Fb1". That string must match a
                    // collected path exactly to be preselected; otherwise the first path becomes
                    // current.
                    string curInstance = string.IsNullOrEmpty(parent)?instance:String.Format("{0}/{1}",parent,instance);
                    if (instanceWithSelection.Contains(curInstance))
                        instanceWithSelection.CurrentItem = curInstance;
                    else
                        instanceWithSelection.FirstAsCurrent();

                }
            }
            
            // If the list dialog returns false, nothing is sent.
            if (InputSimpleListPanel.ShowModal(instanceWithSelection,
                String.Format(Resources.SelectUdfbInstanceIECCommand_Execute_Instances, program.Name), 280, 240) == false)
                return;
            
            // CurrentItem holds the path left selected in the list when the dialog was confirmed.
            programming.FireSelectUdfbInstance(new UDFBInstanceModel(instanceWithSelection.CurrentItem,program));
        }

        public override bool CanExecute(object parameter)
        {
            ProgrammingModel programming = GetProgrammingModel(parameter);
            if (programming == null)
                return false;

            ProgramModel program = GetProgramModel(parameter); // try first to find program model
            if (program == null)
            {
                ProgramContainer pc = GetProgramContainer(parameter); // if can't find program model then  try to finde program container
                if (pc != null)
                    program = pc.Program;
                if (program == null)
                {
                    VariableModel varModel = GetVariableModel(parameter);
                    if (varModel != null && varModel.Project != null)
                    {
                        program = varModel.Project.GetProgram(varModel.GroupName);
                    }

                }
            }
            if (program == null || program.Project == null || !program.IsUDFB())
                return false;

            if (!program.Project.IsProjectApplicationRun)
                return false;

            UDFBInstances instances = UDFBInstances.CollectInstances(program,true);
            // A single instance gives nothing to choose between, so the command needs at least
            // two.
            return instances != null && instances.Count > 1;
        }
    }
}
