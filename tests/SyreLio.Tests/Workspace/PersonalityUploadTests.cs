using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents.Personality;
using DriveStandIn;
using SyreLio.Communication.Drive;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Action.RecorderToolAction;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Model;
using Xunit;

namespace SyreLio.Tests.Workspace
{
    /// <summary>
    /// The devices' personalities, taken from the devices by the program's upload actions when the
    /// program keeps none for their firmware: a drive's as ConnectSingleAxisTargetAction's worker
    /// takes it (Tools/StandInDrive), the controller's on connect. Each test first removes the kept
    /// file, which an earlier connection may have uploaded.
    /// </summary>
    public class PersonalityUploadTests
    {
        [Fact]
        public void ADrivesPersonalityIsUploadedAndItsParametersAndErrorTextsReadFromIt()
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                SingleAxisTargetModel drive = null;
                try
                {
                    drive = StandInDrive.Connect("Uploaded", listener);
                    drive.Disconnect();
                    File.Delete(PersonalityUtils.GetPersonalityFilePath(drive));
                    drive = StandInDrive.Connect("Uploaded", listener);

                    Assert.True(File.Exists(PersonalityUtils.GetPersonalityFilePath(drive)));
                    var personality = ((SingleAxisCommunication)drive.Communication).DriveConnection.PersonalityModel;
                    var speed = (DriveParameterModel)personality.ParametersDictionary["SP"];
                    Assert.Equal(typeof(int), speed.ParamType);
                    Assert.Equal(10000, speed.DefaultValue);
                    Assert.True(speed.Edit);
                    Assert.Equal("Velocity", personality.SignalsMetaData[4].Name);

                    // A command the drive refuses is told with the drive's own text for its code.
                    string response, error;
                    Assert.False(drive.SendCommandCheckErr("ZZ", out response, out error, 1000));
                    Assert.EndsWith("Unknown command", error);
                }
                finally
                {
                    if (drive != null) drive.Disconnect();
                }
            }
        }

        /// <summary>
        /// The drive goes away after its connection: the upload's first read gets no answer, and
        /// the upload fails with the program's text for a communication failure (its resource
        /// table holds no text for it) and leaves no personality file.
        /// </summary>
        [Fact]
        public void AnUploadFromADriveThatIsNotThereFailsWithTheCommunicationFailure()
        {
            Definitions.Load();
            SingleAxisTargetModel drive;
            using (var listener = new DriveListener(0, "1"))
                drive = StandInDrive.Connect("Gone", listener);
            try
            {
                string file = PersonalityUtils.GetPersonalityFilePath(drive);
                File.Delete(file);

                var upload = StandInDrive.UploadPersonality(drive);

                Assert.False(upload.IsSucceeded);
                var texts = new ResourceManager("DraleLix.Drive.EASComponents.Properties.LibraryErrorDescriptions", typeof(DrivePersonalityModel).Assembly);
                Assert.Equal(texts.GetString("CommunicationFailure"), upload.Error);
                Assert.False(File.Exists(file));
            }
            finally { drive.Disconnect(); }
        }

        [Fact]
        public void TheControllersPersonalityIsUploadedOnConnectAndItsRecorderSignalsAndErrorTextsTakenFromIt()
        {
            Definitions.Load();
            string folder = StandInController.Folder("personality");
            try
            {
                GMASNetworkTargetModel axis;
                var controller = StandInController.Add(folder, out axis);
                foreach (var kept in Directory.GetFiles(ProgramDataFolder.Personalities, "GmasPersonality_*.xml")) File.Delete(kept);
                StandInController.Connect(controller);

                // The upload finishes on the library's thread, after the connect has returned; the
                // recorder then reads the personality kept under the controller's version.
                Assert.True(SpinWait.SpinUntil(() => controller.GetErrorText("-3").Contains("Wrong node state"), TimeSpan.FromSeconds(5)));
                PersonalitiesRepository.Instance.RemovePersonality(DeviceType.Maestro, controller.Version);
                var tool = (RecorderToolModel)ToolModelFactory.Instance.GetToolModel("RecorderToolModel");
                tool.SelectedTarget = controller;
                ((IActionBaseExt<RecorderToolModel>)ActionsRepository.Instance.GetIAction(typeof(InitRecorderToolAction))).Execute(tool);
                Assert.Contains("Actual Position", tool.GmasAxes[axis].SignalSetups.Select(s => s.Name));
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }
    }
}
