/*
 * Defines the contract for an SFC level-two editor linked to a level-one editor, plus enums for
 * SFC object kinds, action qualifiers and editor event types. Through the interface, callers read
 * which step or transition and which qualifier the editor refers to, its title, its modified state
 * and its focused edit control. Its methods push code back to level one, switch debugging, set or
 * reset breakpoints and the step position, show errors and refresh context.
 */
using SyreLio.GmasIEC61131Programming.View.ProgramEditors;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo
{
    public enum SfcLevelTwoObjects
    {
        Step,
        Transition
    }

    public enum SfcLevelTwoQualifiers
    {
        Undefined = 0,
        Default = 30,
        Notes = 31,
        P1 = 32,
        N = 33,
        P0 = 34
    }

    public interface ISfcLevelTwoEditor
    {
        IBaseEditor SfcLevelOneEditor { get; }
        int StepReference { get; }
        int TransitionReference { get; }
        int Qualifier { get; }
        string Title { get; }
        bool IsStep { get; }
        bool IsTransition { get; }
        bool IsModified { get; }
        void SetCodeToLevelOne();
        void EnableDebugging(bool enableDebug);
        void ResetBreakpoints();
        void SetBreakpoint(DebuggingParams debuggingData, uint debuggingFlag);
        void ResetStepPos();
        void SetStepPos(DebuggingParams debuggingData);
        bool ResetQualifierLanguage(int id, string qualifier, ProgramLanguage language);
        void ShowError(ErrorParams error);
        void UpdateEditorContext();
        void UpdateBreakpointContext();
        Edit FocusedEditor { get; }
    }
    
    public enum SfcLevelTwoEventType
    {
        Modified,
        UpdateUI,
        SaveLevelTwo
    }
}
