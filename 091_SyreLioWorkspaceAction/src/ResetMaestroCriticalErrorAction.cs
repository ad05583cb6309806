/*
 * Clears the system errors of a GMAS controller and waits until its master no longer reports an
 * error. The target comes either as a workspace tree node or directly as a controller model;
 * anything else returns silently. After the reset request is accepted, the master-error flag is
 * polled every half second for up to 15 seconds, pumping the Windows Forms message loop so the UI
 * stays responsive. Failures are either shown through the error dispatching service or, when
 * ShowErrorMessage is false, written into ErrorMessage for the caller.
 */
using System;
using System.Threading;
using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Model;
using SyreLio.Workspace.Model.WorkspaceTree;
using SyreLio.Workspace.Action.Properties;
using System.Windows.Forms;
using SyreLio.Communication.GMAS;

namespace SyreLio.Workspace.Action
{
    /// <summary>
    /// Resets the GMAS.
    /// </summary>    
    public class ResetMaestroCriticalErrorAction : IActionBaseExt<object>
    {
        /// <summary>
        /// Property for showing message box on errors. Default is true.
        /// </summary>
        public bool ShowErrorMessage = true;
        /// <summary>
        /// Filled only when ShowErrorMessage is false, and reset to empty at the start of each
        /// Execute, so an empty value after a call means no failure text was produced.
        /// </summary>
        public string ErrorMessage { get; set; }

        public void Execute(object param)
        {
            ErrorMessage = string.Empty;
            MaestroTargetModel maestroTarget = null;
            WorkspaceTreeNodeModel targetNode;

            // A tree node whose Target is not a controller also leaves maestroTarget null and
            // returns below.
            if (param is WorkspaceTreeNodeModel)
            {
                targetNode = param as WorkspaceTreeNodeModel;
                if (targetNode == null || targetNode.Target == null)
                    return;

                maestroTarget = targetNode.Target as MaestroTargetModel;
            }
            else if (param is MaestroTargetModel)
                maestroTarget = param as MaestroTargetModel;

            if (maestroTarget == null)
                return;

            try
            {
                // A false result means the request was not accepted; the else branch explains it
                // as offline or as an incompatible version.
                if (maestroTarget.ResetSystemErrors())
                {
                    // The deadline is fixed once, and is only checked while the master still
                    // reports an error, so a clear first read ends the loop at once.
                    var resetEndTime = DateTime.Now.AddSeconds(15);
                    // Check if GMAS finish to reset errors
                    bool isMasterInError = true;

                    GMAS_ERROR commError = new GMAS_ERROR();

                    do
                    {
                        // Pumps pending window messages because this wait runs on the calling
                        // thread.
                        System.Windows.Forms.Application.DoEvents();
                        uint master;
                        (maestroTarget.Communication as IGMASCommunication).ReadGlobalBoolParameter(MMC_BOOLEAN_PARAMETER_LIST_ENUM.MMC_PARAM_MASTER_ERROR, 0, out master, ref commError);
                        // A value of 1 for this global flag means the master is still in error;
                        // any other value ends the loop.
                        isMasterInError = master == 1;
                        
                        if (isMasterInError)
                        {
                            // Example: with a lasting error, reads happen about every 0.5 s; the
                            // first read after 15 s reports ResetGMASErrorTimeOut and returns
                            // without clearing IsFatalError.
                            if (DateTime.Now > resetEndTime)
                            {
                                var internalErrorMessage = InternalErrorMessageFactory.Instance.BorrowErrorMessage(MessageCategoryEnum.Communication, true, "ResetGMASErrorTimeOut");
                                
                                if (ShowErrorMessage)
                                    ErrorDispatchingService.Instance.ShowErrorMessage(internalErrorMessage);                                    
                                else
                                    ErrorMessage = internalErrorMessage.DetailsMessage;
                                
                                return;
                            }
                            Thread.Sleep(500);
                        }
                        else
                        {
                            // The fatal-error flag is cleared only once the master reports no
                            // error.
                            maestroTarget.IsFatalError = false;
                        }
                    }
                    while (isMasterInError);
                }
                else
                {
                    // Details pick offline when there is no communication object or it is not
                    // online, and incompatible version otherwise.
                    var errorMessage = new DeviceErrorMessage
                    {
                        IsError = true,

                        ErrorMessage = Resources.ResetSystemErrorsFailed,

                        Details =
                            (maestroTarget.Communication == null ||
                             !maestroTarget.Communication.IsOnline())
                                ? Resources.TargetIsOffline
                                : Resources.IncompatibleMaestroVersion,
                        Resolution = string.Empty,
                        DeviceFamilyType = DeviceFamilyType.Gmas
                    };
                    if (ShowErrorMessage)
                        ErrorDispatchingService.Instance.ShowErrorMessage(errorMessage);
                    else
                        ErrorMessage = string.Format("{0}: {1}", errorMessage.ErrorMessage, errorMessage.Details);
                }
            }
            catch (MMCException ex)
            {
                DeviceErrorMessage deviceError;

                // If the exception cannot be turned into a device error, nothing is shown and
                // ErrorMessage stays empty.
                if (DeviceErrorProcessor.Instance.CreateMaestroError(ex, maestroTarget.Version, out deviceError))
                {
                    if (ShowErrorMessage)
                        ErrorDispatchingService.Instance.ShowErrorMessage(deviceError);
                    else
                        ErrorMessage = string.Format(Resources.ResetSystemErrorsFailedWithDetails, deviceError.Details);
                }
            }
        }

        #region implement IActionBase
        /// <summary>
        /// Parameterless execution is not supported; callers must pass the target.
        /// </summary>
        public void Execute()
        {
            throw new NotSupportedException();
        }

        #endregion ispapb
    }
}
