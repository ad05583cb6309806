/*
 * Turns a button into a hold-to-jog control for one motion axis: a press starts jogging when the
 * axis is not moving, and the release stops it. The axis is reached through the button's
 * DataContext, read as a GmasAxisMotionToolModel whose selected target is a
 * GMASNetworkTargetModel. That axis's status word decides whether it counts as moving. Subclasses
 * supply the direction through StartJogging and StopJogging. Mouse handlers and DoJogging queue
 * their work on the application dispatcher at Background priority, and jogStartedByPress carries
 * state from the press to the release.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Command.GMAS;
using SyreLio.Tools.Model.MultiAxesMotion;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace SyreLio.View.Tools.GMAS.Actions
{
    public abstract class JoggingButtonBehavior:Behavior<UIElement>
    {
        /// <summary>
        /// Set only when the attached element is a Button. Any other element gets no mouse
        /// handlers, so the behavior does nothing.
        /// </summary>
        protected  Button Button;
        /// <summary>
        /// Set when a press has started jogging and cleared on every release. This lets a release
        /// stop a jog even when the status read then does not report motion.
        /// </summary>
        private bool jogStartedByPress;
        protected abstract void StartJogging();
        protected abstract void StopJogging();

        protected override void OnAttached()
        {
            base.OnAttached();
            Button = AssociatedObject as Button;
            if (Button != null)
            {
                Button.PreviewMouseUp += OnUp;
                Button.PreviewMouseDown += OnDown;
            }
        }

        protected override void OnDetaching()
        {
            if (Button != null)
            {
                Button.PreviewMouseUp -= OnUp;
                Button.PreviewMouseDown -= OnDown;
                Button = null;
            }
            base.OnDetaching();
        }

        protected GmasAxisMotionToolModel GetToolModel()
        {
            var element = AssociatedObject as FrameworkElement;
            if (element != null && element.DataContext != null)
            {
                return element.DataContext as GmasAxisMotionToolModel;
            }
            return null;
        }
        protected GMASNetworkTargetModel GetNetworkTargetModel()
        {
            GmasAxisMotionToolModel toolModel = GetToolModel();
            if (toolModel == null || toolModel.CommandsToolModel == null || toolModel.CommandsToolModel.SelectedTarget== null)
            {
                return null;
            }

            return toolModel.CommandsToolModel.SelectedTarget as GMASNetworkTargetModel;
        }

        protected DraleLix.GMAS.MMCLibDotNET.MMCSingleAxis GetAxis()
        {
            GMASNetworkTargetModel targetModel = GetNetworkTargetModel();
            if (targetModel == null)
            {
                return null;
            }
            return targetModel.Axis;
        }

        protected DevicePLCStatus GetPlcStatus()
        {
            GMASNetworkTargetModel targetModel = GetNetworkTargetModel();
            if (targetModel == null)
            {
                // With no target, this returns the release-trigger flag, which IsAxisInMotion
                // treats as not moving. A press then still calls StartJogging, and the subclass
                // decides what to do.
                return DevicePLCStatus.MMC_WAITING_EXT_TRIG_RELEASE;
            }
            // The raw status word is cast to the flag enum, and callers test single bits with
            // bitwise AND.
            return (DevicePLCStatus)targetModel.Axis.ReadStatus();
        }

        protected bool IsAxisWasStopped()
        {
            DevicePLCStatus status = GetPlcStatus();
            // Either the start-trigger flag or the standstill flag counts as stopped. This is not
            // the exact negation of IsAxisInMotion, which checks the release-trigger flag instead
            // of the start-trigger flag.
            if ((status & (DevicePLCStatus.MMC_WAITING_EXT_TRIG_START)) == (DevicePLCStatus.MMC_WAITING_EXT_TRIG_START))
            {
                return true;
            }
            if ((status & (DevicePLCStatus.STAND_STILL)) == (DevicePLCStatus.STAND_STILL))
            {
                return true;
            }
            return false;
        }

        protected bool IsAxisInMotion()
        {
            DevicePLCStatus status = GetPlcStatus();
            // Moving means neither the release-trigger flag nor the standstill flag is set. For
            // example, a status with STAND_STILL set gives false, so a press would start jogging.
            return !((status & (DevicePLCStatus.MMC_WAITING_EXT_TRIG_RELEASE)) == (DevicePLCStatus.MMC_WAITING_EXT_TRIG_RELEASE))
                && !((status & (DevicePLCStatus.STAND_STILL)) == (DevicePLCStatus.STAND_STILL));
        }
        protected void DoJogging()
        {
            // Toggles the axis: a moving axis is stopped, otherwise jogging starts. The check runs
            // when the queued action executes, not at the time of the call.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
               new Action(delegate()
               {
                   if (IsAxisInMotion())
                   {
                       StopJogging();
                   }
                   else
                   {
                       StartJogging();
                   }
               }));
        }
        private void OnDown(object sender, MouseButtonEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                new Action(delegate()
                {
                    // A press on an axis that is already moving does nothing and leaves
                    // jogStartedByPress false.
                    if (!IsAxisInMotion())
                    {
                        jogStartedByPress = true;
                        StartJogging();
                    }
                }));
        }

        private void OnUp(object sender, MouseButtonEventArgs e)
        {
            // Stops an axis that is moving when this runs, or one this press started; otherwise
            // releasing sends nothing.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
               new Action(delegate()
               {
                   if (IsAxisInMotion() || jogStartedByPress)
                   {
                       StopJogging();
                   }
                   // Cleared after each release, so a later release without a new start stops only
                   // an axis that is actually moving.
                   jogStartedByPress = false;
               }));
        }
    }
}
