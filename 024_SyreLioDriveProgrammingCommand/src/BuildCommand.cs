/*
 * Starts a build of the selected project by moving the build state machine to Build. When the
 * active single-axis target is in RUN or STOP or has its motor on, and is linked to the selected
 * project, the user must confirm and the drive is sent KL and MO=0 as needed first. CanExecute
 * combines the state machine's permission with the check of the registered DriveUPCompileCommand.
 */
using System.Windows.Input;
using Common.Logging;
using SyreLio.Controller.Command;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Programs;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF;
using SyreLio.DriveProgramming.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.DriveProgramming.Command
{
   public class BuildCommand : CommandImpl
   {
      public override void Execute(object parameter)
      {
         try
         {
            log.Debug("Strat BuildCommand");
            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            if (!CanExecute(parameter))
            {
               log.Warn("CanExecute == false");
               return;
            }



            SingleAxisTargetModel t = toolModel.ActiveTarget as SingleAxisTargetModel;

            if (t.CurrentStatus.ProgramStatus == ProgramStatus.RUN || t.CurrentStatus.ProgramStatus == ProgramStatus.STOP || t.MotorStatus)
            {
               // If the target is linked to another project or to none, the build starts without
               // prompting.
               var relationship = toolModel.UserProgramModel.GetModelByTargetName(t.Name);
               if (relationship != null && relationship.Project.ProjectName == toolModel.SelectedProject.ProjectName)
               {
                  var question = string.Format(Properties.Resources.BuildMustTurnOffMotorQuestion, relationship.Target);
                  if (MessagePanel.ShowQuestionMessagePanel(Properties.Resources.BuildProject, question, System.Windows.Forms.MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
                  {
                     return;
                  }
                  string cmdAck, cmdErrCode;
                  // KL is sent only in RUN or STOP and MO=0 only when the motor is on; a failed KL
                  // cancels the build silently, a failed MO=0 shows an error panel first.
                  if (t.CurrentStatus.ProgramStatus == ProgramStatus.RUN || t.CurrentStatus.ProgramStatus == ProgramStatus.STOP)
                  {
                     if (!t.SendCommandCheckErr("KL", out cmdAck, out cmdErrCode, 1000))
                     {
                        return;
                     }
                  }
                  if (t.MotorStatus)
                  {
                     if (!t.SendCommandCheckErr("MO=0", out cmdAck, out cmdErrCode, 1000))
                     {
                        MessagePanel.ShowErrorMessagePanel(Properties.Resources.UnableToDisableMotor, Properties.Resources.PleaseStopAndTryAgain, System.Windows.Forms.MessageBoxButtons.OK);
                        return;
                     }
                  }
               }
            }
            toolModel.BuildSM.ChangeState(BuildStates.Build);
         }
         finally
         {
            // The exit is logged on every path, including a CanExecute refusal and a declined
            // prompt.
            log.Debug("Exit BuildCommand");
         }
      }



      public override bool CanExecute(object parameter)
      {
         DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
         if (toolModel != null)
         {
            // When a DriveUPCompileCommand is registered in the class factory it must also accept
            // the same tool model; with none registered the state machine alone decides.
            bool canBuild = toolModel.BuildSM.CanChangeState(BuildStates.Build);

            if (canBuild)
            {
               ICommand cmd = ClassFactory.Instance.GetObject("DriveUPCompileCommand") as ICommand;
               if (cmd != null)
               {
                  canBuild = cmd.CanExecute(toolModel);
               }
            }

            return canBuild;
         }
         return false;
      }
      private static readonly ILog log = LogManager.GetLogger(typeof(BuildCommand));
   }
}
