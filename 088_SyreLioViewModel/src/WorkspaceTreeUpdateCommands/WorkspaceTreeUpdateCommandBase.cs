/*
 * Base class for workspace tree menu updates. It unpacks the menu item and tree node from
 * MenuItemUpdateParameters into fields, then makes the item visible. Derived Execute methods call
 * base.Execute first and then narrow ShowItem or Enabled, mostly using the HasTarget,
 * IsTargetConnected, IsTargetOffline and FilterByNodeType helpers. The fields persist between
 * calls, so an unparseable parameter leaves the previous item and node in place.
 */
using System;
using System.Linq;
using SyreLio.Communication.Base;
using SyreLio.Core.UI.ContextMenus;
using SyreLio.Core.UI.Tree;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Workspace.Model.WorkspaceTree;

namespace SyreLio.View.Model.WorkspaceTreeUpdateCommands
{
    /// <summary>
    /// Base implementation for all update commands. Parses basic parameters message - 
    /// MenuItemModel and NodeModel. WorkspaceTreeNodeModel -> Node.
    /// 
    /// First executes a base method that Parses basic parameters and hide the item 
    /// then sets visibility to true, unless derived classes over-ride this behavior
    /// </summary>
    public class WorkspaceTreeUpdateCommandBase : MenuItemUpdateCommand
    {
        /// <summary>
        /// These are set only by ParseParameters and are kept between Execute calls, so derived
        /// commands read whatever the last successful parse stored.
        /// </summary>
        protected MenuItemModel _model;
        protected WorkspaceTreeNodeModel _node;

        public override void Execute(object parameter)
        {
            // Whether or not parsing succeeds, the following check sets ShowItem to true whenever
            // _model is set. Derived commands therefore always start from a visible item.
            if (!ParseParameters(parameter))
            {
                if(_model != null)
                _model.ShowItem = false;
            }

            if (_model != null)
                _model.ShowItem = true;
        }

        //This method parses basic parameters of the message
        //returns false in case the parameters are not valid
        protected virtual bool ParseParameters(object parameter)
        {
            if (parameter != null && parameter is MenuItemUpdateParameters)
            {
                var mpar = (MenuItemUpdateParameters)parameter;
                _model = mpar.Item;
                // The node is taken from the first parameter and becomes null if that parameter is
                // not a WorkspaceTreeNodeModel. The Parameters collection must not be empty.
                _node =  mpar.Parameters[0] as WorkspaceTreeNodeModel;
                return true;
            }

            return false;
        }

        //Basic filters (for all commands)
        public virtual bool HasTarget
        {
            get
            {
                return (_node != null && _node.Target != null);
            }
        }

        public virtual TreeNodeType NodeType
        {
            get
            {
                return _node == null ? TreeNodeType.Unknown : _node.NodeType;
            }
        }

        public virtual bool IsTargetConnected
        {
            get
            {
                return (HasTarget && _node.Target.Connected);
            }
        }

        public virtual bool IsTargetOffline
        {
            get
            {
                bool result = false;

                // Targets with no communication info, or with the Offline sender type, count as
                // offline. GMAS TCP CAN or EtherCAT targets depend on their parent GMAS, looked up
                // by ParentGMASName: if that parent is missing, has no info, or is Offline, the
                // target counts as offline. Any other sender type counts as online.
                if (HasTarget && HasTarget)
                {
                    TargetModel target = _node.Target;

                    if (target.CommunicationInfo == null)
                    {
                        result = true;
                    }
                    else
                    {
                        var senderType = target.CommunicationInfo.Type;
                        if (senderType == SenderTypes.Offline)
                        {
                            result = true;
                        }
                        else if ((senderType == SenderTypes.GMASTCPCAN) || (senderType == SenderTypes.GMASTCPEtherCAT))
                        {
                            var workspace = MainModel.Instance.Workspace;

                            var te = workspace.Targets.GetTarget(target.ParentGMASName);

                            if (te != null && te.CommunicationInfo != null && te.CommunicationInfo.Type != SenderTypes.Offline)
                            {
                                result = false;
                            }
                            else
                            {
                                result = true;
                            }
                        }
                    }
                }

                return result;
            }
        }

        public virtual void FilterByNodeType(TreeNodeType[] types)
        {
            TreeNodeType currentType = NodeType;
            // This overwrites ShowItem instead of combining with it, so any earlier hiding is
            // discarded. A null node yields Unknown, which matches only if Unknown is listed.
            // _model must be set.
            _model.ShowItem = types.Contains(currentType);
        }
    }
}
