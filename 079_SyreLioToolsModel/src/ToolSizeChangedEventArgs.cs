/*
 * Pair of flags telling handlers whether to reset the view width and height to their defaults.
 * Both are set only by the constructor.
 */
namespace SyreLio.Tools.Model
{
    public class ToolSizeChangedEventArgs
    {
        public ToolSizeChangedEventArgs(bool setViewWidthToDefault, bool setViewHeightToDefault)
        {
            SetViewWidthToDefault = setViewWidthToDefault;
            SetViewHeightToDefault = setViewHeightToDefault;
        }
        public bool SetViewWidthToDefault
        { get; private set; }
        public bool SetViewHeightToDefault
        { get; private set; }
    }
}
