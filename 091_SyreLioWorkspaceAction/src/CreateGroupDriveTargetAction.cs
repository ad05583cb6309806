/*
 * Creates group reference targets under a Maestro parent through the shared child-creation
 * template.
 */
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;

namespace SyreLio.Workspace.Action
{
    public class CreateGroupDriveTargetAction : CreateMaestroChildTargetAction
    {
        protected override TargetModel CreateTargetCore()
        {
           return new GMASGroupsReferenceTargetModel();
        }

        protected override string NamePrefix
        {
            get { throw new NotSupportedException(); }
        }
    
        protected override TargetType TargetType
        {
            get { return TargetType.GroupReference; }
        }
       
        /// <summary>
        /// False makes the inherited Execute add the target without saving the parent Maestro's
        /// resources afterwards.
        /// </summary>
        protected override bool SaveResId
        {
            get { return false; }
        }        
    }
}
