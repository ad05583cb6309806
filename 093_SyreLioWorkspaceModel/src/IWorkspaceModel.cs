/*
 * Defines the contract for a workspace. A workspace is a named element that produces and consumes
 * messages and has a load state. It owns a collection of target models that callers add, remove by
 * instance, index or full name, clear and count. Adding, removing, status changes and other target
 * changes are reported through four events, and each event has an Invoke method that raises it.
 */
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Messages;
using SyreLio.Target.Model;
using System;

namespace SyreLio.Workspace.Model
{
    #region Delegates
    public delegate void SaveWorkspaceExpandState();
    public delegate void AddTargetWorkspace(TargetModel value);
    public delegate void RemoveTargetWorkspace(TargetModel value);
    #endregion

    /// <summary>
    /// Load-state contract that IWorkspaceModel also requires: a settable Loaded flag and a
    /// LoadedChanged event.
    /// </summary>
    public interface ILoadable
    {
        bool Loaded { get; set; }

        event EventHandler LoadedChanged;
    }

    public interface IWorkspaceModel :  INamedElement, IMessageProducer, IMessageConsumer, ILoadable
    {
        bool Changed { get; set; }
        string Path { get; set; }
        string SettingsPath { get; }

        void EmergencyStop();
        void CopyWorkspace(IWorkspaceModel workspace);
        TargetModelsCollection Targets { get; }
        /// <summary>
        /// Adds a target and returns an int result; the optional flag defaults to marking the
        /// workspace as changed.
        /// </summary>
        int AddTarget(TargetModel value, bool saveResID, bool setChangedProperty = true);
        /// <summary>
        /// Same as AddTarget, with optional connection details; when they are not given, the
        /// addresses default to null and the port to 0.
        /// </summary>
        int AddTargetInList(TargetModel value, bool saveResID, bool setChangedProperty = true, System.Net.IPAddress iP = null, System.Net.IPAddress iPHost = null, ushort ipPort = 0);
        void RemoveAllTargets();
        void RemoveGmasAxes(TargetModel value);
        /// <summary>
        /// The two RemoveTarget overloads remove by instance or by index; the instance overload can
        /// leave the workspace change flag untouched.
        /// </summary>
        int RemoveTarget(TargetModel value, bool setWorkspaceChangeFlag = true);
        int RemoveTarget(int index);
        int RemoveTargetEx(TargetModel value);
        int RemoveTargetFromFullName(String name);
        int RemoveTargetFromFullNameEx(String name);
        void RemoveTargetFromList(TargetModel target);
        int TargetsCount { get; }
        NamedElements GetNamedElements(TargetType targetType);

        #region EventHandlers

        event EventHandler<TargetModelEventArgs> AddTargetEvent;
        event EventHandler<TargetModelEventArgs> ChangeStatusEvent;
        event EventHandler<TargetModelEventArgs> ChangeTargetEvent;
        event EventHandler<TargetModelEventArgs> RemoveTargetEvent;

        void InvokeAddTargetEvent(TargetModelEventArgs args);
        void InvokeChangeStatusEvent(TargetModelEventArgs args);
        void InvokeChangeTargetEvent(TargetModelEventArgs args);
        void InvokeRemoveTargetEvent(TargetModelEventArgs args);
        #endregion
    }
}
