/*
 * Re-applies the DifferenceTypeDisplay mask to the stored comparison result without reading the
 * files again, replacing ComparationDisplay.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Tools.Model;

namespace SyreLio.Tools.Action
{
    public class FilterCommand : IActionBaseExt<ParametersComparisonModel>
    {
        #region Implementation of IActionBase

        public void Execute(ParametersComparisonModel param)
        {
            // When no comparison has run yet, or the last one was cleared, the display is left
            // unchanged.
            if (param.ComparisonResult != null)
            {
                param.ComparationDisplay =
                    new ObservableCollection<Compare>(
                            param.ComparisonResult.Where(
                                compare => (compare.Different & param.DifferenceTypeDisplay) != 0)
                            .ToList());
            }
        }

        /// <summary>
        /// The parameterless overload does nothing.
        /// </summary>
        public void Execute()
        {
        }

        #endregion
    }
}
