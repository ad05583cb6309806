/*
 * Sends edited parameter rows from the explorer tree to wherever the selected model points: a
 * connected controller over TCP, a single-axis drive through text commands, or an in-memory
 * parameter file. UpdateParameters is the entry point; it picks a path from the selected model's
 * flags and passes each row to a helper for that path. On the device paths, failures are gathered
 * while the loop runs and shown once after it ends. A failed write puts the row's previous value
 * back so the grid matches the device. File paths only change values for keys that already exist,
 * so they never add parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SyreLio.Communication.GMAS;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET.InternalArgs;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Command.Properties;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using Common.Logging;

namespace SyreLio.Tools.Command.ParamaterExplorer
{
    public class CommonFunctions
    {
        /// <summary>
        /// Passed as the wait limit to SendCommandCheckErr for each drive command.
        /// </summary>
        private const int Timeout = 2000;
        private static readonly ILog log = LogManager.GetLogger(typeof(CommonFunctions));

        /// <summary>
        /// Entry point for a batch of edited rows. The controller check comes first, then the
        /// system check, and anything else is treated as a drive. Read-only rows are skipped on
        /// every path.
        /// </summary>
        public static void UpdateParameters(ParametersExplorerModel model, System.Collections.IList Items)
        {
            if (model.SelectedModel.IsGmasTarget)
            {
                if (Items != null)
                {
                    MMCException exeption = null;
                    var maestroTarget = model.SelectedTarget as MaestroTargetModel;
                    StringBuilder error = new StringBuilder();
                    int exeptionCount = 0;
                    TargetRow row = null;
                    GmasRow maestroRow = null;
                    // The same item is cast to both row types. The GmasRow cast decides whether
                    // the item is handled, and the TargetRow cast supplies its name, value and
                    // parent.
                    foreach (IChildrenContainer item in Items)
                    {
                        row = item as TargetRow;
                        maestroRow = item as GmasRow;
                        if (maestroRow != null && !maestroRow.IsReadOnly)
                        {
                            string parentName = maestroRow.ParentName;
                            if (model.SelectedModel is FileParametersModel)
                            {
                                UpdateMaestroFile(row, maestroRow, parentName, model.SelectedModel as FileParametersModel);
                            }
                            else if (maestroTarget != null)
                            {
                                if (maestroTarget.Connected)
                                {
                                    // A false return means the controller reported a library-level
                                    // error, so the remaining rows are not sent. A true return
                                    // with a non-null exception, or with new text in error, counts
                                    // one failed parameter; other rows still go on.
                                    MMCException rowException;
                                    // The error length is taken before the call, because
                                    // BuildExceptionMessage may append text without any
                                    // MMCException being reported.
                                    int errorLength = error.Length;
                                    if (UpdateMaestro(row, maestroTarget, maestroRow, parentName, error, out rowException))
                                    {
                                        if (rowException != null || error.Length != errorLength)
                                        {
                                            exeption = rowException;
                                            exeptionCount++;
                                        }
                                    }
                                    else
                                    {
                                        exeption = rowException;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // A single failure that came with an MMCException gets the device's own error
                    // dialog. Any other mix shows the collected text. When the first row breaks
                    // the loop, the count stays 0, so the text that BuildExceptionMessage replaced
                    // is shown in the panel instead.
                    if (exeptionCount == 1 && exeption != null)
                    {
                        DeviceErrorMessage message;
                        bool handled = DeviceErrorProcessor.Instance.CreateMaestroError(exeption, maestroTarget.Version, out message);
                        if (handled)
                            ErrorDispatchingService.Instance.ShowErrorMessage(message);
                        else
                        {
                            // The processor could not turn the exception into a message, so the
                            // accumulated error text is shown instead.
                            MessagePanel.ShowErrorMessagePanel(Resources.UpdateFailedHeader, error.ToString(), System.Windows.Forms.MessageBoxButtons.OK);

                        }

                    }
                    else if (error.Length > 0)
                    {
                        MessagePanel.ShowErrorMessagePanel(Resources.UpdateFailedHeader, error.ToString(), System.Windows.Forms.MessageBoxButtons.OK);
                    }
                }
            }
            else if (model.SelectedModel.IsSystem)
            {
                // System mode: each row writes into the file model of the nearest system header
                // above it in the tree.
                foreach (IChildrenContainer item in Items)
                {
                    // The header lookup runs for every item, including items that end up on the
                    // drive-parameter path.
                    var fileModel = GetSystemHeader(item as IParentContainer).Model;
                    var row = item as GmasRow;
                    if (row != null && !row.IsReadOnly)
                    {
                        string parentName = row.ParentName;
                        if (fileModel != null)
                        {
                            UpdateMaestroFile(row, row, parentName, fileModel);
                        }
                    }
                    else
                    {
                        // Items that are not controller rows, or that are read-only, go to the
                        // drive-parameter dictionary. That helper skips anything that is not an
                        // editable TargetRow.
                        UpdateDriveParameterInFileMode(fileModel.DriveParametersValue, item);
                    }

                }

            }
            else
            {
                var target = model.SelectedTarget as SingleAxisTargetModel;
                // A drive model loaded from a file is updated in memory and never needs a
                // connection.
                if (model.SelectedModel != null && model.SelectedModel.IsFromFile)
                {
                    UpdateDriveFile(model, Items);
                    return;
                }

                if (target != null && target.Connected)
                {
                    UpdateDrive(Items, target);
                }
            }
        }

        /// <summary>
        /// Walks up the Parent chain one level per call until it reaches a
        /// SystemParametersExplorerHeader, and returns that header.
        /// </summary>
        private static SystemParametersExplorerHeader GetSystemHeader(IParentContainer child)
        {
            if (child.Parent is SystemParametersExplorerHeader)
            {
                return child.Parent as SystemParametersExplorerHeader;
            }

            return GetSystemHeader(child.Parent);
        }

        /// <summary>
        /// Sends rows one at a time and stops at the first row that reports a lost connection. The
        /// rows it did not send are then reset to the drive's current values.
        /// </summary>
        private static void UpdateDrive(System.Collections.IList Items, SingleAxisTargetModel target)
        {
            if (Items != null)
            {
                List<DeviceErrorMessage> errors = new List<DeviceErrorMessage>();
                int i = 0;
                // The index is declared outside both loops on purpose. After a break it still
                // points at the row that failed, so the second loop starts there. Example: with 5
                // items and a failure at index 2, rows 2 to 4 are reverted.
                for (; i < Items.Count; i++)
                {
                    if (!UpdateDriveDeviceMode(target, Items[i] as TargetRow, errors))
                    {
                        break;
                    }
                }

                // Without a break the index already equals Items.Count, so this loop does nothing.
                for (; i < Items.Count; i++)
                {
                    TargetRow driveRow = Items[i] as TargetRow;
                    if (driveRow != null && !driveRow.IsReadOnly)
                    {
                        SetOldValue(target, driveRow);

                    }
                }

                if (errors.Count > 0)
                {
                    // A single error is shown with its full device dialog. Several errors are
                    // joined, one Details line each, under a common heading.
                    if (errors.Count == 1)
                    {
                        ErrorDispatchingService.Instance.ShowErrorMessage(errors[0]);
                    }
                    else
                    {
                        StringBuilder errorMessage = new StringBuilder();
                        errorMessage.AppendLine(Resources.UpdateFailedHedaders);

                        foreach (var err in errors)
                        {
                            errorMessage.AppendLine(err.Details);
                        }
                        MessagePanel.ShowErrorMessagePanel(Resources.UpdateFailedHeader, errorMessage.ToString(), System.Windows.Forms.MessageBoxButtons.OK);

                    }
                }
            }
        }

        /// <summary>
        /// Writes every row's current value into the file model's drive-parameter dictionary. No
        /// device is contacted.
        /// </summary>
        private static void UpdateDriveFile(ParametersExplorerModel model, System.Collections.IList Items)
        {
            FileParametersModel explorerModel = model.SelectedModel as FileParametersModel;
            foreach (IChildrenContainer chStat in Items)
            {
                UpdateDriveParameterInFileMode(explorerModel.DriveParametersValue, chStat);
            }
        }

        /// <summary>
        /// Returns false only when the target's communication is not GMASCommunicationTCP. In every
        /// other case it returns true, and write failures come back as exceptions. A group type the
        /// switch does not list writes nothing and still returns true.
        /// </summary>
        public static bool UpdateParameter(
            ParametersGroupType type,
            string name,
            object value,
            MaestroTargetModel maestroTarget,
            int arrIndex,
            int parameterNumber,
            Type parameterType,
            string rootName,
            string parentName)
        {
            if (!(maestroTarget.Communication is GMASCommunicationTCP))
                return false;
            GMASCommunicationTCP communication = maestroTarget.Communication as GMASCommunicationTCP;
            switch (type)
            {
                case ParametersGroupType.Global:
                    // The index is used as given; UpdateMaestro has already moved it down by one.
                    int index = arrIndex;
                    // Any type other than double goes through the bool-parameter call, with the
                    // value converted to UInt32.
                    if (parameterType != typeof(double))
                        communication.WriteGlobalBoolParameterBase(Convert.ToUInt32(value), Convert.ToUInt32(parameterNumber), index, 1);
                    else
                        communication.WriteGlobalParameterBase(Convert.ToDouble(value), index, 1, Convert.ToUInt32(parameterNumber));
                    break;
                case ParametersGroupType.Axis:
                    var axes = maestroTarget.Axes;
                    // The axis is matched by rootName, which callers fill with the row's parent
                    // name.
                    GMASNetworkTargetModel axis = axes.FirstOrDefault(t => t.Name == rootName) as GMASNetworkTargetModel;
                    GMASParametersContainer.SetParameterValue(axis, arrIndex, parameterNumber, parameterType, value);
                    break;

                case ParametersGroupType.Vector:
                    var groups = maestroTarget.Groups;
                    GMASGroupTargetModel group = groups.FirstOrDefault(t => t.Name == rootName);
                    // Builds a one-element argument array for the matched group. The array length,
                    // cast to byte, is passed as the entry count.
                    GroupParametersArgs[] groupArgs = GetGroupParametersArgs(group, parameterNumber, arrIndex,
                        value);
                    communication.WriteGroupParametersBase(group.MmcGroup, groupArgs, MC_EXECUTION_MODE.mcBlocking, (byte)groupArgs.Length);
                    break;
                case ParametersGroupType.DriveObject:
                    // If no axis has this name, or it has no Axis object, nothing is sent and the
                    // method still returns true.
                    GMASNetworkTargetModel axisMod = maestroTarget.GetAxisByName(rootName);
                    if (axisMod != null)
                    {
                        if (axisMod.Axis !=null)
                        {
                            // The value must unbox to int here; a boxed value of any other type
                            // throws InvalidCastException.
                            axisMod.Axis.SendSdoDownloadCmd(
                                (int)value,
                                (byte)arrIndex,
                                2,
                                (ushort)parameterNumber,
                                axisMod.Axis.AxisReference,
                                5000);
                        }
                        
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Wraps one parameter write in a single-element array, with the value converted to double.
        /// Returns null when no node is given.
        /// </summary>
        public static GroupParametersArgs[] GetGroupParametersArgs(IGmasNodeModel gmasNodeModel, int parameterNumber, int arrIndex, object value)
        {
            if (gmasNodeModel == null)
                return null;

            GroupParametersArgs args = new GroupParametersArgs()
            {
                usAxisRef = gmasNodeModel.AxisReference,
                iParameterNumber = parameterNumber,
                iParameterIndex = arrIndex,
                dbValue = Convert.ToDouble(value),
            };
            return new GroupParametersArgs[] { args };
        }

        /// <summary>
        /// Writes one controller row. On failure it restores the row from the last uploaded values.
        /// Returns false only when BuildExceptionMessage reports a library-level error, which tells
        /// the caller to stop.
        /// </summary>
        private static bool UpdateMaestro(TargetRow row, MaestroTargetModel maestroTarget, GmasRow maestroRow, string parentName, StringBuilder error, out MMCException exeption)
        {
            exeption = null;
            bool hebreak = false;
            try
            {
                // A row index of -1 marks a scalar and is passed on unchanged. Any other index is
                // reduced by one, so ArrIndex 3 is written as index 2.
                UpdateParameter(maestroRow.GmasParameterType, row.Name, row.Value, maestroTarget,
                                row.ArrIndex == -1 ? -1 : row.ArrIndex - 1, maestroRow.ParameterNumber,
                                maestroRow.ParameterType, parentName, (row.Parent as IChildrenContainer).Name);
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
                // The exception is handed back only if it is an MMCException; for other exception
                // types it is returned as null.
                exeption = e as MMCException;
                hebreak = BuildExceptionMessage(row, maestroTarget, error, e, string.Format(Resources.UpdateFailedError, row.Name, row.Value));
                // The old value is restored only if parameters were uploaded for this parent name.
                // Otherwise the row keeps the rejected value and the missing key is logged.
                if (maestroTarget.ParameterContainer.Parameters.ContainsKey(parentName))
                {
                    var uploadedParametersContainer = maestroTarget.ParameterContainer.Parameters[parentName];
                    object oldValue = null;
                    if (maestroRow.ArrIndex == -1)
                    {
                        // Scalars are looked up by the row's own name.
                        oldValue = (uploadedParametersContainer.Parameters[maestroRow.Name] as UploadedParameterSingle).Value;
                    }
                    else
                    {
                        // Array elements are found through the parent row's name, then looked up
                        // by the row's unadjusted ArrIndex. If that index is missing, TryGetValue
                        // leaves oldValue null.
                        IChildrenContainer parentChl = row.Parent as IChildrenContainer;
                        (((uploadedParametersContainer.Parameters[parentChl.Name] as UploadedParameterArray).Values as Dictionary<int, object>)).TryGetValue(maestroRow.ArrIndex, out oldValue);
                    }

                    maestroRow.Value = oldValue;
                }
                else
                {
                    log.Error($"Key not found: '{parentName}'");
                }
            }

            return !hebreak;
        }

        /// <summary>
        /// Adds a failure to error and returns true only for a handled MMCException whose
        /// LibraryError is not Success. In that case the earlier text is cleared, so only that
        /// message remains. A handled MMCException with a Success library code adds one
        /// per-parameter line. Any other exception adds the general line.
        /// </summary>
        public static bool BuildExceptionMessage(TargetRow row, MaestroTargetModel maestroTarget, StringBuilder error, Exception ex, string generalError)
        {
            var hebreak = false;
            MMCException mmc = ex as MMCException;
            if (mmc != null)
            {
                DeviceErrorMessage message;
                bool handled = DeviceErrorProcessor.Instance.CreateMaestroError(mmc, maestroTarget.Version, out message);

                if (handled)
                {
                    if (mmc.LibraryError != LibraryErrors.Success)
                    {
                        error.Clear().Append(message.Details);
                        hebreak = true;
                    }
                    else
                    {
                        error.AppendLine(string.Format(Resources.ParameterFailedError, row.Name, message.Details));
                    }
                }
                else
                {
                    error.AppendLine(generalError);
                }
            }
            else
            {
                error.AppendLine(generalError);
            }

            return hebreak;
        }

        /// <summary>
        /// Copies an edited controller row into the file model. It does nothing when the parent
        /// group, the parameter, or the array index is not already present.
        /// </summary>
        private static void UpdateMaestroFile(TargetRow row, GmasRow maestroRow, string parentName, FileParametersModel fileModel)
        {
            GroupTypeAndParametersContainer paramCollection = null;
            if (fileModel.GMASParametersContainer.Parameters.TryGetValue(parentName, out paramCollection))
            {
                // As in UpdateMaestro, scalars are keyed by the row name and array elements by the
                // parent row name plus the unadjusted ArrIndex.
                if (maestroRow.ArrIndex == -1)
                {
                    UploadedParameterBase param;
                    if (paramCollection.Parameters.TryGetValue(maestroRow.Name, out param))
                        (param as UploadedParameterSingle).Value = maestroRow.Value;
                }
                else
                {
                    IChildrenContainer parentChl = row.Parent as IChildrenContainer;
                    UploadedParameterBase arrParam;
                    if (paramCollection.Parameters.TryGetValue(parentChl.Name, out arrParam))
                    {
                        var upParam = arrParam as UploadedParameterArray;
                        if (upParam.Values.ContainsKey(maestroRow.ArrIndex))
                        {
                            upParam.Values[maestroRow.ArrIndex] = maestroRow.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when the connection is missing before or after the command;
        /// UpdateDrive uses that to stop the batch. A device-side rejection records an error,
        /// reverts the row, and still returns true. Null and read-only rows are skipped and return
        /// true.
        /// </summary>
        private static bool UpdateDriveDeviceMode(SingleAxisTargetModel target, TargetRow driveRow, List<DeviceErrorMessage> errors)
        {
            var hebreak = true;
            if (driveRow != null && !driveRow.IsReadOnly)
            {
                if (!target.Connected)
                {
                    ShowConnectionError();
                    return false;
                }

                string slaveName;
                string errMes;
                // Builds an assignment command from the row. Example: name "AB" with value 5 gives
                // "AB=5".
                string cmd = driveRow.Name + "=" + driveRow.Value;
                if (!target.SendCommandCheckErr(cmd, out slaveName, out errMes, Timeout))
                {

                    // A failed send is checked again for a dropped connection first, because then
                    // there is no drive error code to translate.
                    if (!target.Connected)
                    {
                        ShowConnectionError();
                        return false;
                    }
                    DeviceErrorMessage message;
                    target.ErrorProcessor.CreateErrorFromDriveErrorId(errMes, cmd, out message, target);
                    errors.Add(message);
                    SetOldValue(target, driveRow);

                }
                else
                {
                    // On success both parameter containers are updated, so later reverts through
                    // SetOldValue read the new value.
                    target.UpToDateParamsContainer.UpdateParamByCommand(driveRow.Name, driveRow.Value.ToString());
                    target.ParamsContainer.UpdateParamByCommand(driveRow.Name, driveRow.Value.ToString());
                }

            }

            return hebreak;
        }

        private static void ShowConnectionError()
        {
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ConnectionLost, true, "Connection");
        }

        /// <summary>
        /// Only keys already in the dictionary are overwritten, with the value stored as text.
        /// Unknown names and read-only rows are ignored.
        /// </summary>
        private static void UpdateDriveParameterInFileMode(Dictionary<string, string> driveParametersValue, IChildrenContainer item)
        {
            TargetRow driveRow = item as TargetRow;
            if (driveRow != null && !driveRow.IsReadOnly)
            {
                if (driveParametersValue.ContainsKey(driveRow.Name))
                {
                    driveParametersValue[driveRow.Name] = driveRow.Value.ToString();
                }
            }
        }

        /// <summary>
        /// Resets the row to the value held in the up-to-date container. If the name is not found
        /// there, the row is left as it is.
        /// </summary>
        private static void SetOldValue(SingleAxisTargetModel target, TargetRow driveRow)
        {
            object currentValue = null;
            if (target.UpToDateParamsContainer.GetValueByFullName(driveRow.Name, ref currentValue))
            {
                driveRow.Value = currentValue;
            }
        }

        /// <summary>
        /// Climbs the tree until the grandparent's Tag is null, and returns that ancestor's parent.
        /// Example: node, then parent P, then grandparent G with a null Tag, returns P.
        /// </summary>
        private static TreeNode GetRootNode(TreeNode node)
        {
            if (node.Parent.Parent.Tag == null)
                return node.Parent;

            return GetRootNode(node.Parent);
        }
    }
}
