namespace SyreLio.Core.UI.WPF.AttachProperties
{
    /// <summary>
    /// Inteface that is used for copying data from master content to target content using ListContentBehavior
    /// </summary>
    public interface IListItemConverter
    {
        /// <summary>
        /// Converts from master list item to target list item.
        /// </summary>
        /// <param name="masterListItem">The master list item.</param>
        /// <returns>The corresponded target object</returns>
        object Convert(object masterListItem);

        /// <summary>
        /// applies values from target to master item
        /// </summary>
        /// <param name="targetListItem">item that was changed that holds the changed values</param>
        /// <returns>corresponded property of master to be changed</returns>
        object ConvertBack(object targetListItem);
    }
}
