/*
 * Marks the end of a condition block and is the label a ConditionCommand jumps to when its
 * condition does not match. Execute only checks order: if the related condition sits after this
 * label in CommandList, the run enters the Error state.
 */
using SyreLio.Tools.Model.Properties;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    public class EndConditionCommand : LabelCommand
    {
        #region constructors

        public EndConditionCommand()
            : base()
        {
        }

        public EndConditionCommand(JunctionCommand relatedCommand)
            : base(relatedCommand)
        {
        }

        #endregion constructors

        #region methods

        public override void Execute(GmasScriptRuntimeModel runtimeModel)
        {
            base.Execute(runtimeModel);

            // Assert that directive command is executed before this command. 
            var currentIndex = runtimeModel.ScriptModel.CommandList.IndexOf(this);
            var conditionIndex = runtimeModel.ScriptModel.CommandList.IndexOf(RelatedCommand);
            if (conditionIndex > currentIndex)
            {
                runtimeModel.ErrorMessage = Resources.ConditionOrder_ErrorMessage;
                runtimeModel.RunningState = GmasScriptRunningState.Error;
                return;
            }
         }

        #endregion methods
    }
}
