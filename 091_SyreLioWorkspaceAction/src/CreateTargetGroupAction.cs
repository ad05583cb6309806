/*
 * Creates a group target under a Maestro parent for the base child-target action, and refuses once
 * the parent already has sixteen groups. The overrides give the base its name prefix, its type and
 * its resource-ID flag.
 */
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.Workspace.Action.Properties;
using SyreLio.Workspace.Model;
using System;
using System.Linq;

namespace SyreLio.Workspace.Action
{
    public class CreateTargetGroupAction : CreateMaestroChildTargetAction
    {
        /// <summary>
        /// Counts the group targets already under parentName. For example, 15 gives a new
        /// GMASGroupTargetModel, while 16 or more gives null.
        /// </summary>
        protected override TargetModel CreateTargetCore()
        {
            TargetModelsCollection MaestroGroupTargets = new TargetModelsCollection();
            MainModel.Instance.Workspace.Targets.GetMaestroGroupTargets(parentName, ref MaestroGroupTargets);
            if (MaestroGroupTargets.Count < 16)
            {
                return new GMASGroupTargetModel();
            }
            return null;
        }

        protected override string NamePrefix
        {
            get { return "v"; }
        }

        protected override TargetType TargetType
        {
            get { return TargetType.Group; }
        }

        protected override bool SaveResId
        {
            get { return true; }
        }
    }
}
