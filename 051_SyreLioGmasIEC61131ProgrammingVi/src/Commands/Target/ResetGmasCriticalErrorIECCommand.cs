/*
 * Clears the system errors of a Maestro target that reports a fatal error. When the reset throws,
 * an error dialog shows the target name and the exception message.
 */
using System;
using SyreLio.Core.Base;
using SyreLio.GmasIEC61131Programming.Helper.Com;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Target
{
    public class ResetGmasCriticalErrorIECCommand : BaseCommandEx
    {
        #region Interface ICommand implementation
        public override void Execute(object parameter)
        {
            var target = GetTargetModel(parameter) as MaestroTargetModel;
            if (target == null)
            {
                return;
            }

            try
            {
                // Any exception is caught and shown in the dialog, nothing is rethrown, and IsOk
                // is not set here.
                target.ResetSystemErrors();
            }
            catch (Exception ex)
            {
                var dlg = new MessageModel
                {
                    Text = string.Format(Resources.ResetGmasCriticalErrorIECCommand_Execute, target.Name, ex.Message),
                    Icon = MessageIcon.Error,
                    Title = Resources.ResetGmasCriticalErrorIECCommand_Execute_Reset_Errors,
                    Result = MessageResult.Cancel,
                    Buttons = new[] { Resources.ShowModal_Close }
                };

                MessageModelHelper.Show(dlg);
            }
        }

        public override bool CanExecute(object parameter)
        {
            var target = GetTargetModel(parameter) as MaestroTargetModel;
            // Enabled only for a MaestroTargetModel whose communication info is accessible, that
            // is connected, and that has IsFatalError set.
            if (target == null || !target.IsGmasCommunicationInfoAccessible() || !target.IsGmasConnected() || !target.IsFatalError)
            {
                return false;
            }

            // Targets whose comparable version is below GmasNewConfigFileFormatVersion stay
            // disabled.
            return target.GetComparableVersion() >= SyreLio.Core.Base.Strings.NotationConventions.GmasNewConfigFileFormatVersion;
        }
        #endregion
    }
}
