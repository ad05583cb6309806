/*
 * Selects whether a search covers the current document or the whole project.
 */
namespace SyreLio.GmasIEC61131Programming.ViewModel.Find
{
    public enum ScopeForFinding
    {
        CurrentDocument,
        CurrentProject
    }
}
