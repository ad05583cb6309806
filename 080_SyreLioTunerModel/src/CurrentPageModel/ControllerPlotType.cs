/*
 * Two plot choices for the current page: the controller or its prefilter.
 */
namespace SyreLio.Tuner.Model.CurrentPageModel
{

    public enum ControllerPlotType
    {
        Controller,
        PreFilter
    }
}
