namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    using SyreLio.GmasIEC61131Programming.View.Menu;

    /// <summary>
    /// The show context menu function blocks IEC command.
    /// </summary>
    public sealed class ShowContextMenuFunctionBlocksIECCommand : ContextMenuShowCommand
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowContextMenuFunctionBlocksIECCommand"/> class.
        /// </summary>
        public ShowContextMenuFunctionBlocksIECCommand()
            : base("GmasIECProgrammingContextMenuFunctionBlocks")
        {
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The can show context menu.
        /// </summary>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/> .
        /// </returns>
        public override bool CanShowContextMenu(object parameter)
        {
            // check the model
            var model = this.GetProjectModel(parameter);
            // The project model is checked first; without it the menu is never offered, whatever
            // the base class would decide.
            if (model == null)
            {
                return false;
            }

            // check the tree view
            var treeView = this.GetTreeView(parameter);
            // A missing tree view also suppresses the menu before the base rule is consulted.
            if (treeView == null)
            {
                return false;
            }

            return base.CanShowContextMenu(parameter);
        }

        #endregion
    }
}
