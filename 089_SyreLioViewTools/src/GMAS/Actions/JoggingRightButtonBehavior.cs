/*
 * Makes a jog button drive the axis to the right. The behavior looks up the right-jog start and
 * stop commands in CommandRepository by type and executes them with the tool model taken from the
 * button's DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Target.Model;
using SyreLio.Tools.Command.GMAS;
using System.Windows.Interactivity;
using SyreLio.Tools.Action.GMAS;
using DraleLix.GMAS.MMCLibDotNET;
using System.Windows.Threading;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.Tools.Model;

namespace SyreLio.View.Tools.GMAS.Actions
{
    public class JoggingRightButtonBehavior:JoggingButtonBehavior
    {
        protected override void StopJogging()
        {
            GmasAxisMotionToolModel toolModel = GetToolModel();
            StopJoggingRightCommand command = (StopJoggingRightCommand)CommandRepository.Instance.GetCommand(typeof(StopJoggingRightCommand));
            // If either the tool model or the command is missing, the call returns without doing
            // anything, so a release sends no stop in that case.
            if (toolModel == null || command == null)
            {
                return;
            }

            command.Execute(toolModel);
        }

        protected override void StartJogging()
        {
            GmasAxisMotionToolModel toolModel = GetToolModel();

            // The start command is looked up by its type in the same way as the stop command, and
            // both results must be present before it runs.
            AxisJoggingRightCommand command = (AxisJoggingRightCommand)CommandRepository.Instance.GetCommand(typeof(AxisJoggingRightCommand));
            if (toolModel == null || command == null)
            {
                return;
            }

            command.Execute(toolModel);
        }
    }
}
