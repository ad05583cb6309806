/*
 * Sends a stored command string to a target model as a UI command and reports failure through the
 * shared error dispatching service. Execute does nothing without a model or with a blank command.
 */
namespace SyreLio.Target.Model.ErrorHandling
{
    using System;
    using System.Windows.Input;

    using Common.Logging;

    using ErrorProcessing;
    using Properties;

    public class ResetErrorCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ResetErrorCommand));
        public ResetErrorCommand(TargetModel targetModel, string command)
        {
            TargetModel = targetModel;
            Command = command;
        }

        public TargetModel TargetModel { get; set; }
        public string Command { get; set; }

        /// <summary>
        /// Only the model is checked, so a blank Command still reports executable while Execute
        /// then returns without sending.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return TargetModel != null;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            if (TargetModel == null || String.IsNullOrWhiteSpace(Command))
            {
                return;
            }

            // Starting empty gives the Contains check below a string when the send throws.
            String response = String.Empty;
            bool isError = false;

            try
            {
                TargetModel.SendCommand(Command, out response, 1000);
            }
            catch (Exception)
            {
                isError = true;
            }

            // A reply containing "Failed" counts as failure even without an exception; the match
            // is case-sensitive.
            if (response.Contains("Failed"))
            {
                isError = true;
            }

            // Both failure paths show one message, formatted with the command text.
            if (isError)
            {
                ErrorDispatchingService.Instance.ShowDriveCommandErrorMessage(Command, 
                    String.Format(Resources.FailedResetingEncoderError_Command, Command));
            }
        }
    }
}
