/*
 * Resets to factory defaults the parameters of whichever axis or group has the same name as the
 * selected target, after a Yes/No prompt. CanExecute and Execute both store their argument in
 * _toolModel, and ResetToDefaultparameter relies on that stored model. The axis and group lists
 * are both searched by name, and each match sends defaults through the TCP link. The tool model is
 * then reloaded. An MMCException is turned into a device error message, and any other exception
 * shows a "ResetFailed" message.
 */
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.GmasConfigurator.ViewModel;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.Windows.Input;

namespace SyreLio.GmasConfigurator.Commands
{
    public class GmasConfiguratorResetToDefaultAxisGmasCommand : ICommand
    {
        /// <summary>
        /// Assigned by both CanExecute and Execute. ResetToDefaultparameter uses it without a null
        /// check, so it must be set before that method is called.
        /// </summary>
        GmasConfiguratorToolModel _toolModel;
        #region ICommand Members
        /// <summary>
        /// True only when the argument is a tool model whose selected target exists and is
        /// connected.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            _toolModel = parameter as GmasConfiguratorToolModel;
            if (_toolModel != null && _toolModel.SelectedTarget != null && _toolModel.SelectedTarget.Connected)
            {
                return true;
            }
            return false;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            _toolModel = parameter as GmasConfiguratorToolModel;
            if (_toolModel != null)
            {
                ResetToDefaultparameter();
            }
        }
        /// <summary>
        /// Public, but it depends on _toolModel from an earlier CanExecute or Execute call.
        /// </summary>
        public void ResetToDefaultparameter()
        {
            try
            {
                MaestroTargetModel maestro = _toolModel.GmasTarget;
                if (maestro != null)
                {

                    // Only a GMASCommunicationTCP link is handled. With any other link both loops
                    // are skipped, but Reload below still runs.
                    SyreLio.Communication.GMAS.GMASCommunicationTCP comm = (maestro.Communication as SyreLio.Communication.GMAS.GMASCommunicationTCP);
                    if (comm != null)
                    {
                        // Every axis is compared and the loop goes on after a match, so each axis
                        // with a matching name gets its own prompt.
                        foreach (var axis in maestro.Axes)
                        {
                            // A direct cast, so an axis of another type throws
                            // InvalidCastException, which the general catch reports as
                            // "ResetFailed".
                            GMASNetworkTargetModel mAxis = (GMASNetworkTargetModel)axis;
                            if (mAxis.Name.Equals(_toolModel.SelectedTarget.Name))
                            {
                                string message = string.Format(Properties.Resource.Revert_to_factory_defaults_for_the_axis, _toolModel.SelectedTarget.Name);
                                if (SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowQuestionMessagePanel(Properties.Resource.Reset, message, System.Windows.Forms.MessageBoxButtons.YesNo)
                                    == System.Windows.Forms.DialogResult.Yes)
                                {
                                    // The tool model is reverted before the device write, so a
                                    // failure in SetDefaultParametersBase happens after Revert has
                                    // already run.
                                    _toolModel.Revert();
                                    MMCNode node = GMASParametersContainer.GetMMCNode(mAxis);
                                    comm.SetDefaultParametersBase(node);
                                }
                            }
                        }
                        // Groups are checked independently of axes, so a name that matches both an
                        // axis and a group prompts twice.
                        foreach (var group in maestro.Groups)
                        {
                            if (group.Name.Equals(_toolModel.SelectedTarget.Name))
                            {
                                string message = string.Format(Properties.Resource.Revert_to_factory_defaults_for_the_group, _toolModel.SelectedTarget.Name);
                                if (SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowQuestionMessagePanel(Properties.Resource.Reset, message, System.Windows.Forms.MessageBoxButtons.YesNo)
                                    == System.Windows.Forms.DialogResult.Yes)
                                {
                                    _toolModel.Revert();
                                    comm.SetDefaultParametersBase(group.MmcGroup);
                                }
                            }
                        }

                    }

                }
                // Runs even if no name matched or the user answered No.
                _toolModel.Reload();
            }
            catch (MMCException mex)
            {
                DeviceErrorMessage err;
                // The error is built using the selected target's version. When no device error can
                // be made, nothing is shown.
                bool isDeviceError = DeviceErrorProcessor.Instance.CreateMaestroError(mex, _toolModel.SelectedTarget.Version, out err);
                if (isDeviceError)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(err);
                }
            }
            catch (Exception)
            {
                // Any other failure is reported under the user-abort category, with the selected
                // target's name.
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.AbortFromUserCategory, true, "ResetFailed", _toolModel.SelectedTarget.Name);
                return;
            }
        }

        #endregion
    }
}
