using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary>
    /// Command to save all unsaved files.
    /// </summary>
    public class ProgrammingModelSaveAllFilesCommand : BaseCommandEx
    {
        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if(programmingModel == null) return;

            // The save event runs before the reset, so handlers still see which files are unsaved.
            programmingModel.FireSaveUnsavedFiles();
            programmingModel.ResetUnsavedFiles();
        }

        /// <summary>
        /// Determines whether this instance can execute the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance can execute the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanExecute(object parameter)
        {
            // Always enabled while a programming model exists, even when nothing is unsaved.
            return GetProgrammingModel(parameter) != null;
        }
    }
}
