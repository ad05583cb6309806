/*
 * Reuses the inherited summary page, only giving it page ID 8.
 */
using SyreLio.Tuner.ViewModel;

namespace SyreLio.ApplicationTools.ViewModel
{
    public class ApplicationToolsSummaryPageVM : SummaryPageVM
    {
        public ApplicationToolsSummaryPageVM()
        {
            ID = 8;
        }
    }
}
