/*
 * Base for wait commands that are bound to one axis target. It keeps the same deferred
 * display-name refresh as other dependent commands. It also redirects the timeout lookup in
 * `WaitCommand.IsTimeOut` from the "WaitTime" property to "Timeout". Subclasses supply
 * `ConditionStaisfied` against `AxisTarget`, while `WaitCommand` keeps polling until that returns
 * true or the timeout elapses.
 */
using SyreLio.Core.Base.Elements;
using SyreLio.Communication.GMAS.GMASScriptManager;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    /// <summary>
    /// A parent class for the wait dependent commands
    /// </summary>
   public class WaitDependentCommand : WaitCommand, IDependentCommand
    {
       #region Fields
       private ScriptTargetModel _axisTarget;
       #endregion
       //*******************************************************************


        // ReSharper disable once MemberCanBePrivate.Global
       public ScriptTargetModel AxisTarget
       {
           get { return _axisTarget; }
           set
           {
               _axisTarget = value;
               // With no name yet, the refresh waits for the first `NameChanged` event.
               if (!string.IsNullOrEmpty(Name))
               {
                   RefreshDisplayName();
               }
               else
               {
                   NameChanged+=DependentCommand_NameChanged;
               }
           }
       }
       //**************************************************************
       //**************************************************************

       #region Function - DependentCommand_NameChanged
       
       // remove the event handler of the NameChanged event
       public void DependentCommand_NameChanged(object sender, NamedElementEventArgs e)
       {
           RefreshDisplayName();

           // The handler removes itself, so it refreshes the display name only once.
           NameChanged-=DependentCommand_NameChanged;
       }
       #endregion Function - DependentCommand_NameChanged

       //****************************************************************

       protected override string TimeoutPropertyName
       {
           get
           {
               // `WaitCommand` reads the timeout value from the property with this name.
               return "Timeout";
           }
       }
    }
}
