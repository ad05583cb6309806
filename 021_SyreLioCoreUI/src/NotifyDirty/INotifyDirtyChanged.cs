/*
 * Declares one parameterless event for objects whose dirty state changes.
 */
using System;

namespace SyreLio.Core.UI.NotifyDirty
{
    public interface INotifyDirtyChanged
    {
        event Action DirtyChanged;
    }
}
