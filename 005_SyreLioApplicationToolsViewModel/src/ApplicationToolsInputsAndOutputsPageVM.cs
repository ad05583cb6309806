/*
 * Reuses the inherited inputs and outputs page, only giving it page ID 5.
 */
using SyreLio.Tuner.ViewModel;

namespace SyreLio.ApplicationTools.ViewModel
{
    public class ApplicationToolsInputsAndOutputsPageVM : InputsAndOutputsPageVM
    {
        public ApplicationToolsInputsAndOutputsPageVM()
        {
            ID = 5;
        }
    }
}
