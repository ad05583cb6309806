namespace DraleLix.Drive.EASComponents.UploadsAndDownloads
{
    /// <summary>
    /// Represnets a filter that is used in the upload operation in order to split the structure arrays in the basic units.  
    /// </summary>
    public class ParametersFilter
    {
        /// <summary>
        /// Creates an instance of ParameteresFilter.
        /// </summary>
        /// <param name="name">This is the name of the array. The format is XX - like AL.</param>
        /// <param name="filterType">This is the filter type that will determine how to arrange parameters in the upload operation.</param>
        public ParametersFilter(string name, ArrayFilterType filterType)
        {
            // FromIndex and ToIndex default to 0, so a PartialUpload filter made with this
            // constructor keeps only index 0.
            this.FromIndex = 0;
            this.ToIndex = 0;
            // Only the first two letters of a parameter name are compared with Name, ignoring
            // case, when filtering.
            this.Name = name;
            this.FilterType = filterType;
        }
        /// <summary>
        /// Creates an instance of ParameteresFilter.
        /// </summary>
        /// <param name="name">This is the name of the array. The format is XX - like AL.</param>
        /// <param name="filterType">This is the filter type that will determine how to arrange parameters in the upload operation.</param>
        /// <param name="fromIndex">This will be used if the filter type is partial upload.</param>
        /// <param name="toIndex">This will be used if the filter type is partial upload.</param>
        public ParametersFilter(string name, ArrayFilterType filterType, int fromIndex, int toIndex)
            : this(name, filterType)
        {
            this.FromIndex = fromIndex;
            // Both bounds are inclusive. A ToIndex past the array end is clamped only when
            // counting.
            this.ToIndex = toIndex;
        }
        /// <summary>
        /// This is the name of the array or parameter. The format is XX - like AL.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// This is the filter type that will determine how to arrange parameters in the upload operation.
        /// </summary>
        public ArrayFilterType FilterType { get; set; }
        /// <summary>
        /// This will be used if the filter type is partial upload.
        /// </summary>
        public int FromIndex { get; set; }
        /// <summary>
        /// This will be used if the filter type is partial upload.
        /// </summary>
        public int ToIndex { get; set; }
    }
}
