/*
 * Fetches a controller's personality file and loads the controller's communication error list from
 * it. Execute stores the target and calls BeginUploadGmasPersonality, which uses a cached file
 * named after the target version when one exists. Otherwise it deletes any temporary
 * "Personality.xml" and starts an upload through the target's communication object, passing start,
 * progress and finish callbacks. OnFinish copies the temporary file to the versioned name on
 * success and loads either that file or the default personality file. The trg field and the finish
 * flag are shared between the starting call and the callbacks.
 */
namespace SyreLio.Workspace.Action
{
    #region Using Directives

    using System;
    using System.IO;

    using SyreLio.Controller.Action;
    using SyreLio.ErrorProcessing;
    using SyreLio.Target.Model;
    using SyreLio.Target.Model.TargetDevices;

    using SyreLio.Target.Model.ErrorHandling;

    using DraleLix.GMAS.MMCLibDotNET;
    using SyreLio.Communication.GMAS;
    using SyreLio.UploadsAndDownloads.Model;
    using SyreLio.Settings.Model;
    using SyreLio.Workspace.Model;
    using Common.Logging;

    #endregion

    /// <summary>
    /// Upload gmas personality action
    /// </summary>
    public class UploadMaestroPersonalityAction : IActionBaseExt<MaestroTargetModel>
    {
        #region Members

        private static readonly ILog log = LogManager.GetLogger(typeof(UploadMaestroPersonalityAction));
        /// <summary>
        /// Base name of the temporary download file, "Personality.xml", in the personalities
        /// folder.
        /// </summary>
        private readonly string PersonalityFileName = "Personality";
        
        /// <summary>
        /// Set by Execute and read later by the callbacks and the file-name helpers, so a second
        /// Execute on this instance changes the target they use.
        /// </summary>
        private MaestroTargetModel trg;
        /// <summary>
        /// Set by the first OnFinish call so that repeated finish callbacks are ignored, and reset
        /// at the start of each upload.
        /// </summary>
        bool isReceivedOnFinishedEvent = false;

        /// <summary>
        /// will retrieve only the needed arguments.
        /// in this case only the communications access.
        /// </summary>
        /// <param name="trg"></param>
        public void Execute(MaestroTargetModel trg)
        {
            this.trg = trg;
            // A false result covers a disconnected target, a temporary file that could not be
            // deleted, and a device error; in every such case the target is disconnected.
            if (BeginUploadGmasPersonality() == false)
            {
                log.Fatal("Failed upload Personality, probebly due to TFTP blocked by firewall");
                log.Warn("target " + trg.Name + ", disconnecting because of TFTP blocked");
                trg.Disconnect();
            }

        }
        #endregion

        #region IActionBase Members
        
        public void Execute()
        {
            throw new NotImplementedException();
        }

        #endregion

        /// <summary>
        /// Loads the personality as a way to get the maestro status.
        /// only writes the personality to all existing targets which are GMAS.
        /// if an error is found, will return false.
        /// </summary>
        /// <returns></returns>
        public bool BeginUploadGmasPersonality()
        {
            isReceivedOnFinishedEvent = false;
            // A target that is not connected gets no upload and no error list.
            if (!trg.Connected)
            {
                return false;
            }

            string previousFilename = GetPersonalityfileName();

            try
            {
                //if we don't have this personality file yet
                if (!File.Exists(previousFilename))
                {
                    //Remove from EAS personalities folder
                    string easPrevFilename = Path.Combine(FileSystemUtility.Instance.GetEasPersonalitiesFolder(), PersonalityFileName + ".xml");
                    // If a leftover temporary file exists and cannot be deleted, the upload is not
                    // started.
                    if (File.Exists(easPrevFilename)
                        && !FileSystemUtil.Delete(easPrevFilename))
                    {
                            return false;
                    }

                    GMASStartOperationCallback start = new GMASStartOperationCallback(this.OnStart);
                    GMASProgressOperationCallback progress = new GMASProgressOperationCallback(this.OnProgress);
                    GMASFinishOperationCallback finish = new GMASFinishOperationCallback(this.OnFinish);

                    //this is an indication if the upload from the TFTP goes OK
                    if (!((trg.Communication as IGMASCommunication).UploadPersonality(easPrevFilename, start, progress, finish)))
                    {
                        trg.LoadMaestroCommunicationErrorsList(GetDefaultPersonalityFileName());
                    }
                }
                else
                {
                    // A cached versioned file exists, so its error list is loaded without
                    // contacting the device.
                    trg.LoadMaestroCommunicationErrorsList(previousFilename);
                }
            }
            catch (MMCException exception)
            {
                DeviceErrorMessage deviceErrorMessage = new DeviceErrorMessage();
                // The MMC error code and the target version select a device error message. It is
                // shown only when one is found, and the method returns false either way.
                if (DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality((int)exception.MMCError, trg.Version, out deviceErrorMessage))
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
                }

                return false;
            }
            return true;
        }

