using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.Drive.EASComponents.ProductInfo;
using DriveStandIn;
using SyreLio.Communication.Base;
using SyreLio.Communication.Drive;
using SyreLio.Controller.Action;
using SyreLio.Controls.Model;
using SyreLio.Core.Base;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.ViewModel;
using SyreLio.Workspace.Action;
using Xunit;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// A Gold drive of the stand-in, connected as ConnectSingleAxisTargetAction's worker does it
    /// (connect, product info, personality: uploaded from the drive by the upload action when none
    /// is kept for its version, then loaded): the action itself waits on its loading window, which
    /// is WPF and can't open under Mono.
    /// </summary>
    static class StandInDrive
    {
        public static SingleAxisTargetModel Connect(string name, DriveListener listener)
        {
            return Connect(new SingleAxisTargetModel(name) { TargetType = TargetType.DriveNG }, listener);
        }

        /// <summary>Connects a drive target of the program (a workspace's) to the stand-in.</summary>
        public static SingleAxisTargetModel Connect(SingleAxisTargetModel drive, DriveListener listener)
        {
            drive.CommunicationInfo = CommunicationInfo.CreateIPGWCommunicationInfo("127.0.0.1", "127.0.0.1", listener.Port.ToString());
            return Connect(drive);
        }

        /// <summary>Connects a drive target on the communication it has (a gateway's, through a controller of the stand-in).</summary>
        public static SingleAxisTargetModel Connect(SingleAxisTargetModel drive)
        {
            Definitions.Load();
            Assert.True(drive.Connect());
            ProductInfoLoadErrors loaded;
            drive.ProductInfo = ((ISingleAxisCommunication)drive.Communication).GetProductInfo(out loaded);
            var deviceType = PersonalityUtils.GetTargetDeviceType(drive);
            if (!File.Exists(PersonalityUtils.GetPersonalityFilePath(drive)))
            {
                var upload = UploadPersonality(drive);
                Assert.True(upload.IsSucceeded, upload.Error);
                PersonalitiesRepository.Instance.RemovePersonality(deviceType, drive.FirmwareVersion);
            }
            ((SingleAxisCommunication)drive.Communication).DriveConnection.PersonalityModel = (DrivePersonalityModel)PersonalitiesRepository.Instance.GetPersonality(deviceType, drive.FirmwareVersion);
            return drive;
        }

        /// <summary>The worker's upload of the drive's personality to the file kept for its version.</summary>
        public static UploadSingleAxisPersonalityModel UploadPersonality(SingleAxisTargetModel drive)
        {
            var model = new UploadSingleAxisPersonalityModel { Path = PersonalityUtils.GetPersonalityFilePath(drive), Target = drive };
            var action = typeof(ConnectSingleAxisTargetAction).Assembly.GetType("SyreLio.Workspace.Action.UploadSingleAxisPersonalityAction");
            ((IActionBaseExt<UploadSingleAxisPersonalityModel>)ActionsRepository.Instance.GetIAction(action)).Execute(model);
            return model;
        }

        /// <summary>The drive's answer to a read of <paramref name="name"/>.</summary>
        public static string Read(SingleAxisTargetModel drive, string name)
        {
            string response, error;
            Assert.True(drive.SendCommandCheckErr(name, out response, out error, 1000));
            return response;
        }

        /// <summary>The drive's answer to a read of <paramref name="name"/>, as a number.</summary>
        public static double ReadNumber(SingleAxisTargetModel drive, string name)
        {
            return double.Parse(Read(drive, name), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>The tuner's tool model from the definitions, with the drive as its target.</summary>
        public static TunerToolModel Tuner(SingleAxisTargetModel drive)
        {
            var tool = (TunerToolModel)ToolModelFactory.Instance.GetToolModel("ExpertTuningToolModel");
            tool.SelectedTarget = drive;
            return tool;
        }

        /// <summary>
        /// Runs <paramref name="test"/> with the drive set-up activity current (as the start makes the
        /// one its settings name; the settings step gives it its first toolset) and, in the workspace,
        /// a connected drive of the stand-in for each name; then the drives are disconnected and the
        /// workspace cleared.
        /// </summary>
        public static void InWorkspace(System.Action<SyreLio.Activity.Model.Toolset.IToolsetModel, SingleAxisTargetModel[]> test, params string[] names)
        {
            Definitions.Load();
            var activity = SyreLio.Activity.Model.ActivityModelRepository.Instance[typeof(SyreLio.Activity.Model.DriveSetupAndMotionActivityModel)];
            if (activity.CurrentToolset == null)
                activity.CurrentToolset = activity.GetToolsets()[0];
            ActionsRepository.Instance.GetIAction(typeof(SyreLio.Activity.Action.DriveSetupAndMotionActivitySelectionAction)).Execute();
            var workspace = SyreLio.Main.Model.MainModel.Instance.Workspace;
            workspace.RemoveAllTargets();
            var listeners = new List<DriveListener>();
            var drives = new List<SingleAxisTargetModel>();
            try
            {
                foreach (string name in names)
                {
                    listeners.Add(new DriveListener(0, (listeners.Count + 1).ToString()));
                    drives.Add(Connect(name, listeners[listeners.Count - 1]));
                    drives[drives.Count - 1].CheckCommunicationVersion();
                    workspace.AddTarget(drives[drives.Count - 1], false);
                }
                test(activity.CurrentToolset, drives.ToArray());
            }
            finally
            {
                drives.ForEach(d => d.Disconnect());
                listeners.ForEach(l => l.Dispose());
                workspace.RemoveAllTargets();
            }
        }

        /// <summary>
        /// The tuning tool with its pages, as its tool view hands it to its view model
        /// (TunerToolView.ToolModel: InitPages, then the tool and its tree).
        /// </summary>
        public static TunerToolModel WithPages(TunerToolModel tool)
        {
            var viewModel = (TunerToolVM)ClassFactory.Instance.GetObject("ExpertTunningToolViewModel");
            viewModel.InitPages(tool);
            viewModel.ToolModel = tool;
            viewModel.InitializeTree();
            return tool;
        }
    }
}
