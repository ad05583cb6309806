namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    using SyreLio.Common.Interfaces;
    using SyreLio.GmasIEC61131Programming.Model;

    /// <summary>
    /// Solution Info Command. 
    /// </summary>
    public class SolutionInfoIECCommand : BaseCommandEx, IProgrammingSolutionProvider
    {    
       #region BaseCommandEx members

        /// <summary>
        /// Executes logic.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        public override void Execute(object parameter)
        {            
            // Each execution replaces the exposed info with a new instance. Until the first
            // execution the property is null.
            this.ProgrammingSolutionInfo = new IECSolutionInfo();
        }

        /// <summary>
        /// Determines whether a command can be executed in its current state.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        /// <returns>True if this command can be exectued otherwise false.</returns>
        public override bool CanExecute(object parameter)
        {
            // This command is always enabled. It has no dependency on the tool or project state.
            return true;      
        }

        #endregion

        /// <summary>
        /// Gets the programming solution info.
        /// </summary>
        public IProgrammingSolutionInfo ProgrammingSolutionInfo { get; private set; }
    }
}
