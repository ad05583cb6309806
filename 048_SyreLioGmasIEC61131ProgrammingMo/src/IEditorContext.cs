using SyreLio.GmasIEC61131Programming.Wrappers.W5;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Interface of Editor context - readonly properties and Editor ref.
    /// </summary>
    public interface IEditorContext
    {
        /// <summary>
        /// Capability flags are settable so the provider can refresh them in UpdateEditorContext;
        /// Selection and Text are read-only snapshots.
        /// </summary>
        Edit Editor             { get; set; }
        bool IsModified         { get; set; }
        bool IsDebug            { get; set; }
        bool IsEmpty            { get; set; }
        bool CanSave            { get; set; }
        bool CanClear           { get; set; }
        bool CanCut             { get; set; }
        bool CanCopy            { get; set; }
        bool CanPaste           { get; set; }
        bool CanUndo            { get; set; }
        bool CanRedo            { get; set; }
        bool CanShowSpy         { get; set; }
        bool CanSelectAll       { get; set; }
        bool HasSelection       { get; set; }
        bool HasBreakpoint      { get; set; }
        bool HasTracepoint      { get; set; }
        string Selection        { get; }
        string Text             { get; }
    }


    /// <summary>
    /// Provides IEditorContext ability.
    /// </summary>
    public interface IEditorContextOwner
    {
        IEditorContext EditorContext { get; }
    }


    /// <summary>
    /// Provides ability to update Editor context.
    /// </summary>
    public interface IEditorContextProvider : IEditorContextOwner
    {
        /// <summary>
        /// Update context.
        /// </summary>
        void UpdateEditorContext();
    }
}
