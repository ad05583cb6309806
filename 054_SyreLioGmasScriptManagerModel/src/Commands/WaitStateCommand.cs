/*
 * Waits until the axis or group status word has, or lacks, the bits of the configured PLC state.
 * The "Logic" flag decides which.
 */
using System.Linq;
using System.Reflection;
using SyreLio.Communication.GMAS;
using SyreLio.Communication.GMAS.GMASScriptManager;
using DraleLix.GMAS.MMCLibDotNET;
using Common.Logging;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    public class WaitStateCommand : WaitDependentCommand
    {
        // ******************************   Fields   **********************************
        private static readonly ILog           log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        protected override bool ConditionStaisfied(GmasScriptRuntimeModel runtimeModel)
        {		
            var varStatus = runtimeModel.GMASCommunication.ReadStatus(AxisTarget);
            uint varState;
            
            // Group targets take their expected state from the multiple-axis property, and single
            // axes from the single-axis property.
            if(AxisTarget.IsGroup)
            {
               varState = (uint)(MC_STATE_GROUP) (PropertyList.First(x => x.Name == "WaitedPLCStateMultiple").GetValue());
            }
            else
            {
                varState = (uint) (MC_STATE_SINGLE) (PropertyList.First(x => x.Name == "WaitedPLCStateSingle").GetValue()); 
            }
		    var varLogic = (bool) PropertyList.First(x => x.Name == "Logic").GetValue();

            // For example, status 0x6 against state 0x4 has a common bit and gives true. With
            // "Logic" false, that same reading keeps the wait going.
            return varLogic == ((varStatus & varState) != 0);
        }
    }
}