        /// <summary>
        /// Called when the personality upload starts.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="type"></param>
        private void OnStart(int handle, LoadType type)
        {
            // Does nothing; it is supplied only because the upload call takes a start callback.
            return;
        }

        private void OnProgress(int comHandle, LoadType type, uint dataSize, Stage stage)
        {
            // Does nothing; progress is not reported.
            return;
        }

        private void OnFinish(int comHandle, LoadType type, Error error)
        {
            if (isReceivedOnFinishedEvent)
            {
                log.Info("OnFinished event received more then once. returning out of the function");
                return;
            }
            isReceivedOnFinishedEvent = true;

            // Any error is logged. A write error on the file additionally shows a message naming
            // the versioned file.
            if (error != Error.Success)
            {
                log.Error("Error on upload Personality error = " + error.ToString());
                if (error == Error.SYSTEM_ErrorWritingToFile)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.BasicError, true, "PersonalityFileSystemWriteAccessible", GetPersonalityfileName());
                }
            }

            log.Info("Load Gmas Personality: OnFinish");

            string easPrevFilename = Path.Combine(FileSystemUtility.Instance.GetEasPersonalitiesFolder(), PersonalityFileName + ".xml");
            string workspacePrevFilename = GetPersonalityfileName();
            try
            {
                // On success the downloaded temporary file is moved to the versioned name, so later
                // runs use the cache. Otherwise the temporary file is removed.
                if (File.Exists(easPrevFilename))
                {
                    if (error == Error.Success)
                    {
                        FileSystemUtil.Copy(easPrevFilename, workspacePrevFilename, true);
                    }
                    // The temporary file is deleted whether or not it was copied.
                    FileSystemUtil.Delete(easPrevFilename);
                }
                else
                {
                    log.Fatal("Cannont copy Personality file [" + easPrevFilename + "] to [" + workspacePrevFilename + "] the file is not exists");
                }

            }
            catch (Exception exception)
            {
                log.Error("Exception in load GMAS Personality", exception);
                trg.LoadMaestroCommunicationErrorsList(GetDefaultPersonalityFileName());
            }

            // The loaded list follows the reported error: success loads the versioned file, and
            // any other result loads the default file.
            if (error == Error.Success)
            {
                trg.LoadMaestroCommunicationErrorsList(workspacePrevFilename);
            }
            else
            {
                trg.LoadMaestroCommunicationErrorsList(GetDefaultPersonalityFileName());
            }
        }

        /// <summary>
        /// Gets the name of the personalty file.
        /// </summary>
        /// <returns></returns>
        private string GetPersonalityfileName()
        {
            // Example: version "2.1" gives "GmasPersonality_2.1.xml" in the personalities folder,
            // so each new version misses the cache and causes a fresh upload.
            return Path.Combine(FileSystemUtility.Instance.GetEasPersonalitiesFolder(), "GmasPersonality_" + trg.Version + ".xml");
        }

        private string GetDefaultPersonalityFileName()
        {
            return Path.Combine(FileSystemUtility.Instance.GetEasPersonalitiesFolder(), "DefaultGmasPersonality.xml");
        }
    }
}
