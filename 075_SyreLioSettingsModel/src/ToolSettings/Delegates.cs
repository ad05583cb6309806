/*
 * Declares CustomIndexChanged as a delegate type that takes no arguments and returns nothing.
 */
namespace SyreLio.Settings.Model.ToolSettings
{
    public delegate void CustomIndexChanged();

}
