/*
 * Builds a Maestro's axis and group lists from the workspace targets registered under its name.
 * Network drives of the three GMAS types become axes, and groups also get their member axes. Each
 * selected child receives the Maestro's GMAS connection handle. Both lists are then stored on the
 * Maestro in a single SetAxesAndGroups call. If the Maestro's communication is not
 * IGMASCommunication, no child is added and both lists stay empty.
 */
using System.Collections.Generic;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Collections;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Main.Model;

namespace SyreLio.Workspace.Action
{
    public  class FetchMaestroTargetsAction : IActionBaseExt<MaestroTargetModel>
    {
        public void Execute(MaestroTargetModel maestroTarget)
        {
            // The as-cast yields null for non-GMAS communication, and then both comm != null
            // checks skip every child.
            var comm = maestroTarget.Communication as IGMASCommunication;
            TargetModelsCollection All_Targets = new TargetModelsCollection();
            // Fills All_Targets through ref with the workspace targets that belong to this Maestro
            // name.
            MainModel.Instance.Workspace.Targets.GetMaestroChildren(maestroTarget.Name, ref All_Targets);

            var listAxesTemp = new List<TargetModel>();
            var listGroupTemp = new List<GMASGroupTargetModel>();
            for (var i = 0; i < All_Targets.Count; ++i)
            {
                // The SimpleIQ, NG and IO GMAS network drive types are the ones treated as single
                // axes.
                if (All_Targets[i].TargetType == TargetType.DriveSimpleIQGMASNetwork || All_Targets[i].TargetType == TargetType.DriveNGGMASNetwork || All_Targets[i].TargetType == TargetType.DriveIOGMASNetwork)
                {
                    if (comm != null)
                    {
                        //Insert SingleAxis GMAS Target
                        var target = All_Targets[i] as GMASNetworkTargetModel;
                        if (target != null)
                        {
                            target.SetAxisHandle(comm.ConnectionHandle);
                            listAxesTemp.Add(target);
                        }
                    }
                }
                else if (All_Targets[i].TargetType == TargetType.Group) // Group
                {
                    if (comm != null)
                    {
                        //Insert group GMAS Target
                        var target = All_Targets[i] as GMASGroupTargetModel;
                        if (target != null)
                        {
                            target.SetCommHandle(comm.ConnectionHandle);

                            GMASGroupAxesCollection groupAxesCollection = new GMASGroupAxesCollection();
                            // Member axes are looked up only among this Maestro's children,
                            // matched by Maestro name and group name.
                            All_Targets.GetMaestroGroupChildrens(maestroTarget.Name, target.Name, ref groupAxesCollection);
                            target.Axes = groupAxesCollection;

                            listGroupTemp.Add(target);
                        }
                    }
                }
            }

            // Called once after the loop, even when both lists are empty.
            maestroTarget.SetAxesAndGroups(listAxesTemp, listGroupTemp);
        }

        /// <summary>
        /// This action needs a Maestro argument, so the parameterless form always throws.
        /// </summary>
        public void Execute()
        {
           throw new System.NotSupportedException("A maestro target is required.");
        }
   }
}
