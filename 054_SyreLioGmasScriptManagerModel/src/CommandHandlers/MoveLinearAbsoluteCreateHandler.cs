/*
 * Shapes a move-linear-absolute command's properties by whether the target controller reports the
 * group transition mode feature. When it does, the FeatureList entries are added to the
 * TransitionMode choices; otherwise they are removed. The TransitionParameter fields are shown or
 * hidden to match the current mode. Execute stores the property list and target, adjusts them at
 * once, and subscribes to the connect-ended event so the adjustment runs again when that same
 * target finishes connecting. FeatureList must be filled before Execute, because its first entry
 * is read to decide whether the extra modes are already present.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using SyreLio.Core.Base.Prism;
using SyreLio.Workspace.Model;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Core.Base.Strings;
using System.Collections.Generic;
using SyreLio.Core.PropertyGrid.Utils;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.GmasScriptManager.Model.CommandHandlers
{
    public class MoveLinearAbsoluteCreateHandler : IScriptCommandHandler
    {
        #region Fields
        /// <summary>
        /// Kept from Execute so the connect-ended callback can redo the adjustment on the same
        /// properties and target.
        /// </summary>
        private Collection<IPropItem> _propertyList;
        private MaestroTargetModel _targetmodel;
        #endregion

        #region Properties
        /// <summary>
        /// Supplied by the caller; these are the extra transition modes added or removed as one
        /// block.
        /// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public ObservableCollection<ListItemModel> FeatureList { get; set; }
        #endregion

        #region IScriptCommandHandler Members
        public void Execute(Collection<IPropItem> propertyList, SyreLio.Target.Model.ITargetModel gmasTarget)
        {
            _propertyList = propertyList;
            // A target that is not a MaestroTargetModel becomes null here.
            _targetmodel = gmasTarget as MaestroTargetModel;

            Messenger.Instance.GetEvent<ConnectActionEndedEvent>().Subscribe(new Action<ConnectActionEndedEventData>(ConnectTargetEnded));
            ChangePropertiesByFeature(_propertyList, _targetmodel);
        }

        private void ConnectTargetEnded(ConnectActionEndedEventData args)
        {
            // Reacts only to connection events for this handler's own Maestro target; other
            // targets are ignored.
            if (_targetmodel != null && _targetmodel.IsMaestro() && args.Target.Equals(_targetmodel))
            {
                // The update is queued onto the application dispatcher, where the bound
                // TransitionMode list and visibility flags are then changed.
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ChangePropertiesByFeature(_propertyList, _targetmodel);
                }));

            }

        }

        private void ChangePropertiesByFeature(Collection<IPropItem> propertyList,MaestroTargetModel targetmodel)
        {
            // True only when the connected controller reports the group transition mode feature.
            bool adminMode = targetmodel.IsContainsFeature(NotationConventions.MaestroFeatureVersion_GROUP_TRANSITION_MODE);
            bool isCna = false;

            // The current selection of TransitionMode is read as the transition mode enum before
            // its list is altered.
            NC_TRANSITION_MODE_ENUM mode = (NC_TRANSITION_MODE_ENUM)PropertyGridUtils.GetProperty(propertyList, "TransitionMode").GetValue();

            if (adminMode)
            {
                // CNA and PTP count together here, and only when the feature is present; without
                // it isCna stays false whatever the mode.
                isCna = mode == NC_TRANSITION_MODE_ENUM.NC_TRANSITION_CNA || mode == NC_TRANSITION_MODE_ENUM. NC_TRANSITION_PTP;
            }

            ObservableCollection<ListItemModel > transitionModeList = PropertyGridUtils.GetProperty(propertyList, "TransitionMode").ValuesList;

            // Only the first FeatureList entry is checked, so the whole block is treated as
            // present or absent together, and adding or removing is done at most once.
            var contain =  transitionModeList.Contains(FeatureList[0]);

            if (adminMode)
            {
                if (contain == false)
                {
                    foreach(var item in FeatureList )
                    {
                        transitionModeList.Add(item);
                    }
                }

            }
            else
            {
                if (contain == true)
                {
                    foreach(var item in FeatureList)
                    {
                        transitionModeList.Remove(item);
                    }   
                }
            }
            

            // With the feature and mode CNA, TransitionParameter is hidden and parameters 1 to 4
            // are shown; without the feature, any mode but COD shows only TransitionParameter;
            // mode COD without CNA/PTP shows none of the five.
            PropertyGridUtils.GetProperty(propertyList, "TransitionParameter").IsPropertyVisible = !(adminMode && isCna) && mode != NC_TRANSITION_MODE_ENUM.NC_TRANSITION_COD;
            PropertyGridUtils.GetProperty(propertyList, "TransitionParameter1").IsPropertyVisible = adminMode && isCna;
            PropertyGridUtils.GetProperty(propertyList, "TransitionParameter2").IsPropertyVisible = adminMode && isCna;
            PropertyGridUtils.GetProperty(propertyList, "TransitionParameter3").IsPropertyVisible = adminMode && isCna;
            PropertyGridUtils.GetProperty(propertyList, "TransitionParameter4").IsPropertyVisible = adminMode && isCna;
        }
        #endregion
    }
}
