using System.Collections;
using System.ComponentModel;

namespace SyreLio.Core.UI.WPF.TableEditor
{
    /// <summary>
    /// Raised before sheets of a table editor close; SheetModels holds the closing sheets
    /// (SheetBaseModel items), and setting Cancel keeps them all open.
    /// </summary>
    public class ClosingSheetsEventArgs : CancelEventArgs
    {
        public ClosingSheetsEventArgs(IEnumerable sheetModels)
        {
            SheetModels = sheetModels;
        }

        public IEnumerable SheetModels
        {
            get; private set;
        }
    }
}
