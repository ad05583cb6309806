/*
 * Forces TransitionMode to mcTmNone and locks it while BufferMode is a blending mode, then
 * restores the earlier transition when BufferMode leaves blending. The oldTransition field keeps
 * that value between calls, so the same handler instance has to see both changes.
 */
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.GmasScriptManager.Model.PropertyHandlers
{
    public class BufferChangedHandler : IPropItemChangedHandler
    {
        /// <summary>
        /// Holds the last TransitionMode saved while the field was editable; until the first save
        /// it has the enum's default value.
        /// </summary>
        private NC_TRANSITION_MODE_ENUM oldTransition;

        public void Execute(SyreLio.Core.PropertyGrid.PropertyGridModels.IPropItem changedProperty, Collection<SyreLio.Core.PropertyGrid.PropertyGridModels.IPropItem> propertyList, out bool refresh)
        {
            refresh = false;
            if(changedProperty.Name == "BufferMode")
            {
                refresh = true;
                var transition = propertyList.FirstOrDefault(p => p.Name == "TransitionMode");
                var bufferMode = (MC_BUFFERED_MODE_ENUM) changedProperty.GetValue();
                
                if(bufferMode == MC_BUFFERED_MODE_ENUM.mcBlendingNext || bufferMode == MC_BUFFERED_MODE_ENUM.mcBlendingPrevious)
                {
                    // Saving only while editable keeps a second blending change from overwriting
                    // the remembered value with mcTmNone.
                    if(!transition.IsReadOnly)
                        oldTransition = (NC_TRANSITION_MODE_ENUM) transition.GetValue();
                    transition.SetValue(transition.ValuesList.FirstOrDefault(v=>(NC_TRANSITION_MODE_ENUM)v.Value == NC_TRANSITION_MODE_ENUM.mcTmNone));
                    transition.IsReadOnly = true;
                }
                else
                {
                    // Restoring only a locked field means a switch between two non-blending modes
                    // keeps the current transition choice.
                    if(transition.IsReadOnly)
                    {
                        transition.SetValue(transition.ValuesList.FirstOrDefault(v=>(NC_TRANSITION_MODE_ENUM)v.Value == oldTransition));
                    }
                    transition.IsReadOnly = false;
                }
            }
        }
    }
}
