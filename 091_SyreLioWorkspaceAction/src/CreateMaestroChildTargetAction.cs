using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Model;
using SyreLio.Core.Base.Collections;
using System;

namespace SyreLio.Workspace.Action
{
    /// <summary>
    /// A base for actions of create targets that have parents in Mestro tree by storing resource IDs to the parent.
    /// </summary>
    public abstract class CreateMaestroChildTargetAction : IActionBaseExt<string>
    {
        /// <summary>
        /// Set by Execute(string) before CreateTarget runs, so CreateTargetCore overrides can read
        /// the parent's name.
        /// </summary>
        protected string parentName;

        public void Execute(string parentName)
        {
            this.parentName = parentName;

            WorkspaceModel workspace = MainModel.Instance.Workspace;

            // A null from CreateTarget means nothing is added or saved.
            TargetModel target = CreateTarget(parentName);
            if (target != null)
            {
                workspace.AddTarget(target, SaveResId, true);
                if (SaveResId)
                {
                    // Resources are saved for the parent controller, looked up by the name just
                    // stored on the target, not for the new child.
                    workspace.SaveSpecificMaestroResources(workspace.Targets.GetTarget(target.ParentGMASName));
                }
            }
        }

        public void Execute()
        {
            // Children need a parent name, so the parameterless overload is not supported.
            throw new NotSupportedException();
        }

        #region Protected methods

        /// <summary>
        /// Template method pattern.
        /// Creates an empty taregt model, then fills parent name, target type, and name
        /// </summary>
        /// <param name="parentName"></param>
        protected virtual TargetModel CreateTarget(string parentName)
        {
            TargetModel targetModel = CreateTargetCore();
            if (targetModel != null)
            {
                // With no parent name the type, device type and parent stay as CreateTargetCore
                // left them, but an ID and name are still assigned.
                if (!string.IsNullOrEmpty(parentName))
                {
                    targetModel.TargetType = TargetType;
                    targetModel.DeviceType = DeviceType;
                    targetModel.ParentGMASName = parentName;
                }
                // The ID must be set after ParentGMASName, since it is counted within that parent.
                SetTargetId(targetModel);
                int count = GetDrivesNextCount(targetModel, parentName);
                // Counts below 10 get a leading zero: prefix "a" with count 3 gives "a03", with
                // count 12 gives "a12".
                targetModel.Name = NamePrefix + (count < 10 ? ("0" + count) : count.ToString());
            }

            return targetModel;
        }

        protected virtual void SetTargetId(TargetModel target)
        {
            int id = MainModel.Instance.Workspace.Targets.GetIdInMaestro(target.TargetType, target.ParentGMASName);
            // IDs follow the value returned for this type under this parent; for example 4 gives
            // ID 5.
            target.ID = id + 1;
        }

        protected virtual int GetDrivesNextCount(TargetModel target, string parentName)
        {
            var children = new TargetModelsCollection();
            MainModel.Instance.Workspace.Targets.GetMaestroChildren(parentName, ref children);

            int curMax = 0;
            int nameCount = 0;
            foreach(var child in children)
            {
                if(child.TargetType != TargetType)
                    continue;
                // Names whose text after the prefix is not a number are skipped; a child name
                // shorter than the prefix throws here.
                if (int.TryParse(child.Name.Substring(NamePrefix.Length), out nameCount))
                    if (nameCount > curMax)
                        curMax = nameCount;
            }
            // Next number is one above the highest used, not the first gap: "a01" and "a05" give
            // 6; no children give 1.
            curMax += 1;
            return curMax;
        }

        /// <summary>
        /// Creates an target model with specific device type.
        /// </summary>
        protected abstract TargetModel CreateTargetCore();
        /// <summary>
        /// Each Maestro child should have a specific prefix to his name,
        /// e.g. a for Drive, b for Simple Drive.
        /// </summary>
        protected abstract string NamePrefix { get; }
        /// <summary>
        /// Getting of a specific target type.
        /// </summary>
        protected abstract TargetType TargetType { get; }


        /// <summary>
        /// Determines what kind of device type should be set to the target.
        /// </summary>
        protected virtual DeviceTypeEnum DeviceType
        {
            get { return DeviceTypeEnum.ds402; }
        }

        protected abstract bool SaveResId { get; }
        #endregion
    }
}
