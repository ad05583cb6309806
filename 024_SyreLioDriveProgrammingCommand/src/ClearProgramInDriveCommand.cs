/*
 * Clears the user program from a connected drive: the right-clicked target node or, without one,
 * the active target. When the drive is the active target and the debugger runs on it, the user is
 * asked first and StopDebugCommand is executed. ClearProgram sends KL to a program in RUN or STOP
 * before sending CP, and reports success only for a single-axis target with a known program
 * status.
 */
using System.Linq;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Controller.Command;
using SyreLio.Core.Programs;
using SyreLio.Core.UI;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF;
using SyreLio.DriveProgramming.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System.Windows.Forms;
using System;

namespace SyreLio.DriveProgramming.Command
{
   public class ClearProgramInDriveCommand : CommandImpl
   {
      public override void Execute(object parameter)
      {
         if (!CanExecute(parameter))
         {
            log.Warn("CanExecute == false");
            return;
         }
         DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
         // No target node selected, or an unnamed one, means the active target is cleared.
         if (toolModel.RightClickSelectionResults == null || toolModel.RightClickSelectionResults.SelectedNodeType != Core.UI.Tree.TreeNodeType.Target || string.IsNullOrEmpty(toolModel.RightClickSelectionResults.SelectedNodeName))
         {
            if (!CheckAndStopDebuggger(toolModel))
            {
               return;
            }
            if (ClearProgram(toolModel.ActiveTarget))
            {
               toolModel.InvokeOutputMessage("Program cleared successfuly");
            }
            return;
         }
         TargetModel trg = null;
         // A dotted node name denotes a gateway child; the text before the first dot is the parent
         // name, so a node named GW.2 is looked up under parent GW.
         if (toolModel.RightClickSelectionResults.SelectedNodeName.Contains('.'))
         {
            //this node is gateway child.
            string parentName = toolModel.RightClickSelectionResults.SelectedNodeName.Substring(0, toolModel.RightClickSelectionResults.SelectedNodeName.IndexOf('.'));
            trg = toolModel.Workspace.Targets.GetMaestroGatewayChild(parentName, toolModel.RightClickSelectionResults.SelectedNodeName);
         }
         else
         {
            trg = toolModel.Workspace.Targets.GetTarget(toolModel.RightClickSelectionResults.SelectedNodeName);
         }
         if (trg == null || !trg.Connected)
         {
            return;
         }
         // The debugger prompt applies only when the chosen target is the active target; other
         // targets are cleared directly.
         if (toolModel.ActiveTarget == trg)
         {
            if (!CheckAndStopDebuggger(toolModel))
            {
               return;
            }
         }
         if (ClearProgram(trg))
         {
            toolModel.InvokeOutputMessage(Properties.Resources.ProgramClearedSuccessfuly);
         }
      }

      private bool ClearProgram(TargetModel trg)
      {
         string ack;
         SingleAxisTargetModel sat = trg as SingleAxisTargetModel;
         // Non-single-axis targets and an UNKNOWN program status return false without sending
         // anything.
         ProgramStatus targetStatus = ProgramStatus.UNKNOWN;
         if (sat != null)
         {
            targetStatus = sat.CurrentStatus.ProgramStatus;
            if (targetStatus == ProgramStatus.UNKNOWN)
            {
               return false;
            }
            switch (targetStatus)
            {
               case ProgramStatus.RUN:
               case ProgramStatus.STOP:
                  // CP follows whatever KL returned; an exception from CP yields false.
                  trg.SendCommand("KL", out ack, 500);
                  break;
               default:
                  break;
            }
            try
            {
               sat.SendCommand("CP", out ack, 15000);
            }
            catch
            {
               return false;
            }
         }
         else
         {
            return false;
         }
         return true;
      }

      private bool CheckAndStopDebuggger(DriveUPtoolModel toolModel)
      {
         // Returns false only when the debugger runs on the active target and the user declines;
         // in every other case clearing may proceed, after StopDebugCommand when the user
         // confirms.
         if (toolModel.DebugModel.IsRunning() && toolModel.DebugModel.SingleAxisTarget == toolModel.ActiveTarget)
         {
            if (MessagePanel.ShowQuestionMessagePanel(Properties.Resources.DebuggerCurrentlyRunning, Properties.Resources.DebuggerCurrentlyRunningQuestion, MessageBoxButtons.OKCancel) != DialogResult.OK)
            {
               return false;
            }
            ICommand cmd = CommandRepository.Instance.GetCommand(typeof(StopDebugCommand));
            cmd.Execute(toolModel);
            return true;
         }
         return true;
      }

      public override bool CanExecute(object parameter)
      {
         DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
         if (toolModel == null)
         {
            return false;
         }
         TargetModel trg = null;
         // Without a right-click selection the active target must be connected; with one, the node
         // name is resolved as in Execute, including gateway children.
         if (toolModel.RightClickSelectionResults == null)
         {
            trg = toolModel.ActiveTarget;
            if (trg == null || !trg.Connected)
            {
               return false;
            }
         }
         else
         {
            if (toolModel.RightClickSelectionResults.SelectedNodeName.Contains('.'))
            {
               //this node is gateway child.
               string parentName = toolModel.RightClickSelectionResults.SelectedNodeName.Substring(0, toolModel.RightClickSelectionResults.SelectedNodeName.IndexOf('.'));
               trg = toolModel.Workspace.Targets.GetMaestroGatewayChild(parentName, toolModel.RightClickSelectionResults.SelectedNodeName);
            }
            else
            {
               trg = toolModel.Workspace.Targets.GetTarget(toolModel.RightClickSelectionResults.SelectedNodeName);
            }
            if (trg == null || !trg.Connected)
            {
               return false;
            }
         }
         SingleAxisTargetModel sat = trg as SingleAxisTargetModel;
         // Other target types and any other ProgramStatus value disable the command.
         if (sat != null && (sat.ProgramStatus == -1 || sat.ProgramStatus == 0)) //Runtime or Idle mode
         {
            return true;
         }
         return false;
      }
      private static readonly ILog log = LogManager.GetLogger(typeof(ClearProgramInDriveCommand));
   }
}
