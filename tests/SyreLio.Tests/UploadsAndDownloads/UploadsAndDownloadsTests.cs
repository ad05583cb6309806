using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.Drive.EASComponents.ProductInfo;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using DriveStandIn;
using SyreLio.Communication.Base;
using SyreLio.Communication.Drive;
using SyreLio.Controller.Command;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.UploadsAndDownloads.ViewModel.Commands;
using Xunit;

namespace SyreLio.Tests.UploadsAndDownloads
{
    /// <summary>
    /// The drives are connected as ConnectSingleAxisTargetAction's worker does it (connect, product
    /// info, personality): the action itself waits on its loading window (Window.ShowDialog), which
    /// is WPF and can't open under Mono. The dialogs' settings are set as their view models save them.
    /// </summary>
    public class UploadsAndDownloadsTests
    {
        /// <summary>The personality a Gold drive of the stand-in uploads when it is first connected: the editable parameters the tests' jobs read.</summary>
        const string Personality = "<ROOT><version>1.0.0.0</version><version.h>struct CUserParameters\n{\n" +
            "int32 AC; // Code=AC, Edit=Yes, View=Yes\nint32 SP; // Code=SP, Edit=Yes, View=Yes\nint32 CA[71]; // Code=CA, Edit=Yes, View=Yes\n" +
            "float CL[3]; // Code=CL, Edit=Yes, View=Yes\nint32 DC; // Code=DC, Edit=Yes, View=Yes\nint32 SD; // Code=SD, Edit=Yes, View=Yes\n" +
            "int32 UM; // Code=UM, Edit=Yes, View=Yes\n};\nenum EUnused\n{\n};\n" +
            "</version.h><Text_10>1, Unknown command</Text_10></ROOT>";

        static SingleAxisTargetModel Connected(string name, DriveListener listener)
        {
            var drive = new SingleAxisTargetModel(name)
            {
                TargetType = TargetType.DriveNG,
                CommunicationInfo = CommunicationInfo.CreateIPGWCommunicationInfo("127.0.0.1", "127.0.0.1", listener.Port.ToString())
            };
            Assert.True(drive.Connect());
            ProductInfoLoadErrors loaded;
            drive.ProductInfo = ((ISingleAxisCommunication)drive.Communication).GetProductInfo(out loaded);
            File.WriteAllText(PersonalityUtils.GetPersonalityFilePath(drive), Personality);
            ((SingleAxisCommunication)drive.Communication).DriveConnection.PersonalityModel = (DrivePersonalityModel)PersonalitiesRepository.Instance.GetPersonality(drive);
            return drive;
        }

        /// <summary>Runs the dialog's command; the row leaves its "Waiting" note once the command's worker starts.</summary>
        static void Run(UpDownloadModelBase model)
        {
            CommandRepository.Instance.GetCommand(typeof(DownloadUploadCommand)).Execute(model);
            var row = model.TargetsData[0];
            Assert.True(SpinWait.SpinUntil(() => row.Note != "Waiting" && row.ProcessStage != ProcessStage.Running, TimeSpan.FromSeconds(30)));
            Assert.Equal(ProcessStage.Idle, row.ProcessStage);
        }

        [Fact]
        public void ParametersUploadedFromOneDriveAreDownloadedToAnother()
        {
            Definitions.Load();
            if (EASApplicationContext.Instance.ExtraParamsModel == null)
                EASApplicationContext.Instance.ExtraParamsModel = new ExtraPersonalityParamsModel();
            if (EASApplicationContext.Instance.ExtraGoldTextualParamsModel == null)
                EASApplicationContext.Instance.ExtraGoldTextualParamsModel = new ExtraGoldTextualParamsModel { ExtraGoldTextualParams = new Dictionary<string, string>() };
            string folder = Path.Combine(Path.GetTempPath(), "parameters-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (var listener1 = new DriveListener(0, "1"))
            using (var listener2 = new DriveListener(0, "2"))
            {
                SingleAxisTargetModel d1 = null, d2 = null;
                try
                {
                    d1 = Connected("D1", listener1);
                    d2 = Connected("D2", listener2);
                    string response, error;
                    Assert.True(d1.SendCommandCheckErr("AC=1234", out response, out error, 1000));
                    Assert.True(d1.SendCommandCheckErr("SP=777", out response, out error, 1000));

                    var up = new UpDownloadModelBase(UploadDownloadWorkingMode.UploadDriveParametersTextualGold);
                    up.TargetsData.Add(new ProcessStatus(d1, up));
                    up.Path = Path.Combine(folder, "p.gprm");
                    Assert.True(up.IsPathValid);
                    up.SettingsObject = new UploadTxtSettings { StopOnError = false };
                    Run(up);

                    var down = new UpDownloadDwonloadTxtParametersModel(UploadDownloadWorkingMode.DowloadDriveParametersTextualGold);
                    down.TargetsData.Add(new ProcessStatus(d2, down));
                    down.Path = up.Path;
                    Assert.True(down.IsPathValid);
                    down.SettingsObject = new DownloadTxtSettings { SaveToFlash = true, RetainCommunicationParams = DownloadComTxtParamsType.False };
                    Run(down);

                    Assert.True(d2.SendCommandCheckErr("AC", out response, out error, 1000));
                    Assert.Equal("1234", response);
                    Assert.True(d2.SendCommandCheckErr("SP", out response, out error, 1000));
                    Assert.Equal("777", response);
                }
                finally
                {
                    if (d1 != null) d1.Disconnect();
                    if (d2 != null) d2.Disconnect();
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public void AParametersFileOfAnotherDriveTypeIsRefused()
        {
            string file = Path.Combine(Path.GetTempPath(), "parameters-" + Guid.NewGuid().ToString("N") + ".sprm");
            File.WriteAllText(file, "AC=1234\r\n");
            try
            {
                var down = new UpDownloadDwonloadTxtParametersModel(UploadDownloadWorkingMode.DowloadDriveParametersTextualGold) { Path = file };
                Assert.False(down.IsPathValid);
                Assert.Equal("File extension is wrong", down.ContainerDialogError);
            }
            finally { File.Delete(file); }
        }
    }
}
