/*
 * Removes a target from the open workspace along with what depends on it. Execute disconnects the
 * target, then picks a removal path by target type. Network drives take along matching children of
 * their parent controller, and groups take their group-reference axes. Group references are taken
 * out of their group's axis list, and controllers take all their children and save the workspace.
 * Where a parent controller is found, its resource ID is reset and its resources are saved. Unless
 * a branch returns early, the target's folder under the workspace Targets directory is deleted
 * last, with errors logged rather than thrown.
 */
namespace SyreLio.Workspace.Action.TargetCreation
{
    #region Using Directives

    using System;
    using System.IO;

    using SyreLio.Controller.Action;
    using SyreLio.Main.Model;
    using SyreLio.Target.Model;
    using SyreLio.Target.Model.TargetDevices;
    using SyreLio.Workspace.Model;

    using Common.Logging;
    using SyreLio.Target.Model.ErrorHandling;

    #endregion

    /// <summary>
    /// The parameterless Execute throws, so callers must use Execute(TargetModel).
    /// </summary>
    public class RemoveTargetAction : IActionBaseExt<TargetModel>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(RemoveTargetAction));

        #region IActionBase Members

        public void Execute(TargetModel targetModel)
        {
            TargetModel trg = targetModel;
            // A null target is ignored.
            if (trg!= null)
            {
                WorkspaceModel workspace = MainModel.Instance.Workspace;

                // Disconnecting first means every branch below removes an already disconnected
                // target.
                if (trg.Connected)
                {
                    trg.Disconnect();
                }

                
                switch (trg.TargetType)
                {
                    case TargetType.DriveSimpleIQGMASNetwork:
                    case TargetType.DriveNGGMASNetwork:
                        TargetModel parentMaestro = workspace.Targets.GetTarget(trg.ParentGMASName);

                        // With no parent controller, only this target is removed, and the return
                        // skips the folder deletion at the end.
                        if (parentMaestro == null) 
                        {
                            workspace.RemoveTarget(trg, false);
                            return;
                        }
                        
                        TargetModelsCollection maestroChildrenToRemove = new TargetModelsCollection();
                        workspace.Targets.GetMaestroChildren(parentMaestro.Name, ref maestroChildrenToRemove);

                        //remove all drives (and also axess from group targets) from this maestro
                        foreach (TargetModel TrgFromRemoveList in maestroChildrenToRemove)
                        {
                            // Children are matched by exact name or by a dotted name segment equal to
                            // this target's name. This catches dotted child names such as axes of
                            // group targets.
                            if (TrgFromRemoveList.Name.EndsWith("." + trg.Name) || TrgFromRemoveList.Name.Contains("." + trg.Name + ".") || (TrgFromRemoveList.Name == trg.Name))
                            {
                                // Example for trg.Name "X": children named "M.X", "M.X.1" or "X"
                                // are removed, while "M.XY" is not. The target itself is removed
                                // only through this list, as the child whose name equals its own.
                                // A removed group reference is also taken out of its group's axis
                                // list.
                                workspace.RemoveTarget(TrgFromRemoveList, false);
                                if (TrgFromRemoveList is GMASGroupsReferenceTargetModel)
                                {
                                    AfterGroupRefRemovedFixCollections(TrgFromRemoveList as GMASGroupsReferenceTargetModel);
                                }
                            }

                        }

                        //change res id in maestro resource file, and save this resource in case the remove target is maestro 
						workspace.SetResID(parentMaestro);
						workspace.SaveSpecificMaestroResources(parentMaestro);

						workspace.Changed = true;
                        break;

                    case TargetType.DriveIOGMASNetwork:
                        // The parent is looked up before removal. Without a parent, the resource
                        // update is skipped but the folder deletion still runs.
                        TargetModel virtualTargetParentMaestro = workspace.Targets.GetTarget(trg.ParentGMASName);
                        workspace.RemoveTarget(trg, true);
                        if (virtualTargetParentMaestro != null)
                        {
                            workspace.SetResID(virtualTargetParentMaestro);
                            workspace.SaveSpecificMaestroResources(virtualTargetParentMaestro);
                        }
                        break;

                    case TargetType.Group:
                        TargetModelsCollection groupAxes = new TargetModelsCollection();
                        workspace.Targets.GetTargetsByTargetType(TargetType.GroupReference, ref groupAxes);
                        // Every group-reference target that carries this group's name under the
                        // same parent controller is removed before the group itself.
                        foreach (GMASGroupsReferenceTargetModel groupAxis in groupAxes)
                        {
                            if (groupAxis.GroupName.Equals(trg.Name) && (groupAxis.ParentGMASName.Equals(trg.ParentGMASName)))
							{
								workspace.RemoveTarget(groupAxis, false);
                            }
                        }
                        workspace.RemoveTarget(trg,true);

                        TargetModel target = workspace.Targets.GetTarget(trg.ParentGMASName);

                        // A group with no parent controller returns here, without a resource
                        // update and without deleting the group's folder.
                        if (target == null)
                        {
                            return;
                        }
                        //change res id in maestro resource file, and save this resource in case the remove target is group
						workspace.SetResID(target);
						workspace.SaveSpecificMaestroResources(target);

                        break;

                    case TargetType.GroupReference:
                        // The target found through ParentGMASName is the one whose resources are
                        // updated at the end. Each missing piece below (no parent, wrong model
                        // type, group not found, group of another type) falls back to removing
                        // only this target and returning before the folder deletion.
                        TargetModel parentGroup = workspace.Targets.GetTarget(trg.ParentGMASName);
                        if (parentGroup == null)
                        {
							workspace.RemoveTarget(trg, true);
                            return;
                        }
                        GMASGroupsReferenceTargetModel gmasGroupAxis = trg as GMASGroupsReferenceTargetModel;
                        if (gmasGroupAxis == null)
                        {
							workspace.RemoveTarget(trg, true);
                            return;
                        }

                        TargetModel group = workspace.Targets.GetTarget(gmasGroupAxis.GroupName, TargetType.Group, gmasGroupAxis.ParentGMASName);
                        if (group == null)
                        {
							workspace.RemoveTarget(trg, true);
                            return;
                        }

                        GMASGroupTargetModel gmasGroup = group as GMASGroupTargetModel;
                        if (gmasGroup == null)
                        {
							workspace.RemoveTarget(trg, true);
                            return;
                        }

                        // The axis key is this target's name. After removal, the remaining axes
                        // are renumbered from zero.
                        if (gmasGroup.Axes.ContainsKey(trg.Name))
                        {
                            gmasGroup.Axes.Remove(trg.Name);
                            FixGroupAxesNumber(gmasGroup);
                        }

                        workspace.RemoveTarget(trg, true);

                        //change res id in maestro resource file, and save this resource in case the remove target is group axis
                        workspace.SetResID(parentGroup);
                        workspace.SaveSpecificMaestroResources(parentGroup);

                        break;

                    // Slingshot Features
                    case TargetType.GMAS:
                    case TargetType.GMASCAN:
                    case TargetType.PMAS:
                    case TargetType.PMASCAN:
                        // Each child is disconnected, removed and has its own folder deleted here,
                        // because only the controller's own folder is deleted after the switch.
                        TargetModelsCollection icpToRemove = new TargetModelsCollection();
                        TargetModelsCollection _targets = workspace.Targets;
                        _targets.GetMaestroChildren(trg.Name, ref icpToRemove);
                        foreach (TargetModel TrgFromRemoveList in icpToRemove)
                        {
                            if (TrgFromRemoveList.Connected)
                            {
                                 TrgFromRemoveList.Disconnect();
                            }
                            workspace.RemoveTarget(TrgFromRemoveList, false);
                            RemoveTargetFolder(TrgFromRemoveList, workspace.Path);
                        }
                        workspace.RemoveTarget(trg, true);

                        // A failure while saving the workspace is only logged, so the folder
                        // deletion below still runs.
                        try
                        {
                            SaveWorkspaceAction saveWorkspaceAction = (SaveWorkspaceAction)ActionsRepository.Instance.GetIAction(typeof(SaveWorkspaceAction));

                            saveWorkspaceAction.Execute();
                        }
                        catch (Exception e)
                        {
                            log.Error(e);
                        }

                        break;

                    case TargetType.DriveNGGMASHost:
                    case TargetType.DriveSimpleIQGMASHost:
                        //change res id in maestro resource file, and save this resource
                        workspace.RemoveTarget(trg, true);
                        // Unlike the IO drive branch, the parent is looked up after removal. With
                        // no parent, the method returns before the folder deletion.
                        TargetModel virtualGantryAxisParentMaestro = workspace.Targets.GetTarget(trg.ParentGMASName);
                        if (virtualGantryAxisParentMaestro == null)
                        {
                            return;
                        }
                        workspace.SetResID(virtualGantryAxisParentMaestro);
                        workspace.SaveSpecificMaestroResources(virtualGantryAxisParentMaestro);
                        break;

                    case TargetType.DriveNG:
                    case TargetType.DriveSimpleIQ:
                    // Plain drives and any type not listed above are simply removed.
                    default:
                        workspace.RemoveTarget(trg, true);
                        break;
                }

                //Remove folder from explorer
                RemoveTargetFolder(trg, workspace.Path);
            }
        }

        /// <summary>
        /// Removes target folder from explorer.
        /// </summary>
        /// <param name="trg"></param>
        /// <param name="workspacePath"></param>
        private void RemoveTargetFolder(TargetModel trg, string workspacePath)
        {
            try
            {
                // The folder is "<workspace file directory>\Targets\<target name>". For workspace
                // file "C:\WS\Proj\Proj.GallerexWS" and target "M1", that gives
                // "C:\WS\Proj\Targets\M1". Any exception, including one from a nested
                // DeleteDirectory call, is logged here.
                string dirName = Path.Combine(Path.GetDirectoryName(workspacePath), "Targets", trg.Name);
                DirectoryInfo k = new DirectoryInfo(dirName);
                if (k.Exists)
                {
                    DeleteDirectory(dirName);
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }

        /// <summary>
        /// Deletes a folder tree bottom-up. Attributes are reset to Normal so read-only files can
        /// be deleted, and a file that still fails is logged and skipped. The final non-recursive
        /// delete then fails, and is logged, whenever anything is left inside.
        /// </summary>
        public void DeleteDirectory(string target_dir)
        {
    		string[] files = Directory.GetFiles(target_dir);
    		string[] dirs = Directory.GetDirectories(target_dir);
 
    		foreach(string file in files)
    		{
                try
                {
    			    File.SetAttributes(file, FileAttributes.Normal);
    			    File.Delete(file);
                }
                catch (Exception e)
                {
                    log.Error(e);
                }
    		}
 
    		// Exceptions from listing a subfolder are not caught here and propagate to the caller.
    		foreach(string dir in dirs)
    		{
    			DeleteDirectory(dir);
    		}

            try
            {
    		    Directory.Delete(target_dir, false);
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }

        public virtual void Execute()
        {
            // This action needs a target, so the parameterless IActionBase entry point refuses to
            // run.
            throw new NotImplementedException("Execute has to come with a parameter");
        }

        #endregion

        /// <summary>
        /// After removing axis, fix the group axes number causes to the group number be from 0 to size-1.
        /// </summary>
        /// <param name="trg"></param>
        private void FixGroupAxesNumber(GMASGroupTargetModel trg)
        {
            trg.Axes.FixAxesNumber();
        }

        /// <summary>
        /// after the group reference had been removed, we need to remove is from the group axes collection (inside the group target object).
        /// </summary>
        /// <param name="groupRef"></param>
        private void AfterGroupRefRemovedFixCollections(GMASGroupsReferenceTargetModel groupRef)
        {
            // The group is found by the reference's group name under the same parent controller.
            // The as-cast yields null for a model of another class, in which case nothing changes.
            GMASGroupTargetModel group = MainModel.Instance.Workspace.Targets.GetTarget(groupRef.GroupName, TargetType.Group, groupRef.ParentGMASName) as GMASGroupTargetModel;
            if (group == null)
            {
                return;
            }

            if (group.Axes.ContainsKey(groupRef.Name))
            {
                group.Axes.Remove(groupRef.Name);
                FixGroupAxesNumber(group);
            }
        }
    }
}
