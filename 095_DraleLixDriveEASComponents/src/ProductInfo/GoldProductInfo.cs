/*
 * Extends GallerexProductInfo with one settable GoldFeedbackType property and an empty
 * parameterless constructor.
 */
using DraleLix.Drive.EASComponents.UploadsAndDownloads;

namespace DraleLix.Drive.EASComponents.ProductInfo
{
    public class GoldProductInfo : GallerexProductInfo
    {
        public GoldFeedbackType FeedbackType { get; set; }

        public GoldProductInfo()
        { }
    }
}
