/*
 * Contract for an output compare view model that holds the tool model, applies changed parameters
 * and flags whether any parameter failed.
 */
using SyreLio.Tuner.Model;

namespace SyreLio.ApplicationTools.Model.OutputCompare
{
    public interface IOutputCompareVM
    {
        bool ApplyChangedParams();
        ParametersToolModelWithPages ToolModel { get; set; }
        bool HasFailedParam { get; set; }
    }
}
