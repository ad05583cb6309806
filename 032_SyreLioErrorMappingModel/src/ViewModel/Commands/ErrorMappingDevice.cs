using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.Logging;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Communication.GMAS;
using SyreLio.ErrorMapping.Model;
using SyreLio.ErrorMapping.Model.Editing;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Moves the correction tables between the error mapping tool and its target. A drive holds
    /// one table: PC[2] its socket, PC[3] the array of its points (0 NT, 1 ET), PC[4] and PC[5]
    /// the first and last index of its points in that array, PC[6] the interval exponent, PC[7]
    /// the start position, PC[8] the modulo position, and PC[1] is 1 while the table is enabled.
    /// A controller holds the six tables A to F as its error correction tables 0 to 5: each is
    /// written as a text file, kept on the controller as a user file and loaded from it; the
    /// file is read back to upload the table.
    /// </summary>
    public static class ErrorMappingDevice
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ErrorMappingDevice));

        private const int Timeout = 2000;
        private const int TransferTimeout = 60000;

        /// <summary>
        /// Whether the tool has a connected target to work on.
        /// </summary>
        public static bool IsConnected(IErrorMappingToolModel tool)
        {
            return tool != null && tool.Model != null && tool.SelectedTarget != null && tool.SelectedTarget.Connected;
        }

        /// <summary>
        /// Writes the mapping to the target: the drive's table, or each controller table that has
        /// points and changes not yet applied. A controller table marked auto enable is enabled
        /// once loaded.
        /// </summary>
        public static void Download(IErrorMappingToolModel tool)
        {
            var drive = tool.Model.DeviceEditingModel as DriveErrorMappingEditingModel;
            var gmas = tool.Model.DeviceEditingModel as GMASErrorMappingEditingModel;
            if (drive != null)
            {
                DownloadDrive(Drive(tool), drive);
            }
            else if (gmas != null)
            {
                GMASCommunicationTCP controller = Controller(tool);
                foreach (GMASErrorTableModel table in gmas.GmasCollection.Where(t => t.HasChangedParams && t.Table3Dimension != null).ToList())
                {
                    DownloadGmasTable(controller, table);
                }
            }
        }

        /// <summary>
        /// Reads the mapping the target holds. With revert, returns a new mapping of the tables
        /// read (a controller table that is not loaded stays empty; the padding, target axes and
        /// auto enable of the tables, which the controller does not keep, are taken from the
        /// tool's mapping). Without, only the tool's tables learn whether they are enabled, and
        /// null is returned.
        /// </summary>
        public static IDeviceErrorMappingEditingModel Upload(IErrorMappingToolModel tool, bool revert)
        {
            var drive = tool.Model.DeviceEditingModel as DriveErrorMappingEditingModel;
            var gmas = tool.Model.DeviceEditingModel as GMASErrorMappingEditingModel;
            if (drive != null)
            {
                SingleAxisTargetModel target = Drive(tool);
                if (revert)
                {
                    return UploadDrive(target, drive);
                }
                drive.IsEnable = Query(target, "PC[1]") == 1;
            }
            else if (gmas != null)
            {
                return UploadGmas(Controller(tool), gmas, revert);
            }
            return null;
        }

        /// <summary>
        /// Enables or disables a table on the target and has the table follow what the target
        /// then tells. With no table given, all the tables of the mapping: on a controller all
        /// the loaded ones.
        /// </summary>
        public static void SetEnable(IErrorMappingToolModel tool, ErrorMappingEditingModel table, bool enable)
        {
            var drive = tool.Model.DeviceEditingModel as DriveErrorMappingEditingModel;
            var gmas = tool.Model.DeviceEditingModel as GMASErrorMappingEditingModel;
            if (drive != null)
            {
                Send(Drive(tool), enable ? "PC[1]=1" : "PC[1]=0");
                drive.IsEnable = enable;
            }
            else if (gmas != null)
            {
                GMASCommunicationTCP controller = Controller(tool);
                foreach (GMASErrorTableModel each in gmas.GmasCollection.Where(t => table == null || t.CharIndexTable == ((GMASErrorTableModel)table).CharIndexTable))
                {
                    NC_ERROR_TABLE_NUMBER number = Number(each);
                    byte enabled, loaded;
                    string fileName;
                    controller.GetErrorTableStatus(number, out enabled, out loaded, out fileName);
                    if (!enable)
                    {
                        controller.DisableErrorCorrTable_(number);
                    }
                    else if (loaded == 1 || table != null)
                    {
                        controller.EnableErrorCorrTable_(number);
                    }
                    each.IsEnable = controller.GetIsErrorTableEnabled(number);
                }
            }
        }

        /// <summary>
        /// Tells of a failure of the tool's work on its target: the drive's or the controller's
        /// error, or the error mapping message the failure names.
        /// </summary>
        public static void ShowError(Exception ex, TargetModel target)
        {
            log.Error("Error mapping failed: " + ex.Message, ex);
            var mapping = ex as ErrorMappingException;
            var controllerError = ex as MMCException;
            if (mapping != null && mapping.DeviceError != null)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(mapping.DeviceError);
            }
            else if (mapping != null)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ErrorMapping, true, mapping.CodeId, mapping.Details);
            }
            else if (controllerError != null && target != null)
            {
                DeviceErrorMessage message;
                DeviceErrorProcessor.Instance.CreateMaestroError(controllerError, target.Version, out message);
                ErrorDispatchingService.Instance.ShowErrorMessage(message);
            }
            else
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ErrorMapping, true, "GeneralFailureExperiment",
                    string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                    string.Empty, ex.GetType().Name, ex.Message, string.Empty, ex.StackTrace);
            }
        }

        #region Drive

        internal static SingleAxisTargetModel Drive(IErrorMappingToolModel tool)
        {
            var drive = tool.SelectedTarget as SingleAxisTargetModel;
            if (drive == null)
            {
                throw new ErrorMappingException("MissingAxis", tool.SelectedTarget == null ? string.Empty : tool.SelectedTarget.Name);
            }
            return drive;
        }

        private static void DownloadDrive(SingleAxisTargetModel target, DriveErrorMappingEditingModel drive)
        {
            DriveErrorTableModel table = drive.ErrorTableModel;
            Send(target, "PC[2]=" + drive.Socket);
            Send(target, "PC[3]=" + (int)drive.ArrayMapped);
            Send(target, "PC[4]=" + drive.FromIndex);
            Send(target, "PC[5]=" + (table.NumberOfPoint + drive.FromIndex - 1));
            Send(target, "PC[6]=" + Text(table.Interval));
            Send(target, "PC[7]=" + Text(table.StartPosition));
            Send(target, "PC[8]=" + Text(drive.ModuloPosition));
            if (drive.ListDimension != null)
            {
                for (int i = 0; i < drive.ListDimension.Count; i++)
                {
                    Send(target, string.Format("{0}[{1}]={2}", drive.ArrayMapped, drive.FromIndex + i, Text(drive.ListDimension[i].Value)));
                }
            }
        }

        /// <summary>
        /// The drive's table as a new mapping; modulo mode, which the drive does not keep, stays
        /// as the tool's mapping has it.
        /// </summary>
        private static DriveErrorMappingEditingModel UploadDrive(SingleAxisTargetModel target, DriveErrorMappingEditingModel current)
        {
            int fromIndex = (int)Query(target, "PC[4]");
            int points = (int)Query(target, "PC[5]") - fromIndex + 1;
            var arrayMapped = (ArrayMappedEnum)(int)Query(target, "PC[3]");
            var values = new List<double>();
            for (int i = 0; i < points; i++)
            {
                values.Add(Query(target, string.Format("{0}[{1}]", arrayMapped, fromIndex + i)));
            }
            return ErrorMappingUtility.CreateDriveModel(Query(target, "PC[6]"), Query(target, "PC[7]"), points, fromIndex,
                (int)Query(target, "PC[2]"), arrayMapped, current.ModuloMode, Query(target, "PC[8]"), Query(target, "PC[1]") == 1, values);
        }

        internal static string Send(SingleAxisTargetModel drive, string command)
        {
            string response;
            DeviceErrorMessage error;
            if (!drive.SendCommandCheckErr(command, out response, out error, Timeout))
            {
                throw new ErrorMappingException(error);
            }
            return response;
        }

        internal static double Query(SingleAxisTargetModel drive, string command)
        {
            return double.Parse(Send(drive, command), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Controller

        internal static GMASCommunicationTCP Controller(IErrorMappingToolModel tool)
        {
            var controller = tool.SelectedTarget == null ? null : tool.SelectedTarget.Communication as GMASCommunicationTCP;
            if (controller == null)
            {
                throw new ErrorMappingException("MissingAxis", tool.SelectedTarget == null ? string.Empty : tool.SelectedTarget.Name);
            }
            return controller;
        }

        private static NC_ERROR_TABLE_NUMBER Number(GMASErrorTableModel table)
        {
            return (NC_ERROR_TABLE_NUMBER)(int)table.CharIndexTable;
        }

        /// <summary>
        /// The table goes to the controller as the text file ErrorTable_X.txt; the largest
        /// correction of the table is the largest the controller may apply.
        /// </summary>
        private static void DownloadGmasTable(GMASCommunicationTCP controller, GMASErrorTableModel table)
        {
            NC_ERROR_TABLE_NUMBER number = Number(table);
            string path = Path.Combine(Path.GetTempPath(), string.Format("ErrorTable_{0}.txt", table.CharIndexTable));
            File.WriteAllText(path, ErrorMappingUtility.TableText(table));
            Transfer(finish => controller.DownloadUserFile(path, null, null, finish), "DownloadUserFile");
            double maxCorrection = table.Table3Dimension.SelectMany(d2 => d2).SelectMany(d1 => d1).Max(cell => Math.Abs(cell.Value));
            controller.LoadErrorCorrTable_(number, maxCorrection, path);
            if (table.AutoEnable)
            {
                controller.EnableErrorCorrTable_(number);
            }
            table.IsEnable = controller.GetIsErrorTableEnabled(number);
            table.UpdateChangedParamsAndIsChanged(false, table.IsChanged);
        }

        private static GMASErrorMappingEditingModel UploadGmas(GMASCommunicationTCP controller, GMASErrorMappingEditingModel current, bool revert)
        {
            GMASErrorMappingEditingModel device = revert ? new GMASErrorMappingEditingModel() : current;
            foreach (GMASErrorTableModel table in device.GmasCollection)
            {
                NC_ERROR_TABLE_NUMBER number = Number(table);
                byte enabled, loaded;
                string fileName;
                controller.GetErrorTableStatus(number, out enabled, out loaded, out fileName);
                if (revert)
                {
                    GMASErrorTableModel edited = current.GmasCollection[(int)table.CharIndexTable];
                    table.ZeroPadding = edited.ZeroPadding;
                    table.TargetAxisName = edited.TargetAxisName;
                    table.OnUpdatingAutoEnableFromMaestro = true;
                    table.AutoEnable = edited.AutoEnable;
                    table.OnUpdatingAutoEnableFromMaestro = false;
                    if (loaded == 1)
                    {
                        string path = Path.Combine(Path.GetTempPath(), fileName);
                        Transfer(finish => controller.UploadUserFile(path, null, null, finish), "UploadUserFile");
                        ErrorMappingUtility.ReadTableText(table, File.ReadAllText(path));
                        for (int i = 0; i < table.ErrorTableModel.Count && i < edited.ErrorTableModel.Count; i++)
                        {
                            table.ErrorTableModel[i].TargetAxisName = edited.ErrorTableModel[i].TargetAxisName;
                        }
                    }
                    table.UpdateChangedParamsAndIsChanged(false, false);
                }
                table.IsEnable = loaded == 1 && enabled == 1;
            }
            return revert ? device : null;
        }

        /// <summary>
        /// Runs a file transfer with the controller and waits for its end.
        /// </summary>
        private static void Transfer(Func<GMASFinishOperationCallback, bool> start, string errorCode)
        {
            var finished = new ManualResetEvent(false);
            Error result = Error.NoError;
            GMASFinishOperationCallback onFinish = (handle, type, error) =>
            {
                result = error;
                finished.Set();
            };
            if (!start(onFinish) || !finished.WaitOne(TransferTimeout) || result != Error.NoError)
            {
                throw new ErrorMappingException(errorCode);
            }
        }

        #endregion

        private static string Text(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A failure of the error mapping tool's work on its target: the device's error, or the code
    /// of the error mapping message that tells of it.
    /// </summary>
    public class ErrorMappingException : Exception
    {
        public ErrorMappingException(DeviceErrorMessage deviceError)
            : base(deviceError == null ? "The device refused a command." : deviceError.ToString())
        {
            DeviceError = deviceError;
        }

        public ErrorMappingException(string codeId, params string[] details)
            : base(codeId)
        {
            CodeId = codeId;
            Details = details;
        }

        public DeviceErrorMessage DeviceError { get; private set; }

        public string CodeId { get; private set; }

        public string[] Details { get; private set; }
    }
}
