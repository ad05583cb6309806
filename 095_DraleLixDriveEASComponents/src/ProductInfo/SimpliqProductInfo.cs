/*
 * Extends GallerexProductInfo with one settable SimpliqFeedbackType property and an empty
 * parameterless constructor.
 */
using DraleLix.Drive.EASComponents.UploadsAndDownloads;

namespace DraleLix.Drive.EASComponents.ProductInfo
{
    public class SimpliqProductInfo : GallerexProductInfo
    {
        public SimpliqFeedbackType FeedbackType { get; set; }
        
        public SimpliqProductInfo()
        { }
    }
}
