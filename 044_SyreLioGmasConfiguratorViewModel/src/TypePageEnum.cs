namespace SyreLio.GmasConfigurator.ViewModel
{
    /// <summary>
    /// The kind of target a configurator page serves: the pages of the selected target's kind
    /// are enabled, the others disabled.
    /// </summary>
    public enum TypePageEnum
    {
        /// <summary>An axis of the controller.</summary>
        Axis,
        /// <summary>An axis group of the controller.</summary>
        Group,
        /// <summary>The controller itself.</summary>
        Gmas,
        /// <summary>The axis pages, under the name the apply-to-axes command gives them.</summary>
        PageAxes = Axis,
        /// <summary>The axis parameter pages, under the name the apply-to-all-axes command gives them.</summary>
        Parameters = Axis
    }
}
