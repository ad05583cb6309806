/*
 * Lists the four border and title-bar styles for dialog windows.
 */
namespace SyreLio.Core.UI.DynamicDialog
{
    public enum WindowStyleEnum
    {
        None,
        SingleBorderWindow,
        ThreeDBorderWindow,
        ToolWindow,
    }
}
