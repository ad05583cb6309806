namespace SyreLio.GmasConfigurator.ViewModel
{
    /// <summary>
    /// Identifies a configurator page; each page view model and page model sets its own.
    /// </summary>
    public enum GmasConfiguratorPageModelID
    {
        Unknown = 0,
        Global,
        GroupUnits,
        MotionLimitsGroup,
        ProtectionsGroup,
        SettlingWindowGroup,
        AxisFeedbackModel,
        LimitsAndProtections,
        MotionLimitsModulus,
        SettlingWindow,
        FastReferenceSetting,
        ErrorPolicies,
        // Pages the commands and the ribbon name that this configurator does not hold.
        Motion_Time,
        Faults,
        Velocity,
        BiQuadSetback,
        /// <summary>The axis feedback page, under the name the ribbon gives it.</summary>
        AxisFeedBack = AxisFeedbackModel
    }
}
