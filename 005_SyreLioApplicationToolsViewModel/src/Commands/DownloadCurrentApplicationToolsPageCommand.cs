/*
 * Downloads the current application tools page, adding page-specific steps to the base command.
 * Socket parameters need resetting only on the two external reference settings pages. Emulation is
 * reset and later restored only on the cogging compensation page. The ECAM table page is refused
 * when CanApplyEcamTable(false) fails.
 */
using SyreLio.Tuner.Command;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.ApplicationTools.Model;


namespace SyreLio.ApplicationTools.ViewModel.Commands
{
    public class DownloadCurrentApplicationToolsPageCommand : DownloadPageCommand
    {
        protected override bool NeedResetSocketParams
        {
            get
            {
               return ToolModel.CurrentParametersPage.ID == (int)ApplicationToolsPageID.ExternalRefMasterSensorSettings || ToolModel.CurrentParametersPage.ID == (int)ApplicationToolsPageID.ExternalRefGeneralSettings;
            }
        }

        protected override void ForceDownload()
        {
            // Starts at 0, so pages other than cogging compensation skip the emulation restore.
            int emulationValue = 0;
            if (ToolModel.CurrentParametersPage.ID == (int)ApplicationToolsPageID.CoggingCompensation)
            {
                ResetEmulation(out emulationValue);
            }

            base.ForceDownload();

            if (emulationValue != 0)
            {
                DownloadEmulation(emulationValue);
            }

        }

        protected override bool CanDownload()
        {
            if (ToolModel.CurrentParametersPage.ID == (int)ApplicationToolsPageID.ExternalRefEcamTableConfiguration && !(ToolModel as ApplicationToolsToolModel).CanApplyEcamTable(false))
                return false;
            return base.CanDownload();
        }
    }
}
