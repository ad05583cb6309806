/*
 * Sends the LD command to a connected single-axis target after the user confirms, then requests
 * again the parameters the target held before. LDCommand copies the up-to-date parameter list,
 * sends LD and, on success, clears both parameter containers. When the explorer shows that same
 * target, it starts a BackgroundWorker that runs UploadSnapshotFromDrive over the copy and reports
 * progress on the drive model. A failed LD only shows the device error.
 */
using SyreLio.Controller.Action;
using SyreLio.Core;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.GmasParameterExplorer;
using System.Collections.Generic;
using Common.Logging;

namespace SyreLio.Tools.Action.ParameterExplorer
{
  public class LoadDriveAction : IActionBaseExt<ParametersExplorerModel>
  {
    public void Execute(ParametersExplorerModel param)
    {
      if (MessagePanel.ShowQuestionMessagePanel(Action.Properties.Resource.LoadNotification, Action.Properties.Resource.LoadMessage, System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
      {
        var target = param.SelectedTarget as SingleAxisTargetModel;
        LDCommand(param, target, log);
      }
    }

    private readonly ILog log = LogManager.GetLogger(typeof(LoadDriveAction));

    public static void LDCommand(ParametersExplorerModel param, SingleAxisTargetModel target, ILog log)
    {
      if (target != null && target.Connected)
      {
        // The copy is taken before LD and before the containers are cleared below, so the worker
        // still has every name and index to request afterward.
        Dictionary<KeyValuePair<string, int>, object> parameters = new Dictionary<KeyValuePair<string, int>, object>(target.UpToDateParamsContainer.Params);

        string result;
        DeviceErrorMessage deviceErrorMessage;
        // 4000 is passed as the timeout; on failure the returned device error is shown and nothing
        // is cleared.
        if (!target.SendCommandCheckErr("LD", out result, out deviceErrorMessage, 4000))
        {
          ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
        }
        else
        {
          target.ParamsContainer.Clear();
          target.UpToDateParamsContainer.Clear();

          // The snapshot is reloaded only when the explorer is showing this same target; for any
          // other selection the user just gets the completion message.
          if (param.SelectedModel is DeviceParametersModel && target == (param.SelectedModel as DeviceParametersModel).Target)
          {
            var worker = new System.ComponentModel.BackgroundWorker();
            DriveParametersModel driveModel = param.SelectedModel as DriveParametersModel;
            worker.DoWork += (param0, param1) =>
              {
                UploadSnapshotFromDrive(target, driveModel, parameters, log);
                driveModel.NeedRefresh = false;
                driveModel.OnDriveLoad = false;
              };
            worker.RunWorkerAsync();
            // The worker sets OnDriveLoad back to false and NeedRefresh to false when its loop
            // ends.
            driveModel.OnDriveLoad = true;

            // With nothing to request again, the completion message shows at once; otherwise no
            // message is shown here.
            if (parameters.Count == 0)
            {
              MessagePanel.ShowInfoMessagePanel(Action.Properties.Resource.OperationCompletedCaption, Action.Properties.Resource.OperationCompletedMessage, System.Windows.Forms.MessageBoxButtons.OK);
            }
          }
          else
          {
            MessagePanel.ShowInfoMessagePanel(Action.Properties.Resource.OperationCompletedCaption, Action.Properties.Resource.OperationCompletedMessage, System.Windows.Forms.MessageBoxButtons.OK);
          }
        }
      }
    }

    private static void UploadSnapshotFromDrive(SingleAxisTargetModel target, DriveParametersModel model, Dictionary<KeyValuePair<string, int>, object> parameters, ILog log)
    {
      int count = 0;

      // The loop stops with a ReloadFailed error as soon as the target reports it is disconnected,
      // and returns quietly once RequestClose is set; either way LoadedParametersCount stays below
      // 100.
      foreach (KeyValuePair<KeyValuePair<string, int>, object> pair in parameters)
      {
        if (!target.Connected)
        {
          ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "ReloadFailed", target.Name);
          break;
        }

        string request = pair.Key.Key;
        // An index of -1 means the key is sent by name alone; otherwise the index is appended, so
        // ("PX", 3) becomes "PX[3]".
        if (pair.Key.Value != -1)
        {
          request = string.Format("{0}[{1}]", request, pair.Key.Value);
        }
        SendRequestToDrive(request, target, log);
        ++count;
        // This is the percentage done, rounded: after 1 of 3 parameters, 1/3*100 = 33.3 gives 33,
        // and after 2 of 3, 66.7 gives 67.
        model.LoadedParametersCount = System.Convert.ToInt32((double)count / parameters.Count * 100);

        if (model.RequestClose)
        {
          return;
        }
      }
    }

    /// <summary>
    /// Errors are only logged, so the loop in UploadSnapshotFromDrive goes on with the next
    /// parameter.
    /// </summary>
    private static void SendRequestToDrive(string request, SingleAxisTargetModel targetModel, ILog log)
    {
      string result = null;
      string errorMessage = null;
      targetModel.SendCommandCheckErr(request, out result, out errorMessage, 4000);
      if (errorMessage != string.Empty)
      {
        log.Error(string.Format("Can't send \"{0}\" command to drive \nDrive error message: {1}", request, errorMessage));
      }
    }

    /// <summary>
    /// The parameterless overload is not supported; callers use Execute(ParametersExplorerModel).
    /// </summary>
    public void Execute()
    {
      throw new System.NotSupportedException();
    }
  }
}
