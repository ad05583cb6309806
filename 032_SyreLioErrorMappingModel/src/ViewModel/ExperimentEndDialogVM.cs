using SyreLio.ErrorMapping.Model;

namespace SyreLio.ErrorMapping.ViewModel
{
    /// <summary>
    /// View model of the dialog shown when an error mapping experiment has ended: the run it
    /// reports on.
    /// </summary>
    public class ExperimentEndDialogVM
    {
        public ExperimentEndDialogVM(ErrorMappingRuntimeModel runTimeModel)
        {
            RunTimeModel = runTimeModel;
        }

        /// <summary>The run that ended.</summary>
        public ErrorMappingRuntimeModel RunTimeModel { get; private set; }
    }
}
