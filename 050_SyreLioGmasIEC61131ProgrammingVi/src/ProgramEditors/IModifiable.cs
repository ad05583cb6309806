using System;
using SyreLio.GmasIEC61131Programming.Helper.Tools;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors
{
    public interface IModifiable
    {
        SmartWeakEvent<EventHandler> Modified { get; set; }

        void InvokeModified(EventArgs e);

        void InvokeModified(EventArgs e, bool modified);
    }

    public interface IModifiableOwner
    {
        IModifiable Modifiable { get; }
    }

    public interface ILoadLayout
    {
        bool LoadLayout { get; set; }
    }

    public delegate void SelectEditorEventHandler<in T>(object sender, T args) where T : EventArgs;

    public interface IValidateCommand
    {
        bool Validate(object command);
    }
}
