using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using DriveStandIn;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.UploadsAndDownloads.ViewModel;
using SyreLio.UploadsAndDownloads.ViewModel.Commands;
using SyreLio.UploadsAndDownloads.ViewModel.ParametersHandling;
using SyreLio.UploadsAndDownloads.Model.ParametersHandling;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
using SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload.DownloadProcess;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.UI.NotifyDirty;
using SyreLio.Workspace.Action;
using Xunit;

namespace SyreLio.Tests.UploadsAndDownloads
{
    /// <summary>
    /// The drives are connected as the program's connect does it (Tools/StandInDrive). The dialogs'
    /// settings are set as their view models save them.
    /// </summary>
    public class UploadsAndDownloadsTests
    {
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
            string folder = Path.Combine(Path.GetTempPath(), "parameters-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (var listener1 = new DriveListener(0, "1"))
            using (var listener2 = new DriveListener(0, "2"))
            {
                SingleAxisTargetModel d1 = null, d2 = null;
                try
                {
                    d1 = StandInDrive.Connect("D1", listener1);
                    d2 = StandInDrive.Connect("D2", listener2);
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

        /// <summary>
        /// The binary image of the parameters the drive saved to flash, with the parameters file for
        /// the field bus that the upload writes beside it, read through the drive's personality.
        /// </summary>
        [Fact]
        public void TheParametersImageOfADriveHoldsWhatItSavedToFlash()
        {
            Definitions.Load();
            string folder = Path.Combine(Path.GetTempPath(), "parameters-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (var listener = new DriveListener(0, "1"))
            {
                SingleAxisTargetModel drive = null;
                try
                {
                    drive = StandInDrive.Connect("D1", listener);
                    string response, error;
                    Assert.True(drive.SendCommandCheckErr("SP=777", out response, out error, 1000));

                    var up = new UpDownloadModelBase(UploadDownloadWorkingMode.UploadDriveParametersBinaryGold);
                    up.TargetsData.Add(new ProcessStatus(drive, up));
                    up.Path = Path.Combine(folder, "p.gimg");
                    Assert.True(up.IsPathValid);
                    up.SettingsObject = new UploadBinSettings { SaveToFlash = true, CreateFoEXml = true };
                    Run(up);

                    Assert.Equal("USER_PARAM_DATA", XDocument.Load(up.Path).Root.Element("TYPE").Value);
                    var commands = XDocument.Load(Path.Combine(folder, "FoePrmp.xml")).Root.Element("Command");
                    Assert.Equal("777", commands.Element("SP_1").Element("Value").Value);
                    Assert.Equal("0", commands.Element("AC_1").Element("Value").Value);
                }
                finally
                {
                    if (drive != null) drive.Disconnect();
                    Directory.Delete(folder, true);
                }
            }
        }

        /// <summary>
        /// The upload dialog lists the controller's user files over its telnet session; the file
        /// picked there comes back as it went down.
        /// </summary>
        [Fact]
        public void AUserFileDownloadedToTheControllerIsListedForTheUploadAndComesBackTheSame()
        {
            Definitions.Load();
            string folder = StandInController.Folder("userfile");
            try
            {
                var controller = StandInController.Add(folder);
                StandInController.Connect(controller);
                string file = Path.Combine(folder, "Cycle.txt");
                File.WriteAllText(file, "MoveAbsolute a01 1000\r\nMoveAbsolute a02 -250\r\n");

                // As the launcher joins a dialog: its model, the controllers it may act on, the view model that selects the first.
                var down = new UpDownloadModelBase(UploadDownloadWorkingMode.DownloadGmasUserFile);
                down.AvailableTargets = new List<TargetModel> { controller };
                new SingleActionViewModel { Model = down };
                down.Path = file;
                Assert.True(down.IsPathValid);
                Run(down);

                var up = new UpDownloadModelBase(UploadDownloadWorkingMode.UploadGmasUserFile);
                up.AvailableTargets = new List<TargetModel> { controller };
                var dialog = new SingleActionUploadGmasUserFileViewModel { Model = up };
                Assert.True(SpinWait.SpinUntil(() => !dialog.IsLoading && dialog.Files.Count > 0, TimeSpan.FromSeconds(10)));
                var listed = dialog.Files.Single(f => f.FileName == "Cycle.txt");
                Assert.Equal(new FileInfo(file).Length + "B", listed.FileSzie);
                dialog.SelectedFile = listed;
                string back = Path.Combine(folder, "back");
                Directory.CreateDirectory(back);
                up.Path = back;
                Assert.True(dialog.IsActionAvailable);
                Run(up);
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(back, "Cycle.txt")));
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }

        /// <summary>
        /// A PAL file over FoE to both drives of the controller: both rows end done, and each drive
        /// tells the file's version.
        /// </summary>
        [Fact]
        public void AnFoePalDownloadToBothDrivesEndsWithBothDoneAndTheirVersionTheFiles()
        {
            Definitions.Load();
            string folder = StandInController.Folder("foe-pal");
            try
            {
                GMASNetworkTargetModel a01;
                var controller = OperationalWithTwoDrives(folder, out a01);
                var drives = MainModel.Instance.Workspace.Targets.OfType<GMASNetworkTargetModel>().ToList();
                foreach (var drive in drives)
                    drive.Axis.PowerOff(DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM.MC_ABORTING_MODE);
                string pal = Path.Combine(folder, "Gold.pbin");
                File.WriteAllText(pal, "FoEPalDownload__CommServer_G_Gold_Drive_Pal PAL Ver 31.8 \r\n");

                var model = new UpDownloadFoeModel(UploadDownloadWorkingMode.DownloadFoePal);
                model.AvailableTargets = new List<TargetModel> { controller }.Concat(drives).ToList();
                var dialog = new FoeActionViewModel { Model = model };
                model.Path = pal;
                Assert.True(model.IsPathValid);
                Assert.Equal(2, model.TargetsData.Count);
                Assert.True(dialog.IsActionAvailable);
                Run(model);

                Assert.True(SpinWait.SpinUntil(() => model.SelectedGMAS.ProcessStage != ProcessStage.Running, TimeSpan.FromSeconds(30)));
                Assert.Equal(ProcessStage.Idle, model.SelectedGMAS.ProcessStage);
                foreach (var row in model.TargetsData)
                {
                    Assert.Equal(ProcessStage.Idle, row.ProcessStage);
                    Assert.Equal(100, row.Progress);
                    string version;
                    ((GMASNetworkTargetModel)row.Target).SendCommand("VP", out version);
                    Assert.Equal("31", version);
                }
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }

        /// <summary>
        /// The download page's run, with a firmware file picked for both drives behind the
        /// controller (held open by another program, so its transfer fails): the drives' group is
        /// sent, and its end names them.
        /// </summary>
        [Fact]
        public void AWorkspaceFirmwareDownloadSendsTheFileToTheDrivesBehindTheController()
        {
            Definitions.Load();
            string folder = StandInController.Folder("wfd-foe");
            try
            {
                GMASNetworkTargetModel a01;
                var controller = OperationalWithTwoDrives(folder, out a01);
                var drives = MainModel.Instance.Workspace.Targets.OfType<GMASNetworkTargetModel>().ToList();
                foreach (var drive in drives)
                    drive.Axis.PowerOff(DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM.MC_ABORTING_MODE);
                string abs = Path.Combine(folder, "Gold_01.abs");
                File.WriteAllText(abs, "firmware");

                // The firmware page's tree, as it lists the controller and its drives, the file picked for each drive.
                var tree = new FirmwareTarget { FirmwareTargetModel = controller, FirmwareTargetName = controller.Name, FirmwareType = FirmwareTargetTypeEnum.GMAS, Children = new NotifyDirtyCollection<FirmwareTarget>() };
                foreach (var drive in drives)
                    tree.Children.Add(new FirmwareTarget { FirmwareTargetModel = drive, FirmwareTargetName = drive.Name, ParentTarget = controller.Name, FirmwareType = FirmwareTargetTypeEnum.DriveEtherCATSlave, FirmwareVersion = new DriveFileVersion { FileProp = new FileInfo(abs) } });
                var firmware = new FirmwareModel();
                firmware.FirmwareCollection.Children = new NotifyDirtyCollection<FirmwareTarget> { tree };
                var page = new DownloadPageModel();
                foreach (var stage in page.StagesList.Skip(1)) stage.DownloadThisPhase = false;
                using (new FileStream(abs, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    new WFDProcessCommand { PagesModels = new Dictionary<DownloadStageEnum, object> { { DownloadStageEnum.Firmware, firmware } } }.Execute(page);
                    Assert.True(SpinWait.SpinUntil(() => page.DownloadStatus == ProcessStatusEnum.Done, TimeSpan.FromSeconds(60)));
                }
                Assert.Contains(page.StatusList, line => line.StatusDescripton.Contains(controller.Name + "." + a01.Name));
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }

        /// <summary>
        /// The controller's motors-off check before a download, with its first drive enabled (its
        /// status read) and the second's status not read yet: only the first is listed for power-off.
        /// </summary>
        [Fact]
        public void OnlyTheEnabledDriveOfTheControllerIsListedForPowerOff()
        {
            Definitions.Load();
            string folder = StandInController.Folder("motors-off");
            try
            {
                GMASNetworkTargetModel a01;
                var controller = OperationalWithTwoDrives(folder, out a01);
                a01.Axis.PowerOn(DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM.MC_ABORTING_MODE);
                Assert.True(a01.RefreshLastErrorMessage());

                var exceptions = new List<Tuple<TargetModel, VerificationStates>>();
                GMASStateVerification.VerifyAllMotorsOff(controller, exceptions);
                Assert.Equal(new[] { a01.Name }, exceptions.Select(e => e.Item1.Name));
            }
            finally
            {
                StandInController.Clear(folder);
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

        /// <summary>A controller that holds no parameters file fails the transfer of its upload: the row ends failed.</summary>
        [Fact]
        public void AControllerParametersUploadWhoseTransferFailsEndsFailed()
        {
            Definitions.Load();
            string folder = StandInController.Folder("gmas-upload");
            try
            {
                var controller = StandInController.Add(folder);
                StandInController.Connect(controller);
                var row = new UploadDownloadViewModel { UpDownloadParamsModel = new DownloadParamsModel { Target = controller }, UpDownloadModel = new UpDownloadHandlingParamsModel() };
                new GMASUploadWorker { UploadHandlingParamsVM = row }.startWorker();
                Assert.True(SpinWait.SpinUntil(() => row.UpDownloadModel.Status == UpDownloadStaus.Success || row.UpDownloadModel.Status == UpDownloadStaus.Failure, TimeSpan.FromSeconds(30)));
                Assert.Equal(UpDownloadStaus.Failure, row.UpDownloadModel.Status);
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }

        /// <summary>A parameters file held open by another program fails the transfer of its download: the row ends failed.</summary>
        [Fact]
        public void AControllerParametersDownloadWhoseTransferFailsEndsFailed()
        {
            Definitions.Load();
            string folder = StandInController.Folder("gmas-download");
            try
            {
                var controller = StandInController.Add(folder);
                StandInController.Connect(controller);
                string file = Path.Combine(folder, "MMCParameters.xml");
                File.WriteAllText(file, "<root/>");
                var row = new UploadDownloadViewModel { UpDownloadParamsModel = new DownloadParamsModel { Target = controller, Source = new SourceDownloadParamsModel { Path = file } }, UpDownloadModel = new UpDownloadHandlingParamsModel() };
                using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    new GMASDownloadWorker { UploadHandlingParamsVM = row }.startWorker();
                    Assert.True(SpinWait.SpinUntil(() => row.UpDownloadModel.Status == UpDownloadStaus.Success || row.UpDownloadModel.Status == UpDownloadStaus.Failure, TimeSpan.FromSeconds(30)));
                }
                Assert.Equal(UpDownloadStaus.Failure, row.UpDownloadModel.Status);
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }

        /// <summary>
        /// A connected, operational controller of the stand-in with two drives in the open workspace.
        /// </summary>
        static MaestroTargetModel OperationalWithTwoDrives(string folder, out GMASNetworkTargetModel a01)
        {
            var controller = StandInController.Add(folder, out a01);
            ((IActionBaseExt<string>)ActionsRepository.Instance.GetIAction(typeof(CreateGoldDriveMaestroNetworkTargetAction))).Execute(controller.Name);
            // The added drive gave the controller a new resource ID; Reach gives it the stand-in's again.
            StandInController.Reach(controller);
            StandInController.Connect(controller);
            StandInController.ToOperationMode(controller);
            return controller;
        }
    }
}
