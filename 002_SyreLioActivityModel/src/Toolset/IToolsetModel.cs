/*
 * Declares the contract for a named toolset that holds tool models, a current and a default
 * perspective, ribbon and control tool models, tree models and their context menus. It raises
 * events when the perspective, its layout, its tools or the sub tool models change.
 */
namespace SyreLio.Activity.Model.Toolset
{
    #region using

    using System;
    using System.Collections.Generic;
    using Core.Base.Elements;
    using Core.UI.ContextMenus;
    using Core.UI.Tree;
    using Perspectives.Model;
    using Tools.Model;
    using Core.UI.ToolContainer;

    #endregion

    public interface IToolsetModel : INamedElement
    {
        event LayoutDelegate PerspectiveLayoutChangeEvent;
        event EventHandler PerspectiveToolsChangeEvent;

        /// <summary>
        /// Handlers get the new perspective first and the previous one second, as set by the
        /// delegate declared at the end of this namespace.
        /// </summary>
        event PerspectiveChangeHandler PerspectiveChangeEvent;
        event SubToolModelsChangeHandler SubToolModelsChanged;

        string DisplayName { get; }
        IPerspective CurrentPerspective { get; set; }
        IPerspective DefaultPerspective { get; set; }

        IToolModel MainTool { get; }

        IList<IToolModel> Tools { get; }

        IList<string> AvailableTools { get; }
        List<ToolLayout> PossibleLayouts { get; }

        RibbonToolModel RibbonToolModel { get; }
        ControlToolModel ControlToolModel { get; }

        IList<ITreeModel> TreeModels { get; set; }

        bool Persistent { get; set; }

        bool IsParametersRibbonVisible { get; set; }

        void ActivateTool(IToolModel toolModel);
        void DeactivateTool(IToolModel toolModel);
        void InitToolModels();
        void ResetPerspective();
        void AssignTool(IToolModel toolModel, int index);

        bool IsActive { get; }

        void Activate();
        void Deactivate();

        bool CanUnVisible();

        List<ContextMenusListModel> TreeContextMenus { get; set; }
    }

    /// <summary>
    /// Handlers that assume old-then-new order will read the two perspectives backwards.
    /// </summary>
    public delegate void PerspectiveChangeHandler(IPerspective newPerspective, IPerspective oldPerspective);
}
