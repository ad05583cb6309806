namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    /// <summary>
    /// This enum define all types of TreeModel type
    /// </summary>
    public enum TypeTreeModel
    {
        /// <summary>
        /// Tree kinds; EtherCAT is zero, so an unset tree model reads as EtherCAT.
        /// </summary>
        EtherCAT,

        Diagnostic
    }
}
