using SyreLio.Core.Base.Elements;
using SyreLio.Communication.GMAS.GMASScriptManager;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    /// <summary>
    /// A script command that is associated with an axis or a group of axes.
    /// </summary>
    public class FunctionBlockDependentCommand : FunctionBlockCommand, IDependentCommand
    {
        private ScriptTargetModel _axisTarget;

        /// <summary>
        /// The axis/group of axes associated with this Functionblock command
        /// </summary>
        public ScriptTargetModel AxisTarget
        {
            get { return _axisTarget; }
            // Setting the target before the command has a name defers the display name refresh
            // until the first NameChanged, after which the handler unsubscribes itself.
            set
            {
                _axisTarget = value;
                if (!string.IsNullOrEmpty(Name))
                    RefreshDisplayName();
                else
                    NameChanged += DependentCommand_NameChanged;
            }
        }

        /// <summary>
        /// Runs only once per subscription, because it removes itself after refreshing.
        /// </summary>
        public void DependentCommand_NameChanged(object sender, NamedElementEventArgs e)
        {
            RefreshDisplayName();
            NameChanged -= DependentCommand_NameChanged;
        }
    }
}
