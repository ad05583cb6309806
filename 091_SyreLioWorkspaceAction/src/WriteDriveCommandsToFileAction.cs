using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Settings.Model.General;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.ViewModel;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents.Personality;

namespace SyreLio.Workspace.Action
{
    /// <summary>
    /// A class that write a SingelAxis target drive personality file based on the target model.
    /// </summary>
    public class WriteDriveCommandsToFileAction : IActionBaseExt<UploadSingleAxisParametersProperties>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WriteDriveCommandsToFileAction));
        private Dictionary<string, ArrayFilters> _arraysFilters = new Dictionary<string, ArrayFilters>();
        private SingleAxisTargetModel _singleAxisTargetModel;
        private string _path;

        private BackgroundWorker WriteCommandsToFileWorker;
        private UploadSingleAxisParametersProperties uploadSingleAxisParametersProperties;

        #region Method Execute

        /// <summary>
        /// Writes the Drive Commands file.
        /// </summary>
        public void Execute(UploadSingleAxisParametersProperties uploadSingleAxisParametersProperties)
        {
            this.uploadSingleAxisParametersProperties = uploadSingleAxisParametersProperties;

            // A null target model keeps whatever target was set by an earlier call; a non-null
            // target that is not single-axis ends the action with no file written and no finish
            // event.
            if (uploadSingleAxisParametersProperties.TargetModel != null)
            {
                _singleAxisTargetModel = uploadSingleAxisParametersProperties.TargetModel as SingleAxisTargetModel;
                if (_singleAxisTargetModel == null)
                {
                    return;
                }
            }


            //ArraysFilters
            _path = uploadSingleAxisParametersProperties.Path; //path to singleaxisparameters file
            // The caller's filters replace the field's initial empty dictionary, so a null here is
            // passed on to the writer as it is.
            _arraysFilters = uploadSingleAxisParametersProperties.ArrayFilters;

            //Do Backgroundworker
            InitAndStartBackgroundWorker();
        }

        /// <summary>
        /// Writes the Drive Commands file.
        /// </summary>
        public void Execute()
        {
            //Get model
            _singleAxisTargetModel = MainModel.Instance.CurrentActivity.CurrentToolset.MainTool.SelectedTarget as SingleAxisTargetModel;

            if (_singleAxisTargetModel == null)
            {
                return;
            }

            //Set path
            _path = $"{Path.GetTempPath()}SingleAxisParameters.xml";

            //Do Backgroundworker
            InitAndStartBackgroundWorker();
        }

        /// <summary>
        /// A new worker is created on each call, so the file is written off the calling thread and
        /// Execute returns before the file exists.
        /// </summary>
        private void InitAndStartBackgroundWorker()
        {
            WriteCommandsToFileWorker = new BackgroundWorker();
            WriteCommandsToFileWorker.DoWork += new DoWorkEventHandler(WriteCommandsToFile);
            WriteCommandsToFileWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_bw_CompletedEvent);
            WriteCommandsToFileWorker.WorkerReportsProgress = false;
            WriteCommandsToFileWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Function called on "DoWork" event for WriteCommandsToFileWorker
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WriteCommandsToFile(object sender, DoWorkEventArgs e)
        {
            // Each drive asks for the personality of its own kind, as the rest of the program does.
            DeviceType deviceType = PersonalityUtils.GetTargetDeviceType(_singleAxisTargetModel);

            // The personality is chosen by device type and firmware version; if none matches,
            // nothing is written, although the completed handler still raises the finish event.
            var drivePersonalityModel = PersonalitiesRepository.Instance.GetPersonality(deviceType, _singleAxisTargetModel.FirmwareVersion) as DrivePersonalityModel;
            if (drivePersonalityModel == null)
            {
                return;
            }

            var defaultOnlyForTest = false;

            // The flag is set only for economic drives when an XML upload was requested; the
            // parameterless Execute leaves the properties null, so it never sets the flag.
            if (deviceType == DeviceType.ECONOMIC_DRIVE && uploadSingleAxisParametersProperties != null && uploadSingleAxisParametersProperties.UploadXMLFile)
            {
                defaultOnlyForTest = true;
            }

            WriteCommandsToFileHelper.WriteCommandsToFile(_singleAxisTargetModel, drivePersonalityModel, _arraysFilters,
                _path, defaultOnlyForTest, uploadSingleAxisParametersProperties?.XmlFilePath);
        }

        /// <summary>
        /// Function called on "CompletedEvent" event for backgroundWorker
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _bw_CompletedEvent(object sender, RunWorkerCompletedEventArgs e)
        {
            // Finish is raised when the work succeeded or returned early, Cancelled when it threw;
            // both are skipped when Execute was called without properties.
            if (e.Error != null)
            {
                log.Error("Writing the drive commands file failed.", e.Error);
                uploadSingleAxisParametersProperties?.RaiseCancelledEvent();
                return;
            }

            uploadSingleAxisParametersProperties?.RaiseFinishEvent();
        }

        #endregion Method Execute
    }
}
