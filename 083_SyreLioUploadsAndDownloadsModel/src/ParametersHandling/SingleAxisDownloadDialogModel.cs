/*
 * Supplies a tool model that lazily fetches the drive-parameter settings from the application's
 * current settings, and a tree filter that decides which workspace tree nodes can be picked for a
 * single-axis download. When no settings entry exists, the model creates one, resets its folders
 * from the user file settings and stores it back, so later reads reuse it. The filter, through its
 * explicit interface method, first raises NodeType change notifications on device ancestors,
 * expands nodes whose target is connected, then judges the node by type. Device and multi-axis
 * device nodes pass when a connected workspace node lies up to three levels below them; EASTable
 * never passes; Axis, GMASAxis and GMASAxes pass when their named target is connected.
 */
using SyreLio.Core.UI.Tree;
using System;
using System.Collections.Generic;
using SyreLio.Core.Base;
using SyreLio.Settings.Model;
using SyreLio.Tools.Model;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Core.Model;
using SyreLio.Settings.Model.ToolSettings;

namespace SyreLio.UploadsAndDownloads.Model.ParametersHandling
{
    public class SingleAxisDownloadDialogModel : ToolModel
    {
        /// <summary>
        /// Cache for SettingsModel; null until the first read fills it.
        /// </summary>
        private DriveParametersToolSettingsModel _settingsModel = null;

        public override ToolSettingsModel SettingsModel
        {
            get
            {
                if (_settingsModel == null)
                {
                    // If the stored entry under this key is another settings type, the cast below
                    // yields null and the next read repeats the lookup.
                    string key = DriveParametersToolSettingsModel.SettingsID;
                    SettingsModel appSettings = EASApplicationContext.Instance.CurrentSettingsModel;

                    if (appSettings.ToolSettings.ContainsKey(key))
                    {
                        _settingsModel = appSettings.ToolSettings[key] as DriveParametersToolSettingsModel;
                    }
                    else
                    {
                        _settingsModel = new DriveParametersToolSettingsModel();
                        _settingsModel.ResetFolders(appSettings.UserFilesSettings);

                        // Registering the new instance means a later read, even from a fresh
                        // model, finds it instead of creating another with reset folders.
                        appSettings.ToolSettings[key] = _settingsModel;
                    }
                }

                return _settingsModel;
            }
            set
            {
                // A value of any other ToolSettingsModel type becomes null, so the next get
                // reloads from application settings.
                _settingsModel = value as DriveParametersToolSettingsModel;
            }
        }
    }


    public class SystemParameterSelectionFilter : ITreeNodeSelectionFilter
    {
        public List<TreeNodeType> AllowedTypes { get; set; }
        private bool AcceptSelection(TreeNodeType nodeType, string targetName = null, TreeNodeModel node = null)
        {
            this.RefreshRoots(node);
            switch (nodeType)
            {
                case TreeNodeType.Device:
                case TreeNodeType.MultiAxisDevice:
                    {
                        if (node != null)
                        {
                            HasChildConncted(new List<TreeNodeModel>(node.Children));
                        }
                        return false;
                    }
                case TreeNodeType.EASTable:
                    {
                        return false;
                    }
                default:
                    {

                        if (targetName != null)
                        {
                            TargetModel target = MainModel.Instance.Workspace.Targets.GetTarget(targetName);
                            if (target != null && target.Connected)
                            {
                                return true;
                            }
                        }
                        return false;
                    }
            }
        }


        public SystemParameterSelectionFilter()
        {

            // Starts with every TreeNodeType value.
            AllowedTypes = new List<TreeNodeType>();

            foreach (TreeNodeType item in Enum.GetValues(typeof(TreeNodeType)))
            {
                AllowedTypes.Add(item);
            }
        }

