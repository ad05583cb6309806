using System;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors
{
    /// <summary>
    /// An editor of a program, graphic or project tool, hosting a native editor.
    /// </summary>
    public interface IBaseEditor : IDebuggingPresenter
    {
        Edit InnerEditor { get; }

        IntPtr InnerHWND { get; }

        IProjectContainer InnerModel { get; }

        ProgrammingModel ProgrammingModel { get; }

        bool IsModified { get; }

        bool HasSelection { get; }

        void OpenProgram(IProjectContainer model);

        void OpenProgram(IProjectContainer model, string text);

        void SaveProgram();

        void CloseProgram();

        void SetProperties(string properties);

        void ShowError(string error);

        void ShowBreakpoints();
    }
}
