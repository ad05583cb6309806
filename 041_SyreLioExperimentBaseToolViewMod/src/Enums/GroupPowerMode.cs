namespace SyreLio.ExperimentBaseTool.ViewModel.Enums
{
    /// <summary>
    /// Chooses whose commands a group's context menu shows: the group, its children, or both.
    /// </summary>
    public enum GroupPowerMode
    {
        // Summary:
        //     The context menu of the group displays only commmands for the group
        GroupOnly,

        //
        // Summary:
        //     The context menu of the group displays only commmands for the group children
        //     nodes
        ChildrenOnly,

        //
        // Summary:
        //     The context menu of the group displays commmands for the group and for its
        //     children nodes
        GroupAndChildren,

        //
        // Summary:
        //     The target is no group: its own command is sent
        Target,
    }
}
