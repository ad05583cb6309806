/*
 * Downloads the parameters of all application tools pages, with extra steps around the base forced
 * download. When the motor is enabled and RM has changed to 1, RM is dropped from the changed and
 * download lists. It is then sent on its own after everything else; a failure is appended to
 * ParamsErrors and recorded in FailedParamsNames. Emulation is reset before the download and, when
 * the saved value is nonzero, downloaded again afterwards. Download is refused when
 * CanApplyEcamTable(true) fails.
 */
using System;
using Common.Logging;
using SyreLio.ApplicationTools.ViewModel.CoggingCompensation;
using SyreLio.Tuner.Command;
using System.Linq;
using SyreLio.ApplicationTools.Model;
using ApplicationToolsRes = SyreLio.ApplicationTools.ViewModel.Properties.Resources;


namespace SyreLio.ApplicationTools.ViewModel.Commands
{
    public class DownloadAllApplicationToolsPagesCommand : ForceDownloadCommand
    {
        /// <summary>
        /// Set in HandleChangedParams and read in ForceDownload, so RM is sent last only if
        /// HandleChangedParams ran first.
        /// </summary>
        private bool _enableRM;

        protected override void HandleChangedParams()
        {
            _enableRM = false;
             if (ToolModel.SelectedDrive.CurrentStatus.MotorIsEnabled &&
                ToolModel.ChangedParams.Contains("RM") &&
                ToolModel.GetBestParamValueAsInteger("RM") == 1)
            {
                // Removed before the base handling so that RM is not sent together with the other
                // parameters while the motor is enabled.
                ToolModel.ChangedParams.RemoveByFullName("RM", true);
                _enableRM = true;
            }

            base.HandleChangedParams();

            if (_enableRM)
            {
                ParamsToDownload.Remove("RM");
            }

        }

        protected override void ForceDownload()
        {
            int emulationValue;
            ResetEmulation(out emulationValue);

            base.ForceDownload();

            if (emulationValue != 0)
            {
                DownloadEmulation(emulationValue);
            }

              if (_enableRM)
            {
                string res;
                 if (!ToolModel.SelectedDrive.SendParamCheckErr("RM", 1, out res, true, 1000))
                 {
                    if (this.ParamsErrors != null)
                    {
                        this.ParamsErrors.AppendLine("RM: " + res);
                    }
                    ToolModel.TargetParamsModel.FailedParamsNames.Add("RM", res);
                 }
            }
        }


        protected override bool CanDownload()
        {
            if (!(ToolModel as ApplicationToolsToolModel).CanApplyEcamTable(true))
                return false;

            return base.CanDownload();
        }
    }
}
