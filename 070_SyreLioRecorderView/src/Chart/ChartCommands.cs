/*
 * Declares a routed UI command for saving to referenced signals, which views can handle through
 * CommandBindings and invoke from menus or buttons.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace SyreLio.Recorder.View.Chart
{
    public static class ChartCommands
    {
        public static readonly RoutedUICommand SaveToReferencedSignals = new RoutedUICommand("Save to referenced signals",
                                                                                             "SaveToReferencedSignals",
                                                                                             typeof(Label));
    }
}
