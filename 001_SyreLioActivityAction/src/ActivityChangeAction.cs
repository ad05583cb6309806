/*
 * Switches the application's current activity. Each concrete action supplies only an activity
 * model type, and the shared Execute does the rest: it deactivates the old activity's toolset,
 * looks up the new model by that type, posts a status message and activates the new model's
 * toolset. It then makes the model current and records the type's Name in the current settings.
 * That stored name is the key the toolset change action later uses when it saves persistent
 * toolsets.
 */
using SyreLio.Controller.Action;
using SyreLio.Activity.Model;
using System;
using SyreLio.Core.Model;
using SyreLio.Main.Model;

namespace SyreLio.Activity.Action
{
    /// <summary>
    /// Implements activity change implementation
    /// </summary>
    public abstract class ActivityChangeAction : IActionBase
    {
        #region Implement IActionBase

        /// <summary>
        /// Subclasses differ only in MyActivityType, so every activity switch follows this same
        /// sequence.
        /// </summary>
        public void Execute()
        {
            IActivityModel current = MainModel.Instance.CurrentActivity;
            if (current != null && current.CurrentToolset != null)
            {
                // The old toolset is deactivated before the lookup, so it is released even when
                // the lookup yields nothing.
                current.CurrentToolset.Deactivate();
            }

            // The concrete type is the lookup key, for example
            // typeof(DriveProgrammingActivityModel) for DriveProgrammingSelectionAction.
            IActivityModel activityModel = ActivityModelRepository.Instance[MyActivityType];

            StatusModel model = MainModel.Instance.StatusModel;
            // The message uses the type's Name, so it is posted whether or not the lookup found a
            // model.
            model.PostFormattedDefaultMessage("CurrentActivity", MyActivityType.Name);

            if (activityModel != null && activityModel.CurrentToolset != null)
            {
                activityModel.CurrentToolset.Activate();
            }

            // If the lookup yielded null, no toolset was activated and CurrentActivity becomes
            // null, after which ChangeToolsetAction returns without doing anything.
            MainModel.Instance.CurrentActivity = activityModel;

            var sm = EASApplicationContext.Instance.CurrentSettingsModel;
            // This Name, such as "GmasProgrammingActivityModel", is the key under which
            // ChangeToolsetAction stores persistent toolset names.
            sm.ActivityType = MyActivityType.Name;
            // The workspace tree is refreshed only when it filters out non-relevant devices, and
            // only after both the current activity and the settings have been updated.
            if (sm.WorkspaceTree.FilterNonRelevantDevices) MainModel.Instance.Workspace.RefreshWorkspaceTree();
        }

        #endregion

        #region Abstract properties
        /// <summary>
        /// Currently requested activity type
        /// </summary>
        protected abstract Type MyActivityType { get; }
        #endregion
    }

    internal class NotEmplementedAction : IActionBase
    {

        #region Implementation of IActionBase

        public void Execute()
        {
            
        }

        #endregion
    }

    /// <summary>
    /// Implements GMAS setup and motion activity change
    /// </summary>
    public class GmasSetupAndMotionActivitySelectionAction : ActivityChangeAction
    {
        #region Impmenet abstract members

        protected override Type MyActivityType
        {
            get { return typeof(GmasSetupAndMotionActivityModel); }
        }
        #endregion
    }

    /// <summary>
    /// Implements GMAS programming activity change
    /// </summary>
    public class GmasProgrammingActivitySelectionAction : ActivityChangeAction
    {
        #region Impmenet abstract members

        protected override Type MyActivityType
        {
            get { return typeof(GmasProgrammingActivityModel); }
        }

        #endregion
    }

    /// <summary>
    /// Implements drive programming activity change
    /// </summary>
    public class DriveProgrammingSelectionAction : ActivityChangeAction
    {
        #region Impmenet abstract members
        protected override Type MyActivityType
        {
            get { return typeof(DriveProgrammingActivityModel); }
        }
        #endregion
    }

    /// <summary>
    /// Implements drive setup activity change
    /// </summary>
    public class DriveSetupAndMotionActivitySelectionAction : ActivityChangeAction
    {
        #region Impmenet abstract members

        protected override Type MyActivityType
        {
            get { return typeof(DriveSetupAndMotionActivityModel); }
        }

        #endregion
    }

    /// <summary>
    /// Implements system configuration activity change
    /// </summary>
    public class SystemConfigurationActivitySelectionAction : ActivityChangeAction
    {
        #region Impmenet abstract members

        protected override Type MyActivityType
        {
            get { return typeof(SystemConfigActivityModel); }
        }

        #endregion
    }

   
}
