using System;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;

namespace SyreLio.Workspace.Action
{
    /// <summary>
    /// Delegates saving to the injected Action, so what gets saved and where depends on that
    /// action.
    /// </summary>
    public class SaveSettingsAction : IActionBase
    {
        /// <summary>
        /// Gets or sets the action that saves the settings.
        /// </summary>
        /// <value>The settings save action.</value>
        public IActionBase Action { get; set; }

        private static readonly ILog log = LogManager.GetLogger(typeof(SaveSettingsAction));

        #region IActionBase ispapb

        public void Execute()
        {
            // With no action set, only an error is logged and nothing is saved.
            if (Action != null)
            {
                Action.Execute();
            }
            else
            {
                log.Error("SerilizeSettingsModelAction action is null");
            }
        }
        #endregion
    }
}
