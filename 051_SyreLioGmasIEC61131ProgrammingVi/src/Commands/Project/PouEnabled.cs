/*
 * Names three enable states, one marking a unit that is not the main program.
 */
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public enum PouEnabled
    {
        Enabled,
        Diasabled,
        IsNotMainProgram
    }
}
