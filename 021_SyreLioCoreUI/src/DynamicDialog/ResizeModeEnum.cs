/*
 * Lists the four ways a dialog window may be resized.
 */
namespace SyreLio.Core.UI.DynamicDialog
{
    public enum ResizeModeEnum
    {
        NoResize,
        CanMinimize,
        CanResize,
        CanResizeWithGrip,
    }
}
