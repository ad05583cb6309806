/*
 * Moves script execution to the linked label command unconditionally, after the base junction
 * handling has run.
 */
namespace SyreLio.GmasScriptManager.Model.Commands
{
    public class JumpCommand : JunctionCommand
    {
        public override void Execute(GmasScriptRuntimeModel runtimeModel)
        {
            base.Execute(runtimeModel);
            runtimeModel.GoToCommand(this.LabelCommand);
        }
    }
}
