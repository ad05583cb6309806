/*
 * Base for Maestro actions. It provides helpers for reporting connection failures and for turning
 * GMAS command results into log entries and user messages. Execute and the parameterless Execute
 * are empty virtual methods that subclasses override.
 */
using System;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Action.Properties;


namespace SyreLio.Workspace.Action
{
    using Common.Logging;
    using SyreLio.Controller.Action;
    using SyreLio.Target.Model;
    using SyreLio.UploadsAndDownloads.Model;
    using ErrorProcessing;

    public abstract class MaestroTargetAction : IActionBaseExt<TargetModel>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(MaestroTargetAction));
        /// <summary>
        /// show error "cant connect to gmas"
        /// </summary>
        /// <param name="targetModel"></param>
        protected void ErrorDidnotConnect(TargetModel targetModel)
        {
            // When there is no communication info, the message gets an empty detail string.
            string info = targetModel.CommunicationInfo != null ? targetModel.CommunicationInfo.InfoToString() : string.Empty;
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.General, true, "CantConnectToGmas", info);
        }

        /// <summary>
        /// log critical error
        /// </summary>
        /// <param name="nameFunction">nameFunction in which the error occurred</param>
        protected void SetErrorNotProcced(string nameFunction)
        {
            string str = string.Format("{0}, {1}", Resources.CriticalError, nameFunction);
            log.Error(str);
        }
        /// <summary>
        /// Returns true for any result other than the two error cases, including COMMAND_OK. A
        /// library error is only logged as critical, with the command name. An object error is
        /// logged, and then the controller version is read so the message matches its personality.
        /// The message is shown only if one could be built. If reading the version fails, that
        /// failure is logged instead. Both error cases return false.
        /// </summary>
        protected virtual bool RezultOKSt(IGMASCommunication im, GMAS_ERROR gErr, COMMAND_RESULT cRes)
        {
            switch (cRes)
            {
                case COMMAND_RESULT.LIBRARY_ERROR:
                    SetErrorNotProcced(gErr.Command.ToString());
                    return false;
                case COMMAND_RESULT.OBJECT_RETURNED_ERROR:
                    {
                        log.Error("gmas error id=" + gErr.errorID + " command= " + gErr.Command + "  status= " + gErr.status);
                        string version;
                        GMAS_ERROR gErrGetVersion = new GMAS_ERROR();
                        im.GetVersion(out version, ref gErrGetVersion);
                        DeviceErrorMessage dErr;
                        if (gErrGetVersion.errorID == 0)
                        {
                            if (DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(gErr.errorID, version, out dErr))
                                ErrorDispatchingService.Instance.ShowErrorMessage(dErr);
                        }
                        else
                        {
                            log.Error("fail to get version from Gmas, gmas error id=" + gErrGetVersion.errorID + " command= " + gErrGetVersion.Command + "  status= " + gErrGetVersion.status);
                        }
                        return false;
                    }
            }
            return true;
        }

       
        public virtual void Execute()
        {
        }

        public virtual void Execute(TargetModel param)
        {
        }
    }
}
