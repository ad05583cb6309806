/*
 * Waits until a live parameter value of the axis target compares true against a configured value.
 * Each poll reads the parameter number, array index, waited value and operator from the property
 * list. It then reads the current value from the GMAS communication and applies the operator.
 * `WaitCommand` re-queues the command while this returns false.
 */
using System;
using System.Linq;
using SyreLio.Communication.GMAS.GMASScriptManager;

namespace SyreLio.GmasScriptManager.Model.Commands
{

    /// <summary>
    /// suspends the execution of the current command until condition is true or the mS expired
    /// </summary>
   public class WaitParameterCommand : WaitDependentCommand
   {
       // ******************************   Constants   ******************************* 

       // exceptions 
       private const string SCRIPT_EXCEPTION_PARAMETER_IS_NULL = "CommandParameterIsNull";
       //******************************************************************************
       protected override bool ConditionStaisfied(GmasScriptRuntimeModel runtimeModel)
       {
           uint varParameterNumber; 

           // Only a visible "ParameterNumber" entry is used. Its value is expected to be a
           // `ScriptParameterModel`.
           object selectedParameterObj = PropertyList.FirstOrDefault(x => x.Name == "ParameterNumber" 
                                                                           && x.IsPropertyVisible).GetValue();
           if (selectedParameterObj != null)
           {
               varParameterNumber = Convert.ToUInt32(((ScriptParameterModel)selectedParameterObj).ParameterNumber);
           }
           else
           {
               // This is a plain `Exception` carrying the "CommandParameterIsNull" key, not a
               // `ScriptException`.
               throw new Exception(SCRIPT_EXCEPTION_PARAMETER_IS_NULL);
           }

           var varParameterArrIndex = (int)PropertyList.FirstOrDefault(x => x.Name == "ParameterArrIndex").GetValue();
           var varWaitedValue       = (double)PropertyList.FirstOrDefault(x => x.Name == "WaitedValue").GetValue();
           var varCompare           = (string)PropertyList.FirstOrDefault(x => x.Name == "Operation").GetValue();
 
           // The value is read fresh from the device on every poll, at the configured array index.
           double varParameterValue = (runtimeModel.GMASCommunication.GetParameter(varParameterNumber, varParameterArrIndex, AxisTarget));


           switch (varCompare)
           {
               case "==":
                   // This compares the values as exact doubles, with no tolerance.
                   return (varParameterValue == varWaitedValue);

               case "!=":
                   return (varParameterValue != varWaitedValue);

               case ">":
                   return (varParameterValue > varWaitedValue);
                 
               case ">=":
                   return (varParameterValue >= varWaitedValue);
                 
               case "<":
                   return (varParameterValue < varWaitedValue);
                   
               case "<=":
                   return (varParameterValue <= varWaitedValue);

               case "and":
                   // "and" truncates both values to whole numbers and tests the bits they share:
                   // 0x105 and 0x04 give 0x105 & 0x04, which is nonzero and true.
                   return ((((long)varParameterValue) & ((long)varWaitedValue)) != 0);
               
               default:
                   // An unrecognised operator counts as satisfied, so the wait ends on the first
                   // poll.
                   return true;
           }
       }

    }
}
