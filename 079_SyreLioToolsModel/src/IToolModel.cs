/*
 * Sets out the contract each tool model meets. It covers visibility, enablement and activation,
 * size limits, floating-window options, target selection, status-bar text and nested sub-tool
 * models. Several properties have a matching change event, such as Visible with VisibleChanged and
 * ExtraInfo with ExtraInfoChanged. The interface extends INamedElement and IHelpService, so a tool
 * model carries their members as well. Callers can check CanDeactivate before calling Deactivate,
 * and CanUnVisible before setting Visible to false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows;
using SyreLio.Communication.GMAS;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.Core.UI.Tree;
using SyreLio.Core.UI.WPF;
using SyreLio.ErrorProcessing;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Tools.Model.CustomCommands;
using DraleLix.Common.EASComponents;
using Common.Logging;
using Microsoft.Practices.Prism.Commands;
using Spring.Context;
using System.ComponentModel;
using SyreLio.Core.Base.Collections;

namespace SyreLio.Tools.Model
{
    #region Event Handlers

    /// <summary>
    /// Handlers receive a ToolSizeChangedEventArgs that tells whether the view width and height
    /// should go back to their defaults.
    /// </summary>
    public delegate void ToolSizeChangeHandler(object sender, ToolSizeChangedEventArgs eventArgs);

    #endregion

    /// <summary>
    /// Only Other has an explicit value, so Input is 0, Coil is 1 and Other is 4. Values 2 and 3
    /// have no name.
    /// </summary>
    public enum Region
    {
        Input,
        Coil,
        Other = 4,
    }

    /// <summary>
    /// Values run from Disabled = 0 to Warning = 9 in declaration order. Inserting or reordering
    /// members shifts every stored number after that point.
    /// </summary>
    public enum AxisState
    {
        Disabled,
        Enable,
        Disconnected,
        Stopping,
        InMotion,
        AxisStateStarting,
        DataLoad,
        NotInUse,
        Error,
        Warning
    }

    public delegate void SubToolModelsChangeHandler(object sender, SubToolModelsChangedEventArgs eventArgs);

    public interface IToolModel : INamedElement, IHelpService
    {
        #region Events

        event EventHandler VisibleChanged;

        event EventHandler IsEnabledChanged;

        event EventHandler ActiveChanged;

        event ToolSizeChangeHandler ToolSizeChanged;

        event TargetSelectionChangeHandler SelectedTargetChanged;

        event EventHandler SelectedTargetsChanged;

        event EventHandler<DisplayNameEventArgs> DisplayName_Changed;

        /// <summary>
        /// The delegate type is nested in the ToolModel class, so this interface depends on that
        /// class.
        /// </summary>
        event ToolModel.UpdateProgressStatus UpdateProgressStatusEvent;

        event EventHandler ExtraInfoChanged;

        event EventHandler ExtraInfoTooltipChanged;

        event SubToolModelsChangeHandler SubToolModelsChanged;

        /// <summary>
        /// Uses CancelEventArgs, so a handler can set Cancel to signal that the selected target
        /// should not be accepted.
        /// </summary>
        event EventHandler<CancelEventArgs> CheckSelectedTarget;

        #endregion

        #region Properties

        bool IsSingleInstance { get; }

        bool Visible { get; set; }

        bool IsEnabled { get; set; }

        bool Active { get; }

        int ToolWidth { get; set; }

        int ToolHeight { get; set; }

        int MaxDefaultWidthIncrease { get; set; }

        int MaxDefaultHeightIncrease { get; set; }

        bool SetMaxDefaultWidth { get; set; }

        bool IsRestrictToMaxSize { get; set; }

        bool IsExpendToMaxSize { get; set; }

        SizeF MaxSizeInParent { get; set; }

        bool IsMainTool { get; set; }

        bool AllowMultiple { get; set; }

        bool CanUpdateCommandAxis { get; set; }

        bool AllowMultipleSelection { get; set; }

        bool AllowDragDrop { get; set; }

        bool IsFloating { get; set; }

        bool IsFloatingReplication { get; set; }

        Window FloatingToolWindow { get; set; }

        string ID { get; set; }

        string IconPath { get; set; }

        /// <summary>
        /// The single target and the target list have separate events, SelectedTargetChanged and
        /// SelectedTargetsChanged.
        /// </summary>
        TargetModel SelectedTarget { get; set; }

        IList<TargetModel> SelectedTargets { get; set; }

        bool AllowMultipleFloatingWindows { get; }

        bool IsTargetLocked { get; set; }

        /// <summary>
        /// DisplayName has no setter here. DisplayNameNumber is settable, and changes to the name
        /// are reported through DisplayName_Changed with DisplayNameEventArgs.
        /// </summary>
        string DisplayName { get; }

        int DisplayNameNumber { get; set; }

        bool UsingPrivateProgressBar { get; set; }

        bool UsingTargetNameLabel { get; set; }

        string StatusLabelName { get; set; }

        bool ShowProgressBar { get; set; }

        string RightStatusLabel { get; set; }
        
        bool IsErrorRightStatusLabel { get; set; }

        string ExtraInfo { get; set; }

        string ExtraInfoTooltip { get; set; }

        IList<TreeSelectionModel> TreeSelectionModels { get; }

        ToolSettingsModel SettingsModel { get; }

        IList<IToolModel> SubToolModels { get; set; }

        bool AllFocused { get; set; }

        bool IsPercentDegre { get; set; }

        int MultipleFloatingWindowsCount { get; }

        #endregion

        #region Methods

        void Activate();
        
        void Deactivate();
        
        bool CanUnVisible();

        bool CanDeactivate();

        /// <summary>
        /// Returns the files the tool reports as unsaved. ChangeIsDirtyFileAfterCancel is the
        /// companion call on the cancel path.
        /// </summary>
        List<FileModel> GetUnsavedFiles();
        
        void ChangeIsDirtyFileAfterCancel();

        void RaiseSelectedTargetsChanged();

        #endregion
    }
}
