/*
 * Uploads a single-axis drive's parameters on a BackgroundWorker and then builds or refreshes the
 * explorer tree from them. Execute stores the explorer model and starts the worker. worker_DoWork
 * builds upload settings with GetSettings, starts the upload, and blocks on lockObject with
 * Monitor.Wait until DriveEvent pulses it on finish, on failure or on a close request. It then
 * runs CreateDriveTreeGridAction or FillDriveValuesAction, and worker_RunWorkerCompleted either
 * hands the tree to the grid or reports the cancellation. Errors from the start call and from
 * upload events are collected in driveModel.Error and shown together at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.ErrorProcessing;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.Workspace.Action;
using SyreLio.Core;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using DraleLix.Drive.EASComponents;
using SyreLio.Tools.Model;
using SyreLio.Core.UI.WPF.UploadTxtParametersFilter;
using System.Windows.Forms;
using SyreLio.Settings.Model.General;
using Common.Logging;

namespace SyreLio.Tools.Action.ParameterExplorer
{
  public class LoadDriveDataAction : IActionBaseExt<ParametersExplorerModel>
  {
    /// <summary>
    /// The worker waits on this object and the upload events pulse it; both do so only while
    /// holding the lock, as Monitor requires.
    /// </summary>
    private readonly object lockObject = new object();

    private event EventHandler ThredConpleted;

    /// <summary>
    /// This is set by Execute and read later by the worker and by the completion handler.
    /// </summary>
    private ParametersExplorerModel model;
    private ITreeGridModel oldModel;
    /// <summary>
    /// It is created anew at the start of each worker run, and the close-request handler sets its
    /// Cancel.
    /// </summary>
    private UploadSingleAxisParametersProperties uploadModel;
    /// <summary>
    /// target and driveModel are assigned in worker_DoWork before DriveEvent is subscribed, so
    /// DriveEvent always sees them set.
    /// </summary>
    private SingleAxisTargetModel target;
    private DriveParametersModel driveModel;

    /// <summary>
    /// param.SelectedModel is expected to be a DriveParametersModel. The local driveModel here is
    /// distinct from the field of the same name, which worker_DoWork assigns.
    /// </summary>
    public void Execute(ParametersExplorerModel param)
    {
      model = param;
      oldModel = param.SelectedModel.Model;
      DriveParametersModel driveModel = param.SelectedModel as DriveParametersModel;
      driveModel.RequestCloseEvent += driveModel_RequestCloseEvent;

      BackgroundWorker worker = new BackgroundWorker();
      worker.DoWork += worker_DoWork;
      worker.RunWorkerCompleted += this.worker_RunWorkerCompleted;
      worker.RunWorkerAsync();

      // Every return path of worker_DoWork sets OnDriveLoad back to false.
      driveModel.OnDriveLoad = true;
    }

    /// <summary>
    /// It sets Cancel on the upload properties and then unsubscribes itself from the model that
    /// raised the event.
    /// </summary>
    private void driveModel_RequestCloseEvent(object sender, EventArgs e)
    {
      uploadModel.Cancel = true;
      (sender as DriveParametersModel).RequestCloseEvent -= driveModel_RequestCloseEvent;
    }

    private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // Cancelled is true only when worker_DoWork set e.Cancel after a close request, and then the
      // grid model is left as it was. The early return after a failed upload request does not set
      // Cancel, so that path still rebuilds the grid model from the current Data.
      if (e.Cancelled)
      {
        MainModel.Instance.StatusModel.Info(Action.Properties.Resource.LoadedCanceled);
      }
      else
      {
        // As for a controller, the grid is given the tree the worker filled.
        model.SelectedModel.Model = new ParametersModel.TreeGridModel(model.SelectedModel.Data);
        MainModel.Instance.StatusModel.Info(Action.Properties.Resource.LoadedCompleted);

      }

      (sender as BackgroundWorker).RunWorkerCompleted -= worker_RunWorkerCompleted;
    }


    /// <summary>
    /// Converts the stored array-filter settings into UploadTxtSettings: Gold or Plat drives use
    /// the Gold lists and state, and every other drive uses the SimpleIQ ones. The overall state
    /// then decides the filters. All adds no filter, Default adds one NoArrays filter per array,
    /// and Custom adds one SelectedArrays range per matched array, based on that array's own state.
    /// </summary>
    private UploadTxtSettings GetSettings(SingleAxisTargetModel target)
    {
      UploadTxtSettings settings = new UploadTxtSettings();

      List<ArrayFilter> arraysFilter = new List<ArrayFilter>();
      var drivesArrayFilter = EASApplicationContext.Instance.CurrentSettingsModel.UploadArrayFilterToolSettingsModel;

      List<SyreLio.Settings.Model.ToolSettings.ArrayFiltersWrapper> drivesFilterFromSettings;
      SyreLio.Settings.Model.ToolSettings.ArrayState state;

      if (target.IsGoldOrPlatDrive())
      {
        drivesFilterFromSettings = drivesArrayFilter.ArrayFiltersGold;
        state = drivesArrayFilter.ArrayStateGold;
      }
      else
      {
        drivesFilterFromSettings = drivesArrayFilter.ArrayFiltersSimpleIQ;
        state = drivesArrayFilter.ArrayStateSimpleIQ;
      }

      // OnFirstSetting fills the defaults in the settings model, and the list and state are read
      // again because the earlier references do not see them.
      if (drivesFilterFromSettings == null || drivesFilterFromSettings.Count == 0)
      {
        drivesArrayFilter.OnFirstSetting();
        drivesFilterFromSettings = target.IsGoldOrPlatDrive() ? drivesArrayFilter.ArrayFiltersGold : drivesArrayFilter.ArrayFiltersSimpleIQ;
        state = target.IsGoldOrPlatDrive() ? drivesArrayFilter.ArrayStateGold : drivesArrayFilter.ArrayStateSimpleIQ;
      }

      foreach (SyreLio.Settings.Model.ToolSettings.ArrayFiltersWrapper filter in drivesFilterFromSettings)
      {
        // The last argument is true only for arrays whose own stored state is Default.
        arraysFilter.Add(
          new ArrayFilter(filter.ArrayFilter.ArrayName,
            filter.MinIndex, filter.CustomFirstIndex,
            filter.MaxIndex, filter.CustomLastIndex,
            filter.ArrayState == SyreLio.Settings.Model.ToolSettings.ArrayState.Default));
      }


      switch (state)
      {
        case SyreLio.Settings.Model.ToolSettings.ArrayState.All:
          // Under All each filter is switched to Custom, but nothing is added to settings.Filters.
          foreach (ArrayFilter item in arraysFilter)
          {
            item.SetArrayState(ArrayCurrentState.Custom);
          }
          break;
        case SyreLio.Settings.Model.ToolSettings.ArrayState.Default:
          foreach (ArrayFilter item in arraysFilter)
          {
            item.SetArrayState(ArrayCurrentState.Default);
            settings.Filters.Add(new ParametersFilter(item.ArrayName, ArrayFilterType.NoArrays));
          }
          break;
        case SyreLio.Settings.Model.ToolSettings.ArrayState.Custom:
          foreach (SyreLio.Settings.Model.ToolSettings.ArrayFiltersWrapper filterFromSettings in drivesFilterFromSettings)
          {
            // Matching is by array name; if names repeat in the settings, each of them matches the
            // first ArrayFilter of that name.
            ArrayFilter filterFromChageThis = arraysFilter.Where(x => x.ArrayName == filterFromSettings.ArrayFilter.ArrayName).FirstOrDefault();
            if (filterFromChageThis != null)
            {
              switch (filterFromSettings.ArrayState)
              {
                case SyreLio.Settings.Model.ToolSettings.ArrayState.All:
                  filterFromChageThis.RangeStartSelected = filterFromSettings.MinIndex;
                  // The stop index is capped at the filter's RangeStop while the start is not:
                  // MaxIndex 120 with RangeStop 99 gives a range that stops at 99.
                  filterFromChageThis.RangeStopSelected = filterFromSettings.MaxIndex > filterFromChageThis.RangeStop ? filterFromChageThis.RangeStop : filterFromSettings.MaxIndex;

                  break;
                case SyreLio.Settings.Model.ToolSettings.ArrayState.Default:
                  filterFromChageThis.RangeStartSelected = filterFromSettings.MinIndex;
                  // Default selects a single element, from MinIndex to MinIndex.
                  filterFromChageThis.RangeStopSelected = filterFromSettings.MinIndex;

                  break;
                case SyreLio.Settings.Model.ToolSettings.ArrayState.Custom:
                  // Custom uses the stored custom bounds as they are, without capping.
                  filterFromChageThis.RangeStartSelected = filterFromSettings.CustomFirstIndex;
                  filterFromChageThis.RangeStopSelected = filterFromSettings.CustomLastIndex;
                  break;
              }


              settings.Filters.Add(
                new ParametersFilter(filterFromChageThis.ArrayName,
                  ArrayFilterType.SelectedArrays,
                  filterFromChageThis.RangeStartSelected,
                  filterFromChageThis.RangeStopSelected));
            }

          }
          break;
      }
      return settings;
    }

    /// <summary>
    /// Runs on the worker thread: it copies the saved array filters for the selected target's
    /// device type into fresh upload properties, then requests the text upload with GetSettings'
    /// filters.
    /// </summary>
    private void worker_DoWork(object sender, DoWorkEventArgs e)
    {
      uploadModel = new UploadSingleAxisParametersProperties();
      Dictionary<string, ArrayFilters> saveArraysFilter = EASApplicationContext.Instance.CurrentSettingsModel.UploadArrayFilterToolSettingsModel.GetArraysFilterByDeviceType(PersonalityUtils.GetTargetDeviceType(model.SelectedTarget));

      if (saveArraysFilter != null)
      {
        foreach (KeyValuePair<string, ArrayFilters> filter in saveArraysFilter)
        {
          uploadModel.ArrayFilters.Add(filter.Key, filter.Value);
        }
      }

      driveModel = model.SelectedModel as DriveParametersModel;

      // Clearing Error first means only this run's messages are shown at the end.
      driveModel.Error = string.Empty;

      target = driveModel.Target as SingleAxisTargetModel;

      string fileName;
      ParametersUploadDownloadModel receivedData = target.UploadTxtParameters(null, GetSettings(target), out fileName) as ParametersUploadDownloadModel;
      // A null result, or one that is not a ParametersUploadDownloadModel, ends the run; a
      // non-empty fileName from the call replaces the generic failure details in the message.
      if (receivedData == null)
      {
        string details = Properties.Resource.LoadFailedDetails;
        if (!string.IsNullOrEmpty(fileName))
        {
          details = fileName;
        }
        MessagePanel.ShowMessagePanelMainApplication(Action.Properties.Resource.LoadFailedHeader, details, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        driveModel.OnDriveLoad = (false);
        return;
      }

      // All four events go to DriveEvent, which decides when the waiting worker is released.
      receivedData.OnFailed += DriveEvent;
      receivedData.OnFinish += DriveEvent;
      receivedData.OnProgress += DriveEvent;
      receivedData.OnStart += DriveEvent;

      IDriveErrorObject errorObject;
      // On a failed start the pulse comes before the Wait below; Monitor keeps no signal, so the
      // wait is skipped.
      bool started = receivedData.Start(out errorObject);
      if (!started)
      {
        lock (lockObject)
        {
          Monitor.Pulse(lockObject);
        }

        // The library's description is appended, and started stays false, so the lock block below
        // does not wait.
        driveModel.Error += errorObject.LibraryErrorDescription + "\n";
      }
      lock (lockObject)
      {
        OPERATION_STATUS status = ((IUploadDownloadModel)receivedData).OperationStatus;
        // The status is checked under the lock. If the upload already finished or failed before
        // this point, its pulse was missed and a wait would never be released, so the wait is
        // skipped; it is also skipped if a close has been requested.
        if (started && !driveModel.RequestClose && status != OPERATION_STATUS.OPERATION_FINISH && status != OPERATION_STATUS.OPERATION_FAIL)
        {
          Monitor.Wait(lockObject);
        }
      }

      // A close request overrides any upload result: the worker marks itself cancelled so the
      // completion handler keeps the old grid, and no tree action runs.
      if (driveModel.RequestClose)
      {
        e.Cancel = true;
        driveModel.OnDriveLoad = (false);
        return;
      }

      // As for a controller, the tree is built from the drive's personality (with the uploaded
      // values) when there is none yet or the personality changed; otherwise FillDriveValuesAction
      // copies the uploaded values into its rows. Both run on this worker thread.
      bool build = driveModel.Data.Count == 0 || PersonalitiesRepository.Instance.GetPersonality(target).Version != driveModel.LastUploadVersion;
      IActionBaseExt<ParametersExplorerModel> action = ActionsRepository.Instance.GetIAction(build ? typeof(CreateDriveTreeGridAction) : typeof(FillDriveValuesAction)) as IActionBaseExt<ParametersExplorerModel>;
      action.Execute(model);
      driveModel.OnDriveLoad = (false);

      // Errors from the start call and from DriveEvent are shown together, one per line, after the
      // tree action has run.
      if (!string.IsNullOrEmpty(driveModel.Error))
      {
        MessagePanel.ShowMessagePanelMainApplication(Action.Properties.Resource.LoadFailedHeader, driveModel.Error, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Finish and Fail always pulse the worker. Progress pulses only on a close request, after
    /// cancelling the upload and unsubscribing, and otherwise copies Percent to
    /// LoadedParametersCount. Any other status does nothing.
    /// </summary>
    private void DriveEvent(object sender, EventArgs e)
    {
      IUploadDownloadModel receivedData = sender as IUploadDownloadModel;
      switch (receivedData.OperationStatus)
      {
        case OPERATION_STATUS.OPERATION_FINISH:
          {
            receivedData.OnFailed -= DriveEvent;
            receivedData.OnFinish -= DriveEvent;
            receivedData.OnProgress -= DriveEvent;
            receivedData.OnStart -= DriveEvent;
            // A finish below 100 percent is treated as an error: its Description is added to
            // Error, and the containers are not marked AllLoaded.
            if (receivedData.Percent == 100)
            {
              target.ParamsContainer.AllLoaded = (true);
              target.UpToDateParamsContainer.AllLoaded = (true);
            }
            else
            {
              driveModel.Error += receivedData.Description + "\n";
            }
            lock (lockObject)
            {
              Monitor.Pulse(lockObject);
            }
          }
          break;
        case OPERATION_STATUS.OPERATION_FAIL:
          driveModel.Error += receivedData.Description + "\n";
          lock (lockObject)
          {
            Monitor.Pulse(lockObject);
          }
          break;
        case OPERATION_STATUS.OPERATION_PROGRESS:

          if (driveModel.RequestClose)
          {
            receivedData.Cancel();

            receivedData.OnFailed -= (DriveEvent);
            receivedData.OnFinish -= (DriveEvent);
            receivedData.OnProgress -= (DriveEvent);
            receivedData.OnStart -= (DriveEvent);

            lock (lockObject)
            {
              Monitor.Pulse(lockObject);
            }
          }

          // This runs after a cancel as well, so the last reported percent stays visible.
          driveModel.LoadedParametersCount = (receivedData.Percent);

          break;
      }
    }

    private void uploadModel_Cancelled(object sender, EventArgs e)
    {
      lock (lockObject)
      {
        Monitor.Pulse(lockObject);
      }
    }

    private void uploadModel_OnFinished(object sender, EventArgs e)
    {
      lock (lockObject)
      {
        Monitor.Pulse(lockObject);
      }
    }

    private void BuildDriveData(ParametersExplorerModel ToolModel)
    {

    }

    /// <summary>
    /// Not supported; callers use Execute(ParametersExplorerModel).
    /// </summary>
    public void Execute()
    {
      throw new NotSupportedException();
    }



  }
}
