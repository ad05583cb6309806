/*
 * Waits until the axis's current operational mode matches, or stops matching, the mode selected in
 * the command's properties. The "Logic" flag chooses which of the two.
 */
using System.Linq;
using SyreLio.Communication.GMAS;
using SyreLio.Communication.GMAS.GMASScriptManager;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    public class WaitOpModeCommand : WaitDependentCommand
    {
        protected override bool ConditionStaisfied(GmasScriptRuntimeModel runtimeModel)
        {
            var opMode   = (OPM402)PropertyList.First(x => x.Name == "WaitedOperationalMode").GetValue();
            var varLogic = (bool)PropertyList.First(x => x.Name == "Logic").GetValue();

            // The condition is true when "Logic" is true and the modes are equal, or when "Logic"
            // is false and they differ.
            return varLogic == (opMode == runtimeModel.GMASCommunication.GetOpMode(AxisTarget));
        }
    }
}
