/*
 * Builds the error and warning messages the application shows, either from per-category resource
 * tables or by copying a device error, and hands them out from a reuse pool. One shared factory is
 * created under a lock on first access and maps each message category to a resource table.
 * Borrowing pops a message from the pool or makes a new one, fills it and logs it as an error or a
 * warning. Callers hand it back with ReturnErrorMessage so a later borrow can reuse the same
 * object. When a message is filled by category, a missing key, a bad format or a missing RTF file
 * turns it into a generic unknown-error message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Common.Logging;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Core.Base;

namespace SyreLio.ErrorProcessing
{
    /// <summary>
    /// Get it through Instance or GetInstance; the constructor is private, so every caller shares
    /// one map and one pool.
    /// </summary>
    public class InternalErrorMessageFactory
    {
        #region Private Members
        /// <summary>
        /// Guards only the lazy creation of _instance; the pool and the lookup methods take no
        /// lock.
        /// </summary>
        private static object syncRoot = new Object();

        private static readonly ILog log = LogManager.GetLogger(typeof(InternalErrorMessageFactory));

        private static InternalErrorMessageFactory _instance = null;

        /// <summary>
        /// Several categories point at the same table, so a code id is looked up only in the table
        /// its category maps to.
        /// </summary>
        private Dictionary<MessageCategoryEnum, ResourceManager> Resources;
        /// <summary>
        /// Holds messages given back through ReturnErrorMessage; the one returned last is reused
        /// first, and it keeps its old text until MessageInit overwrites it.
        /// </summary>
        private Stack<InternalErrorMessage> messagePool = new Stack<InternalErrorMessage>();

        /// <summary>
        /// Matches a resolution that names an RTF file: at least one character from the start
        /// followed by a literal '.rtf', for example 'Tune.rtf'.
        /// </summary>
        private Regex rtfRegex = null;
        private readonly string strRegex = @"^.+\.rtf";

        #endregion

        #region Constructors
        private InternalErrorMessageFactory()
        {
            // Built once here and reused by every MessageInit call.
            this.rtfRegex = new Regex(this.strRegex);
            // One table per category that has its own resource file; FileSystem, Modbus,
            // ParameterExplorer, PathEditor, WorkspaceFilesDownload and MaestroStatusViewer have none.
            this.Resources = new Dictionary<MessageCategoryEnum, ResourceManager>
            {
                { MessageCategoryEnum.Communication, Properties.Communication.ResourceManager },
                { MessageCategoryEnum.Download, Properties.Download.ResourceManager },
                { MessageCategoryEnum.DriveProgramming, Properties.DriveProgramming.ResourceManager },
                { MessageCategoryEnum.EtherCAT, Properties.EtherCAT.ResourceManager },
                { MessageCategoryEnum.GmasProgramming, Properties.GmasProgramming.ResourceManager },
                { MessageCategoryEnum.Recorder, Properties.Recorder.ResourceManager },
                { MessageCategoryEnum.Tuner, Properties.Tuner.ResourceManager },
                { MessageCategoryEnum.Workspace, Properties.Workspace.ResourceManager },
                { MessageCategoryEnum.Motion, Properties.DriveMotion.ResourceManager },
                { MessageCategoryEnum.Global, Properties.Global.ResourceManager },
                { MessageCategoryEnum.GmasScriptManager, Properties.GmasScriptManager.ResourceManager },
                { MessageCategoryEnum.ErrorMapping, Properties.ErrorMapping.ResourceManager },
                { MessageCategoryEnum.ApplicationTools, Properties.ApplicationTools.ResourceManager },
                { MessageCategoryEnum.ExperimentTools, Properties.ExperimentTools.ResourceManager },
                { MessageCategoryEnum.EcamTableEditor, Properties.EcamTableEditor.ResourceManager },
            };
            // The callers' other categories read the table that holds the codes they ask for.
            this.Resources[MessageCategoryEnum.ConnectionToDrive] = Properties.Communication.ResourceManager;
            // Indexer assignment adds or overwrites, unlike the collection initializer above,
            // whose Add throws ArgumentException on a repeated key; a category set both above and
            // here ends up with the table set here.
            this.Resources[MessageCategoryEnum.Initialization] = Properties.Communication.ResourceManager;
            this.Resources[MessageCategoryEnum.Stage] = Properties.Communication.ResourceManager;
            this.Resources[MessageCategoryEnum.Message] = Properties.Download.ResourceManager;
            this.Resources[MessageCategoryEnum.DriveMessage] = Properties.DriveMotion.ResourceManager;
            this.Resources[MessageCategoryEnum.Faults] = Properties.DriveMotion.ResourceManager;
            this.Resources[MessageCategoryEnum.MotorMessage] = Properties.DriveMotion.ResourceManager;
            this.Resources[MessageCategoryEnum.MultiAxesMotion] = Properties.DriveMotion.ResourceManager;
            this.Resources[MessageCategoryEnum.NormalProductRestricted] = Properties.DriveMotion.ResourceManager;
            this.Resources[MessageCategoryEnum.RequestedDataCanNotBeRetrivedFormDeviceException] = Properties.DriveMotion.ResourceManager;
            this.Resources[MessageCategoryEnum.RunTimeError] = Properties.DriveMotion.ResourceManager;
            this.Resources[MessageCategoryEnum.ERROR] = Properties.DriveProgramming.ResourceManager;
            this.Resources[MessageCategoryEnum.MAJOR] = Properties.DriveProgramming.ResourceManager;
            this.Resources[MessageCategoryEnum.Serialization] = Properties.EcamTableEditor.ResourceManager;
            this.Resources[MessageCategoryEnum.XmlValidationError] = Properties.EcamTableEditor.ResourceManager;
            this.Resources[MessageCategoryEnum.CommunicationError] = Properties.EtherCAT.ResourceManager;
            this.Resources[MessageCategoryEnum.InfoMessage] = Properties.EtherCAT.ResourceManager;
            this.Resources[MessageCategoryEnum.MessageBox] = Properties.EtherCAT.ResourceManager;
            this.Resources[MessageCategoryEnum.eINACTION] = Properties.ExperimentTools.ResourceManager;
            this.Resources[MessageCategoryEnum.FileError] = Properties.ExperimentTools.ResourceManager;
            this.Resources[MessageCategoryEnum.Information] = Properties.ExperimentTools.ResourceManager;
            this.Resources[MessageCategoryEnum.MAS_TOOL] = Properties.ExperimentTools.ResourceManager;
            this.Resources[MessageCategoryEnum.InvalidDataOrValue] = Properties.Recorder.ResourceManager;
            this.Resources[MessageCategoryEnum.MoutionControlErrorKey] = Properties.Recorder.ResourceManager;
            this.Resources[MessageCategoryEnum.ToolSpecificMessages] = Properties.Recorder.ResourceManager;
            this.Resources[MessageCategoryEnum.USER_ERROR] = Properties.Recorder.ResourceManager;
            this.Resources[MessageCategoryEnum.DataError] = Properties.Tuner.ResourceManager;
            this.Resources[MessageCategoryEnum.Error_v2193] = Properties.Tuner.ResourceManager;
            this.Resources[MessageCategoryEnum.ErrorsThatShouldNotOccurInUse] = Properties.Tuner.ResourceManager;
            this.Resources[MessageCategoryEnum.HandledError] = Properties.Tuner.ResourceManager;
            this.Resources[MessageCategoryEnum.Info] = Properties.Tuner.ResourceManager;
            this.Resources[MessageCategoryEnum.Internal] = Properties.Tuner.ResourceManager;
            this.Resources[MessageCategoryEnum.Invalid] = Properties.Tuner.ResourceManager;
            this.Resources[MessageCategoryEnum.INVALID_CURRENT_CONTROLLER] = Properties.Tuner.ResourceManager;
            this.Resources[MessageCategoryEnum.NonCritical] = Properties.Tuner.ResourceManager;
            this.Resources[MessageCategoryEnum.Operational] = Properties.Tuner.ResourceManager;
            this.Resources[MessageCategoryEnum.SoftErrDialog] = Properties.Tuner.ResourceManager;
            this.Resources[MessageCategoryEnum.System] = Properties.Tuner.ResourceManager;
            this.Resources[MessageCategoryEnum.Tool] = Properties.Tuner.ResourceManager;
            this.Resources[MessageCategoryEnum.TunerTool] = Properties.Tuner.ResourceManager;
            this.Resources[MessageCategoryEnum.BadParameters] = Properties.Workspace.ResourceManager;
            this.Resources[MessageCategoryEnum.IoError] = Properties.Workspace.ResourceManager;
            this.Resources[MessageCategoryEnum.MaestroErrorMessage] = Properties.Workspace.ResourceManager;
            this.Resources[MessageCategoryEnum.MaestroWarning] = Properties.Workspace.ResourceManager;
            this.Resources[MessageCategoryEnum.NoMemorySpace] = Properties.Workspace.ResourceManager;
            this.Resources[MessageCategoryEnum.OperationRefusal] = Properties.Workspace.ResourceManager;
            this.Resources[MessageCategoryEnum.WorkspaceModification] = Properties.Workspace.ResourceManager;
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Same result as GetInstance.
        /// </summary>
        public static InternalErrorMessageFactory Instance
        {
            get
            {
                return GetInstance();
            }
        }

        /// <summary>
        /// Takes the lock on every call, not just the first, so only one instance is created even
        /// if two threads ask at once.
        /// </summary>
        public static InternalErrorMessageFactory GetInstance()
        {
            // if singleton instance not created, create a new one.
            lock (syncRoot)
            {
                if (_instance == null)
                {
                    _instance = new InternalErrorMessageFactory();
                }
                return _instance;
            }
        }


        /// <summary>
        /// Fills a message from the category's table for codeID, with detailsParams filling the
        /// placeholders in the details text. If the table, a key or the RTF file is missing, the
        /// caller still gets a message, carrying the unknown-error text.
        /// </summary>
        public InternalErrorMessage BorrowErrorMessage(MessageCategoryEnum category, bool isError, string codeID, params string[] detailsParams)
        {
            InternalErrorMessage message = null;
            // Reuses the most recently returned message when the pool has one; otherwise allocates
            // a new one.
            if (this.messagePool.Count > 0)
            {
                message = this.messagePool.Pop();
            }
            else
            {
                message = new InternalErrorMessage();
            }

            // Overwrites the flags and the texts read from the table, replacing what a previous
            // use left behind.
            MessageInit(ref message, category, isError, codeID, detailsParams);

            // Logging runs after initialization, so a fallback message is logged as an error
            // because GetUnknownErrorMessage forces IsError to true.
            if (message.IsError)
            {
                log.Error("Error was created. ErrorCodeId= " + message.CodeID + " Error= " + message.ErrorMessage + " Details= " + message.DetailsMessage + " Resolution= " + message.ResolutionMessage);
            }
            else
            {
                log.Warn("Warning was created. ErrorCodeId= " + message.CodeID + " Error= " + message.ErrorMessage + " Details= " + message.DetailsMessage + " Resolution= " + message.ResolutionMessage);
            }

            return message;
        }
        
        /// <summary>
        /// Copies a device error into a pooled message. IsRtfResolutionFile is cleared, since the
        /// device resolution is plain text.
        /// </summary>
        public InternalErrorMessage BorrowErrorMessage(DeviceErrorMessage errorMessage)
        {
            InternalErrorMessage message = null;
            if (this.messagePool.Count > 0)
            {
                message = this.messagePool.Pop();
            }
            else
            {
                message = new InternalErrorMessage();
            }

            // Copies the fields one for one, with no resource lookup, so this path never falls
            // back to the unknown-error text.
            MessageInit(ref message, errorMessage);

            if (message.IsError)
            {
                log.Error("Error was created. ErrorCodeId= " + message.CodeID + " Error= " + message.ErrorMessage + " Details= " + message.DetailsMessage + " Resolution= " + message.ResolutionMessage);
            }
            else
            {
                log.Warn("Warning was created. ErrorCodeId= " + message.CodeID + " Error= " + message.ErrorMessage + " Details= " + message.DetailsMessage + " Resolution= " + message.ResolutionMessage);
            }
            return message;
        }

        /// <summary>
        /// A later borrow refills this same object, so the caller should stop using it once it has
        /// been returned.
        /// </summary>
        public void ReturnErrorMessage(InternalErrorMessage message)
        {
            this.messagePool.Push(message);
        }

        /// <summary>
        /// Overwrites the three texts with the generic unknown-error text and forces IsError to
        /// true; CodeID and the flags already set are kept. The category is passed as the only
        /// format argument of the details text.
        /// </summary>
        public void GetUnknownErrorMessage(ref InternalErrorMessage message, MessageCategoryEnum category)
        {
            message.IsError = true;
            message.ErrorMessage = Properties.Global.UnKnownError;
            message.DetailsMessage = String.Format(Properties.Global.UnKnownDetails, category);
            message.ResolutionMessage = Properties.Global.UnKnownResolution;
        }
        #endregion
        #region Private methods

        /// <summary>
        /// For codeID 'X' it reads 'XError', 'XDetails' and 'XResolution' from the category's
        /// table. The first two are required, and a blank third falls back to the Global table's
        /// 'None' entry. Each failure logs at Fatal level, swaps in the unknown-error texts and
        /// returns early.
        /// </summary>
        private void MessageInit(ref InternalErrorMessage message, MessageCategoryEnum category, bool isError, string codeID, params string[] detailsParams)
        {
            if (this.Resources == null)
            {
                return;
            }

            // The flags are reset before any lookup, so an early return leaves them at these
            // defaults rather than at a previous use's values.
            message.IsError = isError;
            message.CodeID = codeID;
            message.ResetButtonRequired = false;
            message.IsOkCancelMessage = false;
            message.IsRtfResolutionFile = false;

            ResourceManager RM = null;
            // A category missing from the map has no table to read, so the unknown-error message
            // is used.
            if (this.Resources.ContainsKey(category))
            {
                RM = this.Resources[category];
            }
            else
            {
                log.Fatal("The Resource file  " + category.ToString() +" not found");
                this.GetUnknownErrorMessage(ref message, category);
                return;
            }

            //Error filed
            message.ErrorMessage = RM.GetString(codeID + "Error");
            // ResourceManager.GetString returns null for an absent key; an empty string is
            // accepted here, unlike a blank resolution.
            if (message.ErrorMessage == null)
            {
                log.Fatal("The error code " + codeID + "Error not found in" + RM.BaseName);
                this.GetUnknownErrorMessage(ref message, category);
                return;
            }
            // Resource text stores line breaks as a backslash followed by n; this turns each one
            // into a real newline.
            message.ErrorMessage = message.ErrorMessage.Replace("\\n", "\n");
            //Detail filed
            message.DetailsMessage = RM.GetString(codeID + "Details");
            if (message.DetailsMessage == null)
            {
                log.Fatal("The details code " + codeID + "Details not found in" + RM.BaseName);
                this.GetUnknownErrorMessage(ref message, category);
                return;
            }
            // Placeholders are filled after the newline conversion. With the text 'Axis {0}
            // failed' and the parameter '2', the details become 'Axis 2 failed'. A call with no
            // detail parameters passes an empty array, not null, so a placeholder then has no
            // argument and String.Format throws FormatException, which leads to the unknown-error
            // message.
            try
            {
                message.DetailsMessage = message.DetailsMessage.Replace("\\n", "\n");
                if (detailsParams != null)
                {
                    message.DetailsMessage = String.Format(message.DetailsMessage, detailsParams);
                }
            }
            catch (Exception ex)
            {
                log.Fatal("error in string format, exception = " + ex);
                this.GetUnknownErrorMessage(ref message, category);
                return;
            }

            //Resolution filed
            message.ResolutionMessage = RM.GetString(codeID + "Resolution");
            // A missing, empty or whitespace-only resolution uses the Global table's 'None' text.
            if (String.IsNullOrWhiteSpace(message.ResolutionMessage))
            {
                message.ResolutionMessage = this.Resources[MessageCategoryEnum.Global].GetString("None");
                if (message.ResolutionMessage == null)
                {
                    log.Fatal("The Resolution code None  not found in" + RM.BaseName);
                    this.GetUnknownErrorMessage(ref message, category);
                    return;
                }

            }
            else
            {
                // The named file must exist in the RtfResolutionFiles folder beside the
                // executable, for example '<exe folder>\RtfResolutionFiles\Tune.rtf'.
                // ResolutionMessage keeps just the file name, and IsRtfResolutionFile marks it as
                // a name rather than text.
                if (this.rtfRegex.IsMatch(message.ResolutionMessage))
                {
                    var rtfFileFullPath = Path.GetDirectoryName(Application.ExecutablePath) + "\\RtfResolutionFiles\\" + message.ResolutionMessage;
                    if (File.Exists(rtfFileFullPath) == false)
                    {
                        log.Fatal("The Resolution rtf file path not found, path=  " + rtfFileFullPath);
                        this.GetUnknownErrorMessage(ref message, category);
                        return;
                    }

                    message.IsRtfResolutionFile = true;
                }
                else
                {
                    message.IsRtfResolutionFile = false;
                    // Only plain-text resolutions get the newline conversion; RTF file names are
                    // left as they are.
                    message.ResolutionMessage = message.ResolutionMessage.Replace("\\n", "\n");
                }
            }
        }

        /// <summary>
        /// Copies the device message's fields, including the OkCancelMessage text, which the
        /// category path does not set.
        /// </summary>
        private void MessageInit(ref InternalErrorMessage message, DeviceErrorMessage errorMessage)
        {
            message.IsError = errorMessage.IsError;
            message.CodeID = errorMessage.CodeID;
            message.ErrorMessage = errorMessage.ErrorMessage;
            message.DetailsMessage = errorMessage.Details;
            message.ResolutionMessage = errorMessage.Resolution;
            message.IsOkCancelMessage = errorMessage.IsOkCancelMessage;
            message.OkCancelMessage = errorMessage.OkCancelMessage;
            message.ResetButtonRequired = errorMessage.ResetButtonRequired;
            message.IsRtfResolutionFile = false;
        }
        #endregion
    }
}
