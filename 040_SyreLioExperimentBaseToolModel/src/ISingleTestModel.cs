using System.ComponentModel;
using SyreLio.Core.Base.Elements;

namespace SyreLio.ExperimentBaseTool.Model
{
    /// <summary>
    /// One test of an experiment's test list, as the settings models and view models keep it: a
    /// table row (Index) whose edits raise PropertyChanged.
    /// </summary>
    public interface ISingleTestModel : ITableRow, INotifyPropertyChanged
    {
        int TestID { get; set; }

        string TestName { get; set; }
    }
}
