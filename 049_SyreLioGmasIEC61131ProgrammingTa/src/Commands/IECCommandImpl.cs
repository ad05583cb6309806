/*
 * Adapts commands that receive a ProgrammingModel so they can call task commands that expect an
 * object array. Each concrete subclass only chooses which registered command to forward to. The
 * base class builds the array from the model and its active project, in that order. This is the
 * shape that OngoingTaskCommand.GetContext wraps into an OngoingTaskContext.
 */
using SyreLio.Controller.Command;
using SyreLio.Core.UI.WPF;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project;
using SyreLio.GmasIEC61131Programming.Model;
using System.Windows.Input;

namespace SyreLio.GmasIEC61131Programming.Tasks.Commands
{
    public abstract class IECCommandImpl : CommandImpl
    {      
        /// <summary>
        /// Resolved on every access. A null result makes Execute do nothing and CanExecute return
        /// false.
        /// </summary>
        protected abstract ICommand InnerCommand { get; }

        public override void Execute(object parameter)
        {
            if (InnerCommand == null) return;

            // Any parameter that is not a ProgrammingModel, including null, is ignored by Execute
            // and disables the command in CanExecute.
            var toolModel = parameter as ProgrammingModel;
            if (toolModel == null) return;

            // The order matters: the tool model comes first, then its active project, matching the
            // array the inner command unpacks into its context.
            InnerCommand.Execute(new object[] { toolModel, toolModel.ActiveProject });
        }

        public override bool CanExecute(object parameter)
        {
            if (InnerCommand == null) return false;
            
            var toolModel = parameter as ProgrammingModel;
            if (toolModel == null) return false;

            return InnerCommand.CanExecute(new object[] { toolModel, toolModel.ActiveProject });
        }
    }

    /// <summary>
    /// Each subclass looks up its inner command by type in CommandRepository on every access rather
    /// than holding a reference.
    /// </summary>
    public class StartProjectTaskCommandImpl : IECCommandImpl
    {
        protected override ICommand InnerCommand
        {
            get { return CommandRepository.Instance.GetCommand(typeof(StartProjectTaskCommand)); }
        }
    }

    public class StartDebuggingProjectTaskCommandImpl : IECCommandImpl
    {
        protected override ICommand InnerCommand
        {
            get { return CommandRepository.Instance.GetCommand(typeof(StartDebuggingProjectTaskCommand)); }
        }
    }

    public class StopProjectTaskCommandImpl : IECCommandImpl
    {
        protected override ICommand InnerCommand
        {
            get { return CommandRepository.Instance.GetCommand(typeof(StopProjectTaskCommand)); }
        }
    }

    public class StepOverProjectTaskCommandImpl : IECCommandImpl
    {
        protected override ICommand InnerCommand
        {
            get { return CommandRepository.Instance.GetCommand(typeof(StepOverProjectTaskCommand)); }
        }
    }

    public class PauseDebuggingProjectCommandImpl : IECCommandImpl
    {
        protected override ICommand InnerCommand
        {
            get { return CommandRepository.Instance.GetCommand(typeof(PauseDebuggingProjectIECCommand)); }
        }
    }
}
