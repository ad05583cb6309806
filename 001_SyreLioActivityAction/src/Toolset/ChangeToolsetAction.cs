/*
 * Makes a requested toolset the active one in the current activity, comparing toolsets by Name,
 * and logs how long the switch took. Execute deactivates the existing toolset if it differs from
 * the requested one. SetCurrentToolset then posts a status message, activates the new toolset and
 * assigns it. For persistent toolsets it also records the name in the settings under the activity
 * type name that the activity change action stored.
 */
using SyreLio.Activity.Model;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Utils;
using SyreLio.Main.Model;
using System;
using Common.Logging;
using SyreLio.Core.Model;

namespace SyreLio.Activity.Action.Toolset
{
    /// <summary>
    /// Change toolset action implementation
    /// </summary>
    public class ChangeToolsetAction : IActionBaseExt<IToolsetModel>
    {

        #region Implement IActionBase<IToolsetModel>

        /// <summary>
        /// Change toolset implementation
        /// </summary>
        /// <param name="toolsetModel">Toolset requested to be current activity active toolset</param>
        public void Execute(IToolsetModel toolsetModel)
        {
            // The start time is taken before the checks, so the early return below skips the
            // duration log.
            DateTime tstart = DateTime.Now;
            IActivityModel activity = MainModel.Instance.CurrentActivity;
            if (activity == null || toolsetModel == null)
                return;

            // Toolsets are compared by Name, not by reference. If the current toolset is "Motion"
            // and "Motion" is requested, neither this branch nor the next one runs.
            if (activity.CurrentToolset != null && activity.CurrentToolset.Name != toolsetModel.Name)
            {
                // deactivate currently active toolset
                activity.CurrentToolset.Deactivate();
            }

            // This also covers an activity that has no toolset yet, where nothing needs to be
            // deactivated.
            if (activity.CurrentToolset == null || activity.CurrentToolset.Name != toolsetModel.Name)
            {
                SetCurrentToolset(toolsetModel, activity);
            }
            TimeHelper.LogDuration(log, "ChangeToolsetAction", tstart);
        }

        private static void SetCurrentToolset(IToolsetModel toolsetModel, IActivityModel activity)
        {
            #region post message
            var currMsg = string.Format(Properties.Resources.CurrentToolsetMsg, toolsetModel.DisplayName);
            MainModel.Instance.StatusModel.PostDefaultMessage(currMsg);
            #endregion

            // Activation happens before the activity's CurrentToolset is replaced.
            toolsetModel.Activate();
            activity.CurrentToolset = toolsetModel;
            string activityName = EASApplicationContext.Instance.CurrentSettingsModel.ActivityType;
            var settings = EASApplicationContext.Instance.CurrentSettingsModel;
            // There is one entry per activity type name, overwritten on each persistent switch; a
            // non-persistent toolset leaves any stored entry unchanged.
            if (toolsetModel.Persistent)
                settings.CurrentToolsets[activityName] = toolsetModel.Name;
        }

        #endregion

        #region SE action unimplemented - never use this

        public void Execute()
        {
        }
        #endregion
        /// <summary>
        /// Shared logger that receives the duration line written at the end of Execute.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(ChangeToolsetAction));

    }
}