        /// <summary>
        /// Searches the given nodes, their children and their grandchildren, returning true at the
        /// first WorkspaceTreeNodeModel whose Connected is true; nodes four levels down are not
        /// examined, and an empty list gives false. Example: device, then axis group, then axis,
        /// then connected node: the device's children are the groups, so the connected node sits
        /// three levels below the device and is found.
        /// </summary>
        public bool HasChildConncted(List<TreeNodeModel> childList)
        {
            foreach (TreeNodeModel child in childList)
            {
                if(child is SyreLio.Workspace.Model.WorkspaceTree.WorkspaceTreeNodeModel &&
                    ((SyreLio.Workspace.Model.WorkspaceTree.WorkspaceTreeNodeModel)child).Connected)
                {
                    return true;
                }
                foreach (TreeNodeModel subchild1 in child.Children)
                {
                    if (subchild1 is SyreLio.Workspace.Model.WorkspaceTree.WorkspaceTreeNodeModel &&
                        ((SyreLio.Workspace.Model.WorkspaceTree.WorkspaceTreeNodeModel)subchild1).Connected)
                    {
                        return true;
                    }
                    foreach (TreeNodeModel subchild2 in subchild1.Children)
                    {
                        if (subchild2 is SyreLio.Workspace.Model.WorkspaceTree.WorkspaceTreeNodeModel &&
                            ((SyreLio.Workspace.Model.WorkspaceTree.WorkspaceTreeNodeModel)subchild2).Connected)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #region ITreeNodeSelectionFilter Members ---------------------------------------------------------------------------------
        bool ITreeNodeSelectionFilter.AcceptSelection(TreeNodeType nodeType, string targetName, TreeNodeModel node)
        {
            // Refreshing starts at the parent, so the node itself is not re-notified but every
            // ancestor up to the root is.
            if (node != null && node.ParentNode != null)
            {
                this.RefreshRoots(node.ParentNode);
            }

            // Expansion happens before the type check, whatever the outcome of the selection.
            if (node is SyreLio.Workspace.Model.WorkspaceTree.WorkspaceTreeNodeModel && ((SyreLio.Workspace.Model.WorkspaceTree.WorkspaceTreeNodeModel)node).Target != null && ((SyreLio.Workspace.Model.WorkspaceTree.WorkspaceTreeNodeModel)node).Target.Connected)
            {
                node.Expanded = true;
            }
            switch (nodeType)
            {
                case TreeNodeType.Device:
                    {
                        // The node's children are copied into a new list before the connected
                        // search.
                        return ((node != null) && HasChildConncted(new List<TreeNodeModel>(node.Children)));
                    }
                case TreeNodeType.MultiAxisDevice:
                    {
                        return (node != null) && HasChildConncted(new List<TreeNodeModel>(node.Children));
                    }
                case TreeNodeType.EASTable:
                    {
                        return (false);
                    }
                default:
                    {

                        // A null target name or an unknown or disconnected target rejects the
                        // node.
                        if (targetName != null)
                        {
                            TargetModel target = MainModel.Instance.Workspace.Targets.GetTarget(targetName);
                            if (target != null && target.Connected)
                            {
                                // Device and multi-axis device are handled by the cases above, so
                                // here only the axis types are accepted.
                                switch (nodeType)
                                {
                                    case TreeNodeType.Axis:
                                    case TreeNodeType.GMASAxis:
                                    case TreeNodeType.GMASAxes:
                                    case TreeNodeType.Device:
                                    case TreeNodeType.MultiAxisDevice:
                                        return true;
                                }
                            }
                        }
                        return false;
                    }
            }
        }
        #endregion

        /// <summary>
        /// Walks recursively from the given node up to the root, raising NodeType change on each
        /// device or multi-axis device that is a workspace node, so bound views can re-evaluate it;
        /// the node must not be null.
        /// </summary>
        public void RefreshRoots(TreeNodeModel node)
        {
            if (node.NodeType == TreeNodeType.Device ||
         node.NodeType == TreeNodeType.MultiAxisDevice)
            {
                if (node is SyreLio.Workspace.Model.WorkspaceTree.WorkspaceTreeNodeModel)
                {
                    ((SyreLio.Workspace.Model.WorkspaceTree.WorkspaceTreeNodeModel)node).OnPropertyChanged("NodeType");
                }
            }
            if (node.ParentNode != null)
            {
                RefreshRoots(node.ParentNode);
            }
        }
    }
}
