using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Core.Base.Elements;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    /// <summary>
    /// An interface for commands that may need to evaluate further properties by themselves.
    /// These custom properties can be updated in short-string edit control when the caller user wants to update it.
    /// </summary>
    public interface IDependentCommand    
    {
        /// <summary>
        /// Gets or sets the axis target.
        /// </summary>
        /// <value>
        /// The axis target.
        /// </value>
        ScriptTargetModel AxisTarget { get; set; }

        /// <summary>
        /// Handles the NameChanged event of the DependentCommand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The instance containing the event data.</param>
        void DependentCommand_NameChanged(object sender, NamedElementEventArgs e);  
    }
}
