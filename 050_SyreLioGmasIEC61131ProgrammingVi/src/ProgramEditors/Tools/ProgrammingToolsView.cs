/*
 * Names the dictionary and properties tool kinds and declares an owner exposing
 * ProgrammingToolsView.
 */
namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    public enum ProgrammingToolType
    {
        Dictionary,
        Properties
    }

    public interface IProgrammingToolsOwner
    {
        ProgrammingToolsView ProgrammingTools { get; }
    }
}
