/*
 * Exposes the upload and download ribbon commands and keeps their enabled state in step with which
 * devices are connected. Each Exec method looks up a launcher command by string key in the shared
 * command repository and runs it with a working-mode value, so the ribbon itself performs no
 * transfer. Enablement flows the other way: the constructor subscribes to the ButtonsVisibility
 * singleton, OnButtonsVisibilityChange maps each event type to a helper that recomputes private
 * flags, and the CanExec methods simply return those flags. The two dropdown properties are
 * derived from pairs of flags and are the only values here that raise property-change
 * notifications.
 */
using System;
using System.Windows.Input;
using SyreLio.Ribbons.Core.ViewModel;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    /// <summary>
    /// All guarded flags start false, so every command with a CanExec predicate is disabled until a
    /// visibility event sets its flag; the four workspace-files commands have no predicate.
    /// </summary>
    public class UploadAndDownloadRibbonViewModel : RibbonViewModelBase
    {
        #region Drp
        /// <summary>
        /// True when either PAL download route, USB or FoE, is allowed; CheckdrpdownbtnsVisibility
        /// writes it, and the setter raises PropertyChanged on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public bool CanExecDownloadPALDDCommand
        {
            get { return _canExecDownloadPALDDCommand; }
            set
            {
                _canExecDownloadPALDDCommand = value;
                // The string must match the property name exactly, or bound controls will not
                // refresh.
                OnPropertyChanged("CanExecDownloadPALDDCommand");
            }
        }
        /// <summary>
        /// True when either firmware download route, USB or FoE, is allowed; derived the same way
        /// as the PAL dropdown flag.
        /// </summary>
        public bool CanExecDownloadFirmwareDDCommand
        {
            get { return _canExecDownloadFirmwareDDCommand; }
            set
            {
                _canExecDownloadFirmwareDDCommand = value;
                OnPropertyChanged("CanExecDownloadFirmwareDDCommand");
            }
        }
        #endregion

        #region Members

        #region Commands Members
        public UploadAndDownloadRibbonViewModel()
        {
            // Each RelayCommand pairs an Exec method with its CanExec method; the predicates read
            // cached flags rather than querying devices, so repeated calls are cheap.
            UploadUserFileCommand = new GalaSoft.MvvmLight.Command.RelayCommand(UploadUserFileCommandExec, UploadUserFileCommandCanExec);
            DownloadUserFileCommand = new GalaSoft.MvvmLight.Command.RelayCommand(DownloadUserFileCommandExec, DownloadUserFileCommandCanExec);
            DownloadFirmwareCommand = new GalaSoft.MvvmLight.Command.RelayCommand(DownloadFirmwareCommandExec, DownloadFirmwareCommandCanExec);
            UploadPersonalityCommand = new GalaSoft.MvvmLight.Command.RelayCommand(UploadPersonalityCommandExec, UploadPersonalityCommandCanExec);
            DownloadPALUsbCommand = new GalaSoft.MvvmLight.Command.RelayCommand(DownloadPALUsbCommandExec, DownloadPALUsbCommandCanExec);
            DownloadPALFoeCommand = new GalaSoft.MvvmLight.Command.RelayCommand(DownloadPALFoeCommandExec, DownloadPALFoeCommandCanExec);
            DownloadFrmUsbCommand = new GalaSoft.MvvmLight.Command.RelayCommand(DownloadFrmUsbCommandExec, DownloadFrmUsbCommandCanExec);
            DownloadFrmFoeCommand = new GalaSoft.MvvmLight.Command.RelayCommand(DownloadFrmFoeCommandExec, DownloadFrmFoeCommandCanExec);
            
            UploadPersonalityIQCommand = new GalaSoft.MvvmLight.Command.RelayCommand(UploadPersonalityIQCommandExec, UploadPersonalityIQCommandCanExec);
            DownloadFirmwareIQCommand = new GalaSoft.MvvmLight.Command.RelayCommand(DownloadFirmwareIQCommandExec, DownloadFirmwareIQCommandCanExec);
            
            // Built without a predicate, so MvvmLight's RelayCommand treats these workspace-files
            // commands as always executable, whatever devices are connected.
            WfdConfigureCommand = new GalaSoft.MvvmLight.Command.RelayCommand(WfdConfigureCommandExec);
            WfdExportCommand = new GalaSoft.MvvmLight.Command.RelayCommand(WfdExportCommandExec);
            WfdImportCommand = new GalaSoft.MvvmLight.Command.RelayCommand(WfdImportCommandExec);
         
            WfdDownloadCommand = new GalaSoft.MvvmLight.Command.RelayCommand(WfdDownloadCommandExec);
         

           // buttonsVisibility is already assigned here because field initializers run before the
           // constructor body. No initial query is made, so the flags reflect only events raised
           // after this subscription.
           buttonsVisibility.ButtonsVisibilityChange += new EventHandler<ButtonsVisibilityEventArgs>(OnButtonsVisibilityChange);

        }

        /// <summary>
        /// Auto-properties raise no notification, so a command replaced after construction reaches
        /// a binding only if the binding re-reads the property.
        /// </summary>
        public ICommand UploadUserFileCommand { get; set; }
        public ICommand DownloadUserFileCommand { get; set; }
        public ICommand DownloadFirmwareCommand { get; set; }
        public ICommand UploadPersonalityCommand { get; set; }
        public ICommand DownloadFrmUsbCommand { get; set; }
        public ICommand DownloadFrmFoeCommand { get; set; }
        public ICommand DownloadPALUsbCommand { get; set; }
        public ICommand DownloadPALFoeCommand { get; set; }
        
        public ICommand UploadPersonalityIQCommand { get; set; }
        public ICommand DownloadFirmwareIQCommand { get; set; }
        
        public ICommand WfdConfigureCommand { get; set; }
        public ICommand WfdExportCommand { get; set; }
        public ICommand WfdImportCommand { get; set; }
        
        public ICommand WfdDownloadCommand { get; set; }
        
        #endregion


        /// <summary>
        /// Shared singleton that both raises the visibility events and answers the AtLeastOne
        /// queries the helpers use to recompute flags.
        /// </summary>
        ButtonsVisibility buttonsVisibility = ButtonsVisibility.Instance;

        #endregion

        #region Commands Methods

        #region Exec

        // GMAS
        public void UploadUserFileCommandExec()
        {
            // The launcher is looked up on every click; if the key is not registered the lookup
            // yields null and the click does nothing. The enum value tells the launcher which
            // transfer to run, and the other Exec methods follow this same pattern with different
            // values.
            ICommand command = Controller.Command.CommandRepository.Instance.GetCommand("UploadsAndDownloadsLauncherCommand");

            if (command != null)
            {
                command.Execute(UploadsAndDownloads.Model.UploadDownloadWorkingMode.UploadGmasUserFile);
            }
        }
        public void DownloadUserFileCommandExec()
        {
            ICommand command = Controller.Command.CommandRepository.Instance.GetCommand("UploadsAndDownloadsLauncherCommand");

            if (command != null)
            {
                command.Execute(UploadsAndDownloads.Model.UploadDownloadWorkingMode.DownloadGmasUserFile);
            }
        }

        public void DownloadFirmwareCommandExec()
        {
            ICommand command = Controller.Command.CommandRepository.Instance.GetCommand("UploadsAndDownloadsLauncherCommand");

            if (command != null)
            {
                command.Execute(UploadsAndDownloads.Model.UploadDownloadWorkingMode.DownloadGmasFirmware);
            }
        }

        public void UploadPersonalityCommandExec()
        {
            ICommand command = Controller.Command.CommandRepository.Instance.GetCommand("UploadsAndDownloadsLauncherCommand");

            if (command != null)
            {
                command.Execute(UploadsAndDownloads.Model.UploadDownloadWorkingMode.UploadDrivePersonalityGold);
            }
        }

        // GOLD
        public void DownloadPALUsbCommandExec()
        {
            // PAL and firmware each have a USB and an FoE variant; they differ only in the working
            // mode handed to the same launcher.
            ICommand command = Controller.Command.CommandRepository.Instance.GetCommand("UploadsAndDownloadsLauncherCommand");

            if (command != null)
            {
                command.Execute(UploadsAndDownloads.Model.UploadDownloadWorkingMode.DownloadDrivePal);
            }
        }

        public void DownloadPALFoeCommandExec()
        {
            ICommand command = Controller.Command.CommandRepository.Instance.GetCommand("UploadsAndDownloadsLauncherCommand");

            if (command != null)
            {
                command.Execute(UploadsAndDownloads.Model.UploadDownloadWorkingMode.DownloadFoePal);
            }
        }

        public void DownloadFrmUsbCommandExec()
        {
            ICommand command = Controller.Command.CommandRepository.Instance.GetCommand("UploadsAndDownloadsLauncherCommand");

            if (command != null)
            {
                command.Execute(UploadsAndDownloads.Model.UploadDownloadWorkingMode.DownloadDriveFirmwareGold);
            }
        }

        public void DownloadFrmFoeCommandExec()
        {
            ICommand command = Controller.Command.CommandRepository.Instance.GetCommand("UploadsAndDownloadsLauncherCommand");

            if (command != null)
            {
                command.Execute(UploadsAndDownloads.Model.UploadDownloadWorkingMode.DownloadFoeFirmware);
            }
        }

        // SIMPLIQ 
        public void UploadPersonalityIQCommandExec()
        {
            ICommand command = Controller.Command.CommandRepository.Instance.GetCommand("UploadsAndDownloadsLauncherCommand");

            if (command != null)
            {
                command.Execute(UploadsAndDownloads.Model.UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq);
            }
        }

        public void DownloadFirmwareIQCommandExec()
        {
            ICommand command = Controller.Command.CommandRepository.Instance.GetCommand("UploadsAndDownloadsLauncherCommand");

            if (command != null)
            {
                command.Execute(UploadsAndDownloads.Model.UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq);
            }
        }
       #region WFD

        private void WfdConfigureCommandExec()
        {
            // Workspace-files commands use a separate launcher key but still pass values from the
            // same UploadDownloadWorkingMode enum.
            ICommand command = Controller.Command.CommandRepository.Instance.GetCommand("WorkspaceFilesDownloadLauncherCommand");

            if (command != null)
            {
                command.Execute(UploadsAndDownloads.Model.UploadDownloadWorkingMode.WorkspaceFilesDownloadConfigure);
            }
        }

        private void WfdExportCommandExec()
        {
            ICommand command = Controller.Command.CommandRepository.Instance.GetCommand("WorkspaceFilesDownloadLauncherCommand");

            if (command != null)
            {
                command.Execute(UploadsAndDownloads.Model.UploadDownloadWorkingMode.WorkspaceFilesDownloadExport);
            }
        }

        private void WfdImportCommandExec()
        {
            ICommand command = Controller.Command.CommandRepository.Instance.GetCommand("WorkspaceFilesDownloadLauncherCommand");

            if (command != null)
            {
                command.Execute(UploadsAndDownloads.Model.UploadDownloadWorkingMode.WorkspaceFilesDownloadImport);
            }
        }

        private void WfdDownloadCommandExec()
        {
            ICommand command = Controller.Command.CommandRepository.Instance.GetCommand("WorkspaceFilesDownloadLauncherCommand");

            if (command != null)
            {
                command.Execute(UploadsAndDownloads.Model.UploadDownloadWorkingMode.WorkspaceFilesDownloadDownload);
            }
        }
    #endregion
        
                #endregion
        #region CanExec

        #region Members

        /// <summary>
        /// Cached enablement flags, written only by the visibility helpers below and read by the
        /// CanExec methods; the two DD fields back the public dropdown properties.
        /// </summary>
        private bool _canExecUploadUserFileCommand;
        private bool _canExecDownloadUserFileCommand;
        private bool _canExecDownloadFirmwareCommand;
        private bool _canExecUploadPersonalityCommand;
        private bool _canExecDownloadPALDDCommand;
        private bool _canExecDownloadPALUsbCommand;
        private bool _canExecDownloadPALFoeCommand;
        private bool _canExecDownloadFirmwareDDCommand;
        private bool _canExecDownloadFrmUsbCommand;
        private bool _canExecDownloadFrmFoeCommand;

        private bool _canExecUploadPersonalityIQCommand;
        private bool _canExecDownloadFirmwareIQCommand;
        #endregion

        #region Methods

        //GMAS
        public bool UploadUserFileCommandCanExec()
        {
            // Returns the cached flag; no device query happens at call time.
            return _canExecUploadUserFileCommand;
        }
        public bool DownloadUserFileCommandCanExec()
        {
            return _canExecDownloadUserFileCommand;
        }
        public bool DownloadFirmwareCommandCanExec()
        {
            return _canExecDownloadFirmwareCommand;
        }
        public bool UploadPersonalityCommandCanExec()
        {
            return _canExecUploadPersonalityCommand;
        }

        // GOLD
        public bool DownloadPALUsbCommandCanExec()
        {
            return _canExecDownloadPALUsbCommand;
        }
        public bool DownloadPALFoeCommandCanExec()
        {
            return _canExecDownloadPALFoeCommand;
        }
        public bool DownloadFrmUsbCommandCanExec()
        {
            return _canExecDownloadFrmUsbCommand;
        }
        public bool DownloadFrmFoeCommandCanExec()
        {
            return _canExecDownloadFrmFoeCommand;
        }

        // SIMPLIQ 
        public bool UploadPersonalityIQCommandCanExec()
        {
            return _canExecUploadPersonalityIQCommand;
        }
        public bool DownloadFirmwareIQCommandCanExec()
        {
            return _canExecDownloadFirmwareIQCommand;
        }

        #endregion

        #region Visibility Methods

        /// <summary>
        /// The user-file and firmware flags ignore toEnable and come from the live GMAS query, so
        /// USB and EtherCAT events both leave them matching the current connection. The FoE flags
        /// change only when enableEtherCAT is true. Example: NoGmasEtherCATConnected passes (false,
        /// true); with a USB GMAS still attached the user-file flags stay true, both FoE flags
        /// become false, and the dropdowns are recomputed.
        /// </summary>
        private void GmasCanExec(bool toEnable, bool enableEtherCAT)
        {
            bool enable = buttonsVisibility.AtLeastOneGmasConnected();
            _canExecUploadUserFileCommand = enable;
            _canExecDownloadUserFileCommand = enable;
            _canExecDownloadFirmwareCommand = enable;

            if (enableEtherCAT)
            {
                _canExecDownloadFrmFoeCommand = toEnable;
                _canExecDownloadPALFoeCommand = toEnable;
                // The FoE flags feed the dropdown properties, so those must be refreshed here;
                // USB-only events skip this because they leave the FoE flags untouched.
                CheckdrpdownbtnsVisibility();
            }
        }

        private void CheckIfWeCanUploadPersonality()
        {
            // Personality upload is allowed when any of the three device families is present, and
            // the result does not depend on which event triggered the call.
            _canExecUploadPersonalityCommand = buttonsVisibility.AtLeastOneDGoldHostConnected() || buttonsVisibility.AtLeastOneGoldConnected() || buttonsVisibility.AtLeastOnePlatDriveConnected();
        }

        private void CheckGoldFWButtonVisibility()
        {
            // USB firmware download accepts Gold or Plat drives, while USB PAL download needs a
            // Gold drive; with only a Plat drive attached, the firmware flag is true and the PAL
            // flag false.
            _canExecDownloadFrmUsbCommand = buttonsVisibility.AtLeastOneGoldConnected() || buttonsVisibility.AtLeastOnePlatDriveConnected();

            _canExecDownloadPALUsbCommand = buttonsVisibility.AtLeastOneGoldConnected();


            // Keeps the dropdown properties in step with the USB flags just written.
            CheckdrpdownbtnsVisibility();
        }

        private void CheckdrpdownbtnsVisibility()
        {
            // Each dropdown is enabled if either of its routes is; assigning through the
            // properties raises PropertyChanged, which writing the private fields does not.
            CanExecDownloadFirmwareDDCommand = _canExecDownloadFrmUsbCommand || _canExecDownloadFrmFoeCommand;
            CanExecDownloadPALDDCommand = _canExecDownloadPALUsbCommand || _canExecDownloadPALFoeCommand;
        }

        private void SimpliqHostPanelvisibility(bool toEnable)
        {
            // && binds tighter than ||, so the flag is set when enabling, or when disabling while
            // no Simpliq drive remains. A host disconnect with a Simpliq drive still attached
            // leaves the flag true, because the drive side also allows personality upload.
            if (!toEnable && !buttonsVisibility.AtLeastOneSimpliqConnected() || toEnable)
            {

                _canExecUploadPersonalityIQCommand = toEnable;
            }
        }

        private void SimpliqPanelvisibility(bool toEnable)
        {
            // Firmware download follows the drive event directly, with no check of the host side.
            _canExecDownloadFirmwareIQCommand = toEnable;

            // Mirrors the host helper: a drive disconnect clears personality upload only when no
            // Simpliq host is connected, so the flag stays true while either side is present.
            if (!toEnable && !buttonsVisibility.AtLeastOneSimpliqHostConnected() || toEnable)
            {

                _canExecUploadPersonalityIQCommand = toEnable;
            }
        }


        #endregion
        #endregion
        #endregion

        #region On Visibility Changes

        /// <summary>
        /// Routes each event type to the helper that owns the affected flags; an event type with no
        /// case label falls through the switch and changes nothing.
        /// </summary>
        private void OnButtonsVisibilityChange(object sender, ButtonsVisibilityEventArgs args)
        {
            switch (args.visibilityEventType)
            {
                #region USB

                case ButtonsVisibilityEventType.AtLeastOneGmasConnected:
                    {
                        GmasCanExec(true, false);
                        break;
                    }
                case ButtonsVisibilityEventType.NoGmasConnected:
                    {
                        GmasCanExec(false, false);
                        break;
                    }
#endregion
                #region FOE

                case ButtonsVisibilityEventType.AtLeastOneGmasEtherCATConnected:
                    {
                        GmasCanExec(true, true);
                        break;
                    }
                case ButtonsVisibilityEventType.NoGmasEtherCATConnected:
                    {
                        GmasCanExec(false, true);

                        break;
                    }
#endregion
                #region GOLD

                // Stacked case labels share one block, so NG and Gold host events both recompute
                // personality upload and the Gold USB flags from live queries rather than from the
                // event itself.
                case ButtonsVisibilityEventType.AtLeastOneNGConnected:
                case ButtonsVisibilityEventType.NoNGConnected:
                   
                case ButtonsVisibilityEventType.AtLeastOneGoldHostConnected:
                case ButtonsVisibilityEventType.NoGoldHostConnected:
                    {
                        CheckIfWeCanUploadPersonality();
                        CheckGoldFWButtonVisibility();
                        break;
                    }
#endregion
                #region SimpliqHost

                case ButtonsVisibilityEventType.AtLeastOneSimpliqHostConnected:
                    {
                        SimpliqHostPanelvisibility(true);
                        break;
                    }
                case ButtonsVisibilityEventType.NoSimpliqHostConnected:
                    {
                        SimpliqHostPanelvisibility(false);

                        break;
                    }
#endregion
                #region Drive

                // Plat events refresh only the personality flag; the USB firmware flag, which also
                // reads the Plat query, is recomputed when an NG or Gold host event arrives.
                case ButtonsVisibilityEventType.AtLeastOnePlatConnected:
                case ButtonsVisibilityEventType.NoPlatConnected:             

                    {
                        CheckIfWeCanUploadPersonality();
                        break;
                    }

                case ButtonsVisibilityEventType.AtLeastOneSimpliqConnected:
                    {
                        SimpliqPanelvisibility(true);
                       break;
                    }
                case ButtonsVisibilityEventType.NoSimpliqConnected:
                    {
                        SimpliqPanelvisibility(false);
                        break;
                    }
                #endregion
                #region Nothing to do
                // These per-transport events are matched explicitly but change no flag.
                case ButtonsVisibilityEventType.SimpliqConnectedUsb:
                case ButtonsVisibilityEventType.SimpliqDisconnectedUsb:
                case ButtonsVisibilityEventType.GoldConnectedEcat:
                case ButtonsVisibilityEventType.GoldDisconnectedEcat:
                    {
                        break;
                    }
#endregion
            }
        }

        #endregion

        #region IRibbonViewModelBase

        public override string HelpKey
        {
            // Fixed key for this tab's help topic, returned whatever the connection state.
            get { return "EASII_Infrastructure_Ribbon_UploadAndDownloadTab"; }
        }

        #endregion
    }
}
