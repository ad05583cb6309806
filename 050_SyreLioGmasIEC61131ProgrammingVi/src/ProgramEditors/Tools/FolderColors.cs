namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    using System;

    /// <summary>
    /// The folder colors helper.
    /// </summary>
    public static class FolderColorsHelper
    {
        /// <summary>
        /// The folder colors.
        /// </summary>
        public enum FolderColors
        {
            /// <summary>
            /// The blue.
            /// </summary>
            Blue = 0,

            /// <summary>
            /// The green.
            /// </summary>
            Green = 1,

            /// <summary>
            /// The red.
            /// </summary>
            Red = 2,

            /// <summary>
            /// The gray.
            /// </summary>
            Gray = 3,

            /// <summary>
            /// The yellow.
            /// </summary>
            Yellow = 4
        }

        /// <summary>
        /// Convert string to color.
        /// </summary>
        /// <param name="color">
        /// The color.
        /// </param>
        /// <returns>
        /// The <see cref="FolderColors"/>.
        /// </returns>
        public static FolderColors String2Color(string color)
        {
            // Null, empty and unrecognised names all fall back to Yellow, so a stored value this
            // method does not know never throws and never yields Blue.
            if (!string.IsNullOrEmpty(color))
            {
                // ToUpper makes the match case-insensitive, so "blue", "Blue" and "BLUE" all map
                // to Blue; it uses the current culture.
                switch (color.ToUpper())
                {
                    case "BLUE":
                        return FolderColors.Blue;
                    case "GREEN":
                        return FolderColors.Green;
                    case "RED":
                        return FolderColors.Red;
                    case "GRAY":
                        return FolderColors.Gray;
                    case "YELLOW":
                        return FolderColors.Yellow;
                }
            }

            // Yellow doubles as the default colour, which keeps it symmetric with the default
            // branch of Color2String.
            return FolderColors.Yellow;
        }

        /// <summary>
        /// Convert enum to string.
        /// </summary>
        /// <param name="color">
        /// The color.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string Color2String(FolderColors color)
        {
            // The strings returned here are the same upper-case keys String2Color accepts, so a
            // round trip through both methods is lossless for every defined member.
            switch (color)
            {
                case FolderColors.Blue:
                    return "BLUE";
                case FolderColors.Green:
                    return "GREEN";
                case FolderColors.Red:
                    return "RED";
                case FolderColors.Gray:
                    return "GRAY";
                // Yellow and any value outside the enum, such as a cast integer, both map to
                // "YELLOW".
                default:
                    return "YELLOW";
            }
        }
    }
}
