namespace SyreLio.Tools.Action.DriveCommands
{
    /// <summary>
    /// Shared steps for velocity jogging on any drive family.
    /// </summary>
    public abstract class VelocityJoggingBaseAction : BaseAction
    {
        protected bool RunJogingVelocity()
        {

            bool success = true;
            if (_targetModel.ProductFamily == DraleLix.Drive.EASComponents.DriveHardwareType.SimpleIQ)
            {
                
            	// Only SimpleIQ is switched off before enabling.
            	success = SendCommandCheckErr("MO=0");
            }
            if (!success)
            {
                return false;
            }

            success = SendCommandCheckErr("MO=1");

            return success;
        }
        /// <summary>
        /// The jog command is sent after enable, and BG only after the command is accepted.
        /// </summary>
        protected bool RunJogingBgVelocity(string command)
        {
            bool success = RunJogingVelocity();
            if (!success)
            {
                return false;
            }

            success = SendCommandCheckErr(command);
            if (!success)
            {
                return false;
            }

            success = SendCommandCheckErr("BG");

            return success;
        }
    }
}
