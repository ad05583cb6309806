/*
 * WPF commands that take a GMAS axis tool model as the command parameter, fetch a motion action by
 * type from the ActionsRepository singleton and run it on that model or on its CommandsToolModel.
 * If the parameter is not of the expected model type, a command does nothing. Motion library
 * failures (MMCException) reach the model's HandlerError as a numeric error code. Any other
 * exception reaches it as a category, a resource title and the message. CanExecute always returns
 * true, and CanExecuteChanged is never raised here, so these buttons stay enabled.
 */
using SyreLio.Controller.Action;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action;
using SyreLio.Tools.Action.GMAS;
using SyreLio.Tools.Command.Properties;
using SyreLio.Tools.Model.MultiAxesMotion;
using System;
using System.Windows.Input;

namespace SyreLio.Tools.Command.GMAS
{
    /// <summary>
    /// Stops the axis through the shared AxisStopAction.
    /// </summary>
    public class AxisStopCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var vm = parameter as GmasAxisMotionBaseToolModel;
            try
            {
                if (vm != null)
                {
                    // The direct cast throws InvalidCastException if the repository returns
                    // another type, and the general catch below reports it.
                    var action = (AxisStopAction)ActionsRepository.Instance.GetIAction(typeof(AxisStopAction));
                    // A GmasAxisMotionToolModel hands the action its CommandsToolModel. Any other
                    // base model is passed to the action as it is.
                    if (vm is GmasAxisMotionToolModel)
                    {
                        action.Execute((vm as GmasAxisMotionToolModel).CommandsToolModel);
                    }
                    else
                    {
                        action.Execute(vm);
                    }
                }
            }
            catch (MMCException ex)
            {
                // The library error enum is cast to int so the numeric HandlerError overload is
                // used.
                vm.HandlerError((int)ex.MMCError);
            }
            catch (Exception ex)
            {
                vm.HandlerError("MultiMotion", Resources.Stop, ex.Message);
            }
        }
    }

    /// <summary>
    /// Stops repetitive motion by calling KillRepetitive on the selected target's axis directly,
    /// without going through the action repository.
    /// </summary>
    public class AxisStopRepetitiveCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var vm = parameter as GmasAxisMotionBaseToolModel;
            try
            {
                if (vm != null)
                {
                    // The as-cast gives null for targets that are not GMASNetworkTargetModel. The
                    // resulting NullReferenceException on the next line is reported through the
                    // general catch with the StopRepetitive title.
                    var model = vm.SelectedTarget as GMASNetworkTargetModel;
                    model.Axis.KillRepetitive();
                }
            }
            catch (MMCException ex)
            {
                vm.HandlerError((int)ex.MMCError);
            }
            catch (Exception ex)
            {
                vm.HandlerError("GmasMotion", Resources.StopRepetitive, ex.Message);
            }
        }
    }

    /// <summary>
    /// Sets the axis's current position to zero through AxisZeroPositionAction. It dispatches to
    /// CommandsToolModel or to the base model in the same way as AxisStopCommand.
    /// </summary>
    public class AxisZeroPositionCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var vm = parameter as GmasAxisMotionBaseToolModel;
            try
            {
                if (vm != null)
                {
                    var action = (AxisZeroPositionAction)ActionsRepository.Instance.GetIAction(typeof(AxisZeroPositionAction));
                    if (vm is GmasAxisMotionToolModel)
                    {
                        action.Execute((vm as GmasAxisMotionToolModel).CommandsToolModel);
                    }
                    else
                    {
                        action.Execute(vm);
                    }
                }
            }
            catch (MMCException ex)
            {
                vm.HandlerError((int)ex.MMCError);
            }
            catch (Exception ex)
            {
                vm.HandlerError("MultiMotion", Resources.ZeroPositionInCommand, ex.Message);
            }
        }
    }

    /// <summary>
    /// Runs the second torque command. Only GmasAxisMotionToolModel parameters are accepted,
    /// because the command needs CommandsToolModel.
    /// </summary>
    public class AxisMoveTorque2Command : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var vm = parameter as GmasAxisMotionToolModel;
            try
            {
                if (vm != null)
                {
                    // One AxisMoveTorqueAction serves all three torque commands, and only this
                    // number differs between them. It has to be written to the shared
                    // CommandsToolModel before Execute, or the action sees whatever number was set
                    // last.
                    vm.CommandsToolModel.TorqueCommandNumber = 2;
                    // The as-cast yields null if another type is registered. The call below would
                    // then throw, and the general catch would report it.
                    var action = ActionsRepository.Instance.GetIAction(typeof(AxisMoveTorqueAction)) as AxisMoveTorqueAction;
                    action.Execute(vm.CommandsToolModel);
                }
            }
            catch (MMCException ex)
            {
                vm.HandlerError((int)ex.MMCError);
            }
            catch (Exception ex)
            {
                vm.HandlerError("MultiMotion", Resources.MoveTorque, ex.Message);
            }
        }
    }

    /// <summary>
    /// Same flow as the second torque command, with TorqueCommandNumber set to 1.
    /// </summary>
    public class AxisMoveTorque1Command : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var vm = parameter as GmasAxisMotionToolModel;
            try
            {
                if (vm != null)
                {
                    // Written before the action runs, as in the other torque commands.
                    vm.CommandsToolModel.TorqueCommandNumber = 1;
                    var action = ActionsRepository.Instance.GetIAction(typeof(AxisMoveTorqueAction)) as AxisMoveTorqueAction;
                    action.Execute(vm.CommandsToolModel);
                }
            }
            catch (MMCException ex)
            {
                vm.HandlerError((int)ex.MMCError);
            }
            catch (Exception ex)
            {
                vm.HandlerError("MultiMotion", Resources.MoveAbsolute, ex.Message);
            }
        }
    }

    /// <summary>
    /// Same flow again, with TorqueCommandNumber set to 3.
    /// </summary>
    public class AxisMoveTorque3Command : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var vm = parameter as GmasAxisMotionToolModel;
            try
            {
                if (vm != null)
                {
                    vm.CommandsToolModel.TorqueCommandNumber = 3;
                    var action = ActionsRepository.Instance.GetIAction(typeof(AxisMoveTorqueAction)) as AxisMoveTorqueAction;
                    action.Execute(vm.CommandsToolModel);
                }
            }
            catch (MMCException ex)
            {
                vm.HandlerError((int)ex.MMCError);
            }
            catch (Exception ex)
            {
                vm.HandlerError("MultiMotion", Resources.MoveAbsolute, ex.Message);
            }
        }
    }

    /// <summary>
    /// Removes an axis motion panel through DeleteAxisMotionViewAction. It has no try/catch, so any
    /// exception propagates to the caller instead of reaching HandlerError.
    /// </summary>
    public class GmasDeleteAxisMotionPanelCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var vm = parameter as GmasAxisMotionBaseToolModel;
            if (vm != null)
            {
                // The action is resolved through GetInstance() and cast to the generic
                // IActionBaseExt<IToolModel>. Unlike the motion commands, it always receives the
                // model itself, never CommandsToolModel.
                var action = (IActionBaseExt<SyreLio.Tools.Model.IToolModel>)ActionsRepository.GetInstance().GetIAction(typeof(DeleteAxisMotionViewAction));
                action.Execute(vm);
            }
        }
    }
}
