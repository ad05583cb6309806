/*
 * Command that turns event logging off by clearing the model's LogActivate flag. It is the mirror
 * of StartCommand and is enabled only while a logger model is assigned and logging is active. Its
 * ToolModel setter moves the LogActivateChangedEvent subscription to the new model, so the button
 * state follows the flag whichever command or code path changes it.
 */
using System;

using SyreLio.Core.UI.WPF;
using SyreLio.Tools.Model;

namespace SyreLio.GMASEventLogger.ViewModel.Commands
{
    public class StopCommand : CommandImpl, ICommandWithToolModel
    {
        private MaestroEventLoggerToolModel maestroEventLoggerToolModel;

        #region Overrides of CommandImpl

        public override bool CanExecute(object parameter)
        {
            // Enabled exactly when StartCommand is disabled, given the same model.
            return (maestroEventLoggerToolModel != null) && maestroEventLoggerToolModel.LogActivate;
        }

        public override void Execute(object parameter)
        {
            if (maestroEventLoggerToolModel != null)
            {
                // Clearing the flag should, through the change event, re-enable StartCommand and
                // disable this command.
                maestroEventLoggerToolModel.LogActivate = false;
            }
            
        }

        #endregion

        #region Implementation of ICommandWithToolModel

        /// <summary>
        /// The tool model
        /// </summary>
        public IToolModel ToolModel
        {
            get
            {
                return maestroEventLoggerToolModel;
            }
            set
            {
                // Detaches from the old model before replacing the reference, so the handler is
                // not left attached to two models.
                if (maestroEventLoggerToolModel != null)
                {
                    maestroEventLoggerToolModel.LogActivateChangedEvent -= maestroEventLoggerToolModel_LogActivateChangedEvent;
                }

                // `as` turns any other model type into null, which disables the command.
                maestroEventLoggerToolModel = value as MaestroEventLoggerToolModel;
               
                if (maestroEventLoggerToolModel != null)
                {
                    maestroEventLoggerToolModel.LogActivateChangedEvent += maestroEventLoggerToolModel_LogActivateChangedEvent;
                }
            }
        }

        #endregion

        #region Private Methods

        private void maestroEventLoggerToolModel_LogActivateChangedEvent(object sender, EventArgs e)
        {
            // Refreshes CanExecute after each change of the logging flag.
            RaiseCanExecute();
        }

        #endregion
    }
}
