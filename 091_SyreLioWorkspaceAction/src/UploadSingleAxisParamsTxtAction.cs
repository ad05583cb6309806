/*
 * Sends a read request for each parameter and array element of a single-axis drive, one request at
 * a time on a BackgroundWorker. It reports progress, completion or cancellation through an
 * UploadSingleAxisParametersProperties object. The drive type and firmware version choose the
 * personality that lists the parameters, and array filters narrow which array indexes are
 * requested. SendRequestToDrive flags a lost connection, which the loops turn into cancellation.
 * Finished is also raised when the work returns early for lack of a target, connection or
 * personality.
 */
namespace SyreLio.Workspace.Action
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;

    using Common.Logging;

    using SyreLio.Activity.Model;
    using SyreLio.Controller.Action;
    using SyreLio.Controller.Command;
    using SyreLio.Core.Model;
    using SyreLio.Main.Model;    
    using SyreLio.Settings.Model;
    using SyreLio.Settings.Model.General;
    using SyreLio.Target.Model;
    using SyreLio.Target.Model.TargetDevices;

    using DraleLix.Common.EASComponents.Personality;
    using DraleLix.Drive.EASComponents.Personality;

    public class UploadSingleAxisParamsTxtAction : IActionBaseExt<UploadSingleAxisParametersProperties>
    {
        private readonly ILog log = LogManager.GetLogger(typeof(UploadSingleAxisParamsTxtAction));

        private UploadSingleAxisParametersProperties model;

        private Dictionary<string, ArrayFilters> _arrayFilters = new Dictionary<string, ArrayFilters>();

        private TargetModel targetModel;
      
        BackgroundWorker UploadThread;

        /// <summary>
        /// Copy of Cancel taken in Execute; it only decides whether AllLoaded is set at the end,
        /// while stopping mid-run reads model.Cancel.
        /// </summary>
        private bool isCanceled = false;
        
        public void Execute(UploadSingleAxisParametersProperties param)
        {
            this.model = param;
            this.targetModel = param.TargetModel;
            this._arrayFilters = param.ArrayFilters;
            isCanceled = param.Cancel;

            InitAndStartBackgroundWorker();
        }

        /// <summary>
        /// Uses the selected target without taking a new properties object, so model and filters
        /// keep whatever an earlier call left. On a fresh instance that means no progress reports,
        /// no completion events and an empty filter dictionary.
        /// </summary>
        public void Execute()
        {
            this.targetModel = MainModel.Instance.CurrentActivity.CurrentToolset.MainTool.SelectedTarget;

            InitAndStartBackgroundWorker();
        }


        /// <summary>
        /// A new worker is created on each call. Its progress and completion handlers run through
        /// the synchronization context of the thread that calls RunWorkerAsync, if that thread has
        /// one. Cancellation works through DoWork setting e.Cancel.
        /// </summary>
        private void InitAndStartBackgroundWorker()
        {
            this.UploadThread = new BackgroundWorker();
            this.UploadThread.DoWork += new DoWorkEventHandler(this.UploadSnapshotFromDrive);
            this.UploadThread.ProgressChanged += this._bw_ProgressEvent;
            this.UploadThread.RunWorkerCompleted += this._bw_CompletedEvent;
            this.UploadThread.WorkerReportsProgress = true;
            this.UploadThread.RunWorkerAsync();
        }

        private void _bw_ProgressEvent(object sender, ProgressChangedEventArgs e)
        {
            if (this.model != null)
            {
                this.model.RaiseProgressEvent(e);
            }
        }

        /// <summary>
        /// An exception thrown in DoWork arrives as e.Error; it is logged and then reported through
        /// the Cancelled event, just like a user or connection stop. Finished only follows a normal
        /// return.
        /// </summary>
        private void _bw_CompletedEvent(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                log.Error("Upload of single axis parameters failed", e.Error);
                if (this.model != null)
                    this.model.RaiseCancelledEvent();
            }
            else if (e.Cancelled)
            {
                if (this.model != null)
                    this.model.RaiseCancelledEvent();
            }
            else
            {
                if (this.model != null)
                    this.model.RaiseFinishEvent();
            }
        }

        /// <summary>
        /// Runs on the worker thread and returns quietly when there is no target, communication,
        /// connection or personality; the completion handler reports that as Finished.
        /// </summary>
        private void UploadSnapshotFromDrive(object sender, DoWorkEventArgs e)
        {
            if (targetModel == null || targetModel.Communication == null)
            {
                return;
            }

            if (!targetModel.Connected)
            {
                return;
            }

            DeviceType deviceType = DeviceType.FLT;

            // Target types not listed keep the FLT default.
            switch (targetModel.TargetType)
            {
                case TargetType.DriveNG:
                case TargetType.DriveNGGMASHost:
                case TargetType.DriveNGGMASNetwork:
                    deviceType = DeviceType.AXIS;
                    break;
                case TargetType.DriveSimpleIQ:
                case TargetType.DriveSimpleIQGMASHost:
                case TargetType.DriveSimpleIQGMASNetwork:
                    deviceType = DeviceType.FLT;
                    break;
            }

            string firmwareVersion = targetModel.Version;

            // For the personality lookup, a SingleAxisTargetModel's FirmwareVersion replaces the
            // generic Version.
            SingleAxisTargetModel axisTargetModel = targetModel as SingleAxisTargetModel;

            if (axisTargetModel != null)
            {
                firmwareVersion = axisTargetModel.FirmwareVersion;
            }

            DrivePersonalityModel personality = PersonalitiesRepository.Instance.GetPersonality(deviceType, firmwareVersion) as DrivePersonalityModel;

            if (personality == null || personality.ParametersDictionary == null)
            {                
                return;
            }

            ExtraGoldTextualParamsModel extraParams = null;

            // Extra textual parameters are requested only for AXIS drives.
            if (deviceType == DeviceType.AXIS)
            {
                extraParams = EASApplicationContext.Instance.ExtraGoldTextualParamsModel;
            }

            int allparamlenght = extraParams != null ? extraParams.ExtraGoldTextualParams.Count : 0; 
         
            int lenghtCounter = 0;

            // Estimated request count, used as the divisor for progress.
            int parametersCount = personality.GetParametersDictionaryActualSize() + allparamlenght;

            // Each filter adjusts the estimate. Example: if GetArraySizeByName returns 9,
            // arraySize is 10; with FirstIndex 2 and LastIndex 5, lastIndex stays 5 and
            // parametersCount drops by 10 - 5 - 2 - 1 = 2. A LastIndex not above the clamped first
            // index is treated as reaching the end of the array.
            foreach (var arrayFilter in this._arrayFilters.Values)
            {
                int arraySize = personality.GetArraySizeByName(arrayFilter.ArrayName) + 1;

                int firstIndex = arrayFilter.FirstIndex < 0 ? 0 : arrayFilter.FirstIndex;
                int lastIndex = arrayFilter.LastIndex <= firstIndex ? arraySize : arrayFilter.LastIndex;
                parametersCount -= (arraySize) - lastIndex - (firstIndex) - 1;
            }
            
            foreach (var parameter in personality.ParametersDictionary.Values)
            {
                // Reserved buffers are never requested.
                if (!(parameter is DriveReservedBuffer))
                {
                    // A structure array with no member entries is requested once by its name and
                    // counted as one step.
                    if (parameter is DriveStructureArray && (parameter as DriveStructureArray).DriveParameters.Count == 0)
                    {
                        this.SendRequestToDrive(parameter.ParameterName);
                        lenghtCounter++;
                        // Progress is reported every tenth request; after 50 of 200 requests it
                        // reports 25.
                        if (lenghtCounter % 10 == 0)
                        {
                            if (this.model != null)
                                this.UploadThread.ReportProgress((int)((double)lenghtCounter / (parametersCount) * 100));
                        }
                    }
                    else
                    {
                        ArrayFilters arrayFilter = null;
                        // A filter with DontUploadNothong set skips the whole parameter; without
                        // it, the filter only limits indexes inside UploadSingleParamFromDrive.
                        if (this._arrayFilters.TryGetValue(parameter.ParameterName, out arrayFilter) && arrayFilter.DontUploadNothong)
                        {
                            continue;
                        }

                        // A parameter that is neither a simple nor a structure array gets no
                        // request in this branch.
                        if (parameter is DriveSimpleArray)
                        {
                            DriveSimpleArray driveParameter = (DriveSimpleArray)parameter;

                            // Both ends are inclusive. The check after each element ends the run
                            // with e.Cancel, so the completion handler raises Cancelled.
                            for (int i = driveParameter.StartingIndex; i <= driveParameter.EndingIndex; i++)
                            {
                                this.UploadSingleParamFromDrive(arrayFilter, i, parameter.ParameterName, parametersCount, ref lenghtCounter);
                                if (this.model != null && (this.model.Cancel || this.model.StopedDueToConnectionError))
                                {
                                    e.Cancel = true;
                                    return;
                                }
                            }
                        }
                        else if (parameter is DriveStructureArray)
                        {
                            foreach (DriveParameterModel param in (parameter as DriveStructureArray).DriveParameters.Values)
                            {
                                // Members are addressed by their EnumIndex, so the filter's index
                                // range applies to those values.
                                this.UploadSingleParamFromDrive(arrayFilter, param.EnumIndex, parameter.ParameterName, parametersCount, ref lenghtCounter);
                                if (this.model != null && (this.model.Cancel || this.model.StopedDueToConnectionError))
                                {
                                    e.Cancel = true;
                                    return;
                                }
                            }
                        }
                    }

                    if (this.model != null && (this.model.Cancel || this.model.StopedDueToConnectionError))
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }

            // Extra parameters ignore array filters and are requested by their dictionary key.
            if (extraParams != null)
            {
                foreach (var paramEntry in extraParams.ExtraGoldTextualParams)
                {
                    this.SendRequestToDrive(paramEntry.Key);

                    lenghtCounter++;
                    if (lenghtCounter % 10 == 0)
                    {
                        if (this.model != null)
                            this.UploadThread.ReportProgress((int)((double)lenghtCounter / (parametersCount) * 100));
                    }

                    if (this.model != null && (this.model.Cancel || this.model.StopedDueToConnectionError))
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }

            // Reached only when no loop returned early, and it acts only if the Cancel captured in
            // Execute was false. The casts throw if the target is not a SingleAxisTargetModel, and
            // that reaches the completion handler as e.Error.
            if (!isCanceled)
            {
                ((SingleAxisTargetModel)targetModel).ParamsContainer.AllLoaded = true;
                ((SingleAxisTargetModel)targetModel).UpToDateParamsContainer.AllLoaded = true;
            }          
        }

        /// <summary>
        /// The upload single param from drive.
        /// </summary>
        /// <param name="arrayFilter">
        /// The array filter.
        /// </param>
        /// <param name="paramIndex">
        /// The param index.
        /// </param>
        /// <param name="parameterName">
        /// The parameter name.
        /// </param>
        private void UploadSingleParamFromDrive(ArrayFilters arrayFilter, int paramIndex, string parameterName, int parametersCount, ref int index)
        {
            // The lower bound compares against the raw FirstIndex, while the upper bound applies
            // only when LastIndex exceeds the clamped first index. Example: FirstIndex 2 with
            // LastIndex 5 sends indexes 2 to 5; with LastIndex 0, every index from 2 upward is
            // sent. A skipped index does not advance the counter.
            if (arrayFilter != null)
            {
                int firstIndex = arrayFilter.FirstIndex < 0 ? 0 : arrayFilter.FirstIndex;
                if (paramIndex < arrayFilter.FirstIndex || (arrayFilter.LastIndex > firstIndex && paramIndex > arrayFilter.LastIndex))
                {
                    return;
                }
            }

            // The request text is the parameter name followed by the index in brackets, so index 3
            // gives the name followed by [3].
            string msg = string.Format("{0}[{1}]", parameterName, paramIndex);
            this.SendRequestToDrive(msg);           

            // index is the caller's counter passed by ref, so progress accumulates across all
            // arrays.
            index++;
            if (index % 10 == 0)
            {
                if (this.model != null)
                    this.UploadThread.ReportProgress((int)((double)index / parametersCount * 100));
            }
        }

        /// <summary>
        /// The send request to drive.
        /// </summary>
        /// <param name="request">
        /// The request.
        /// </param>
        private void SendRequestToDrive(string request)
        {
            // A disconnected target gets nothing and sets StopedDueToConnectionError, which the
            // loops check after each request. Without a model the loops never stop this way, and
            // each further call returns here.
            if(!targetModel.Connected)
            {
                if (model != null)
                    model.StopedDueToConnectionError = true;
                return;
            }

            // The response text is discarded. 4000 is passed as the timeout argument of
            // SendCommandCheckErr, and a non-empty drive error is logged without stopping the
            // upload.
            string dataRecived;
            string errMessageFromDrive;
            (targetModel as SingleAxisTargetModel).SendCommandCheckErr(request, out dataRecived, out errMessageFromDrive, 4000);

            if (errMessageFromDrive != string.Empty)
            {
                log.Error(String.Format("Can't send \"{0}\" command to drive \nDrive error message: {1}",
                                   request, errMessageFromDrive));
            }
        }
    }
}
