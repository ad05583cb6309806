/*
 * Command that empties the event logger model's collected data. It can run only once a logger tool
 * model is assigned and that model is in online mode. Until then, CanExecute returns false and
 * Execute does nothing. The ToolModel setter moves the OnlineModeChangedEvent subscription to the
 * new model, so a change of online mode makes the command re-check whether it can run.
 */
using System;

using SyreLio.Core.UI.WPF;
using SyreLio.Tools.Model;

namespace SyreLio.GMASEventLogger.ViewModel.Commands
{
    /// <summary>
    /// Command for clear all the existing data
    /// </summary>
    public class ClearCommand : CommandImpl, ICommandWithToolModel
    {
        private MaestroEventLoggerToolModel maestroEventLoggerToolModel;

        #region Overrides of CommandImpl

        public override bool CanExecute(object parameter)
        {
            // Returns false while no model is set or the model is offline.
            return (maestroEventLoggerToolModel != null) && maestroEventLoggerToolModel.OnlineMode;
        }

        public override void Execute(object parameter)
        {
            if (maestroEventLoggerToolModel != null)
            {
                maestroEventLoggerToolModel.Clear();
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
                // Unhooking the old model first stops it from calling back into this command and
                // keeping it reachable after a swap.
                if (maestroEventLoggerToolModel != null)
                {
                    maestroEventLoggerToolModel.OnlineModeChangedEvent -= maestroEventLoggerToolModel_OnlineModeChangedEvent;
                }
                
                // Any other IToolModel type, or null, becomes null here, which leaves the command
                // disabled and unsubscribed.
                maestroEventLoggerToolModel = value as MaestroEventLoggerToolModel;
               
                if (maestroEventLoggerToolModel != null)
                {
                    maestroEventLoggerToolModel.OnlineModeChangedEvent += maestroEventLoggerToolModel_OnlineModeChangedEvent;
                }
            }
        }

        #endregion

        #region Private Methods

        private void maestroEventLoggerToolModel_OnlineModeChangedEvent(object sender, EventArgs e)
        {
            // Online mode affects CanExecute, so each change asks for it to be re-evaluated.
            RaiseCanExecute();
        }

        #endregion
    }
}
