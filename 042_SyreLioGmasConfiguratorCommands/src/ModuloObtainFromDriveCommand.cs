/*
 * Reads the low and high modulo bounds of the selected axis from the drive and stores them on the
 * modulus page model. Execute walks from the page view model to the tool model, the selected
 * target and the GMAS target, and requires a TCP connection. It then performs two SDO uploads, low
 * first. An MMCException on the low read shows a translated error and skips the high read; one on
 * the high read keeps the low value already stored. SetErrorr is a static helper that records a
 * translated device error under a parameter name in the tool's failed-parameter list.
 */
using System;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Communication.GMAS;
using SyreLio.ErrorProcessing;
using SyreLio.GmasConfigurator.ViewModel;
using SyreLio.GmasConfigurator.ViewModel.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.GmasConfigurator.Commands
{
    /// <summary>
    /// ObtainCommand for Modulus(high and low)
    /// </summary>
    public class ModuloObtainFromDriveCommand : ICommand
    {
        #region Constants and Fields

        private static readonly ILog Log = LogManager.GetLogger(typeof(ModuloObtainFromDriveCommand));
        /// <summary>
        /// Both model fields are reassigned on each Execute from the page view model passed as the
        /// parameter.
        /// </summary>
        private GmasConfiguratorPageModel _pageModel;
        private GmasConfiguratorToolModel _toolModel;

        #endregion

        #region ICommand Members

        /// <summary>
        /// Executes the command against the target device,
        /// using the action type specified in the command parameter.
        /// </summary>
        /// <param name="parameter">The command paramaters.</param>
        public void Execute(object parameter)
        {
            Log.Debug("ModuloObtainFromDriveCommand Execute");
            var vm = parameter as GmasConfiguratorPageVM;
            if (vm == null)
            {
                Log.Error("Action Argument (GmasConfiguratorPageModel) is null");
                return;
            }

            _pageModel = vm.Model;
            if (_pageModel == null)
            {
                Log.Error("pageVM.Model is null");
                return;
            }
            _toolModel = _pageModel.ToolModel;
            if (_toolModel == null)
            {
                Log.Error("Action Argument (GmasConfiguratorToolModel) is null");
                return;
            }

            if (_toolModel.SelectedTarget == null)
            {
                Log.Error("Action Argument (SelectedTarget) is null");
                return;
            }
            var maestro = _toolModel.GmasTarget;
            if (maestro == null)
            {
                Log.Error("maestro target returned is not MaestroTargetModel");
                return;
            }

            // A missing or non-TCP channel ends the command with only a debug log entry and no
            // message to the user.
            if (maestro.Communication == null || !(maestro.Communication is GMASCommunicationTCP))
            {
                Log.Debug("maestro.Communication is null");
                return;
            }

            // The axis is looked up by the selected target's name.
            GMASNetworkTargetModel axis =
                maestro.GetAxisByName(_toolModel.SelectedTarget.Name);

            try
            {
                int resultLow;
                // Subindex 1 is read into resultLow; it is stored only when the page is a
                // MotionLimitsModulusPageModel, and otherwise the value is discarded.
                axis.Axis.UploadSDO(24699, 1, out resultLow, 5000);
                var modulusModel = _pageModel as MotionLimitsModulusPageModel;
                if (modulusModel != null)
                {
                    modulusModel.Lowmodulo = resultLow;
                }
            }
            catch (DraleLix.GMAS.MMCLibDotNET.MMCException ex)
            {
                // The MMC error code is translated for the GMAS version; if no translation exists,
                // the error is only logged.
                Log.Error("Exception -", ex);
                var err = new GMAS_ERROR { errorID = (int)ex.MMCError };

                DeviceErrorMessage deviceErrorMessage;
                bool result =
                    DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(
                        err.errorID,
                        maestro.Version,
                        out deviceErrorMessage);

                if (result)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
                }
                // Returning here means a failed low read never attempts the high read.
                return;
            }

            try
            {
                int resultHigh;
                // Subindex 2 of the same object supplies the high bound.
                axis.Axis.UploadSDO(24699, 2, out resultHigh, 5000);
                var modulusModel = _pageModel as MotionLimitsModulusPageModel;
                if (modulusModel != null)
                {
                    modulusModel.Himodulo = resultHigh;
                }
            }
            catch (DraleLix.GMAS.MMCLibDotNET.MMCException ex)
            {
                Log.Error("Exception -", ex);
                var err = new GMAS_ERROR { errorID = (int)ex.MMCError };

                DeviceErrorMessage deviceErrorMessage;
                bool result =
                    DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(
                        err.errorID,
                        maestro.Version,
                        out deviceErrorMessage);

                if (result)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(deviceErrorMessage);
                }
            }
        }

        /// <summary>
        /// Translates err.errorID and, when a translation exists, builds a message from the errortr
        /// label, the details and the resolution. The message is added under nameEnum to
        /// FailedParamsNames unless that name already has an entry, so the first message is kept.
        /// It then raises OnFailedParamsChanged and logs the message. An error ID with no
        /// translation changes nothing, and pageVM and pageModel are not read.
        /// </summary>
        public static void SetErrorr(
            GMAS_ERROR err,
            MaestroTargetModel maestro,
            string nameEnum,
            string errortr,
            GmasConfiguratorPageVM pageVM,
            GmasConfiguratorToolModel toolModel,
            GmasConfiguratorPageModel pageModel)
        {
            DeviceErrorMessage deviceErrorMessage;
            bool result =
                DeviceErrorProcessor.Instance.CreateErrorFromMaestroPersonality(
                    err.errorID,
                    maestro.Version,
                    out deviceErrorMessage);

            if (result)
            {
                string message = errortr + ":\n" + Properties.Resource.Details__
                                 + deviceErrorMessage.Details
                                 + Properties.Resource.Resolution__
                                 + deviceErrorMessage.Resolution;
                if (!toolModel.ParamsModel.FailedParamsNames.ContainsKey(nameEnum))
                {
                    toolModel.ParamsModel.FailedParamsNames.Add(nameEnum, message);
                }
                toolModel.ParamsModel.OnFailedParamsChanged();
                Log.Error("Error - " + nameEnum + " " + message);
            }
        }

        /// <summary>
        /// Performs no action.
        /// </summary>
        public void Execue()
        {
        }

        /// <summary>
        /// Determines whether this instance [can execute] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            // Always enabled, whatever the parameter or connection state.
            return true;
        }

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
