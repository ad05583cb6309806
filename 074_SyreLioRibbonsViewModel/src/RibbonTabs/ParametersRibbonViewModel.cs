/*
 * Launches parameter upload and download operations from the Parameters ribbon tab. Each of four
 * commands fetches a launcher or dialog command by name from CommandRepository and passes it an
 * UploadDownloadWorkingMode chosen from the button pressed. Four private flags decide whether each
 * command can execute. They are kept in step with two sources: connection events from the shared
 * ButtonsVisibility instance, and toolset changes of the current activity, followed through
 * MainModel's ActivityChanged. While the current toolset's main tool is the EtherCAT configuration
 * tool, every flag is forced to false and connection events are ignored. Leaving that toolset
 * recomputes all flags from the live connection queries.
 */
namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    using System.Windows;
    using System.Windows.Input;
    using GalaSoft.MvvmLight.Command;
    using SyreLio.Activity.Model;
    using SyreLio.Activity.Model.Toolset;
    using SyreLio.Controller.Command;
    using SyreLio.Main.Model;
    using SyreLio.Workspace.Model;
    using SyreLio.UploadsAndDownloads.Model;
    using SyreLio.EtherCATConfig.Model;
    using SyreLio.Ribbons.Core.ViewModel;

	/// <summary>
	/// View model for the Parameters ribbon tab.
	/// </summary>
	public class ParametersRibbonViewModel : RibbonViewModelBase
	{
        /// <summary>
        /// Disable/Inable event for buttons UploadDownloadParametersFromGMAS
        /// </summary>
        private bool _canExecUploadDownloadParametersFromGMAS = false;

        /// <summary>
        /// Disable/Inable event for buttons UploadDownloadParametersHandling
        /// </summary>
        private bool _canExecUploadDownloadParametersHandling = false;

        /// <summary>
        /// Disable/Inable event for buttons UploadDownloadGoldParametersCommand
        /// </summary>
        private bool _canExecUploadDownloadGoldParameters = false;

        /// <summary>
        /// Disable/Inable event for UploadDownloadSimpleIQParametersCommand
        /// </summary>
        private bool _canExecUploadDownloadSimpleIQParameters = false;

        /// <summary>
        /// A flag indicating whether the current Toolset is EtherCAT configuration.
        /// </summary>
        private bool _isOnEtherCATConfiguration = false;

        /// <summary>
        /// Buttons Visibility Container
        /// </summary>
        private ButtonsVisibility _buttonsVisibility = ButtonsVisibility.Instance;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParametersRibbonViewModel" /> class.
        /// </summary>
        public ParametersRibbonViewModel()
        {
            // Nothing is evaluated at construction, so all four flags stay false until an activity
            // change or a visibility event arrives. This subscription lets the view model follow
            // each new activity's toolset changes.
            MainModel.Instance.ActivityChanged+=Workspace_ActivityChanged;

            // The bool argument comes from the button that was pressed and selects upload (true)
            // or download (false). The Gold and SimpleIQ commands below take an
            // EnumParametersButtons instead, which picks one of four textual or binary variants.
            UploadDownloadParametersFromGMASCommand = new RelayCommand<bool>(UploadDownloadParametersFromGMASExec, UploadDownloadParametersFromGMASCanExec);

            UploadDownloadParametersHandlingCommand = new RelayCommand<bool>(UploadDownLoadParametersHandlingExec, UploadDownLoadParametersHandlingCanExec);

            UploadDownloadGoldParametersCommand = new RelayCommand<EnumParametersButtons>(UploadDownloadGoldParametersExec, UploadDownLoadGoldParametersCanExec);

            UploadDownloadSimpleIQParametersCommand = new RelayCommand<EnumParametersButtons>(UploadDownloadSimpleIQParametersExec, UploadDownLoadSimpleIQParametersCanExec);

            // Per-family visibility events update the flags one family at a time. The full
            // recomputation happens only in RefreshButtonsVisibility.
            _buttonsVisibility.ButtonsVisibilityChange += OnButtonsVisibilityChange;
        }

        #region UploadDownloadParametersFromGMASCommand

        public ICommand UploadDownloadParametersFromGMASCommand { get; set; }

        #endregion UploadDownloadParametersFromGMASCommand

        #region UploadDownloadParametersHandlingCommand

        public ICommand UploadDownloadParametersHandlingCommand { get; set; }

        #endregion UploadDownloadParametersHandlingCommand

        #region UploadDownloadGoldParametersCommand

        public ICommand UploadDownloadGoldParametersCommand { get; set; }

        #endregion UploadDownloadGoldParametersCommand

        #region UploadDownloadSimpleIQParametersCommand

        public ICommand UploadDownloadSimpleIQParametersCommand { get; set; }

        #endregion UploadDownloadSimpleIQParametersCommand

        #region UploadDownloadParametersFromGMASCommand

        /// <summary>
        /// Command to upload download parameters from Gmas
        /// </summary>
        /// <param name="isUpload">true = upload    false = download</param>
        private void UploadDownloadParametersFromGMASExec(bool isUpload)
        {
            // The launcher is looked up by name on every execution. If the repository returns
            // null, the button press does nothing. Upload maps to UploadGmasParameters and
            // download to DownloadGmasParameters.
            ICommand cmd = CommandRepository.Instance.GetCommand("UploadsAndDownloadsLauncherCommand");
            if (cmd != null)
            {
                if (isUpload)
                {
                    cmd.Execute(UploadDownloadWorkingMode.UploadGmasParameters);
                }
                else
                {
                    cmd.Execute(UploadDownloadWorkingMode.DownloadGmasParameters);
                }
            }
        }

        #endregion UploadDownloadParametersFromGMASCommand

        #region UploadDownloadParametersHandlingCommand

        /// <summary>
        /// Command to open the upload or download parameters handling dialog
        /// </summary>
        /// <param name="isUpload">true = upload    false = download</param>
        private void UploadDownLoadParametersHandlingExec(bool isUpload)
        {
            ICommand cmd = null;

            // Upload and download are served by two separately named dialog commands in the
            // repository. A null lookup for either one is silently ignored.
            if(isUpload)
            {
                cmd = CommandRepository.Instance.GetCommand("UploadParametersHandlingDialogCommand");
                
            }
            else
            {
                cmd = CommandRepository.Instance.GetCommand("DownloadParametersHandlingDialogCommand");
            }



            if (cmd != null)
            {
                
                cmd.Execute(UploadDownloadWorkingMode.UploadGmasParameters);
            }
        }

        #endregion UploadDownloadParametersHandlingCommand

        #region UploadDownloadGoldParametersCommand

        /// <summary>
        /// Command to upload or download parameters from Gold product family
        /// </summary>
        /// <param name="param">Specifies which of the upload or download buttons has been pressed</param>
        private void UploadDownloadGoldParametersExec(EnumParametersButtons param)
        {
            ICommand cmd = CommandRepository.Instance.GetCommand("UploadsAndDownloadsLauncherCommand");
            if (cmd != null)
            {
                // Each of the four button values maps to one Gold working mode. Any other
                // EnumParametersButtons value matches no case, and nothing is executed.
                switch (param)
                {
                    case EnumParametersButtons.UploadTextual:
                        cmd.Execute(UploadDownloadWorkingMode.UploadDriveParametersTextualGold);
                        break;
                    case EnumParametersButtons.UploadBinary:
                        cmd.Execute(UploadDownloadWorkingMode.UploadDriveParametersBinaryGold);
                        break;
                    case EnumParametersButtons.DownloadTextual:
                        cmd.Execute(UploadDownloadWorkingMode.DowloadDriveParametersTextualGold);
                        break;
                    case EnumParametersButtons.DownloadBinary:
                        cmd.Execute(UploadDownloadWorkingMode.DowloadDriveParametersBinaryGold);
                        break;
                }
            }
        }

        #endregion UploadDownloadGoldParametersCommand

        #region UploadDownloadSimpleIQParametersCommand

        /// <summary>
        /// Command to upload or download parameters from SimpleIQ product family
        /// </summary>
        /// <param name="param">Specifies which of the upload or download buttons has been pressed</param>
        private void UploadDownloadSimpleIQParametersExec(EnumParametersButtons param)
        {
            ICommand cmd = CommandRepository.Instance.GetCommand("UploadsAndDownloadsLauncherCommand");
            if (cmd != null)
            {
                // Same mapping as the Gold command, but to the SimpleIQ working modes. Values
                // outside the four cases are ignored.
                switch (param)
                {
                    case EnumParametersButtons.UploadTextual:
                        cmd.Execute(UploadDownloadWorkingMode.UploadDriveParametersTextualSimpliq);
                        break;
                    case EnumParametersButtons.UploadBinary:
                        cmd.Execute(UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq);
                        break;
                    case EnumParametersButtons.DownloadTextual:
                        cmd.Execute(UploadDownloadWorkingMode.DowloadDriveParametersTextualSimpliq);
                        break;
                    case EnumParametersButtons.DownloadBinary:
                        cmd.Execute(UploadDownloadWorkingMode.DowloadDriveParametersBinarySmpliq);
                        break;
                }
            }
        }

        #endregion UploadDownloadSimpleIQParametersCommand

        #region CanExecCommands

        /// <summary>
        /// Each can-execute callback ignores its parameter. Upload and download of one command, or
        /// all four textual and binary variants, are therefore enabled or disabled together by a
        /// single flag.
        /// </summary>
        private bool UploadDownloadParametersFromGMASCanExec(bool isUpload)
        {
            return _canExecUploadDownloadParametersFromGMAS;
        }
        private bool UploadDownLoadParametersHandlingCanExec(bool isUpload)
        {
            return _canExecUploadDownloadParametersHandling;
        }

        private bool UploadDownLoadGoldParametersCanExec(EnumParametersButtons param)
        {
            return _canExecUploadDownloadGoldParameters;
        }

        private bool UploadDownLoadSimpleIQParametersCanExec(EnumParametersButtons param)
        {
            return _canExecUploadDownloadSimpleIQParameters;
        }

        #endregion CanExecCommands


        private void Workspace_ActivityChanged(object sender, ActivityChangeEventArgs e)
        {
            // Unsubscribing from the previous activity keeps its toolset changes from updating the
            // flags after it is replaced. When there is no old activity, only the new one is
            // subscribed.
            if (e.OldActivity != null)
            {
                e.OldActivity.CurrentToolsetChangeEvent -= Activity_CurrentToolsetChangeEvent;
            }

            e.NewActivity.CurrentToolsetChangeEvent += Activity_CurrentToolsetChangeEvent;
            // The new activity's current toolset is evaluated at once. Switching activities can
            // change the active toolset without that activity raising a toolset-change event.
            ReplaceToolsetEventSubscribe(e.NewActivity.CurrentToolset);
        }

        /// <summary>
        /// An event handler, updating the state of the command.
        /// </summary>
        /// <param name="oldToolset">The previously selected toolset.</param>
        /// <param name="newToolset">The newly selected toolset.</param>
        void Activity_CurrentToolsetChangeEvent(IToolsetModel oldToolset, IToolsetModel newToolset)
        {
            // Only the new toolset matters; the old one is not used.
            ReplaceToolsetEventSubscribe(newToolset);
        }

        /// <summary>
        /// Updates the EtherCAT configuration flag according to the given toolset.
        /// </summary>
        /// <param name="newToolSet">The toolset selected in the activity.</param>
        private void ReplaceToolsetEventSubscribe(IToolsetModel newToolSet)
        {
            bool oldIsOnEtherCATConfiguration = _isOnEtherCATConfiguration;
            // The flag is true only when the toolset's main tool is an EtherCATConfigToolModel.
            // Any other tool type makes it false.
            _isOnEtherCATConfiguration = newToolSet.MainTool is EtherCATConfigToolModel;
            // Flags are recomputed only on a transition into or out of EtherCAT configuration.
            // Moving between two non-EtherCAT toolsets leaves the flags as the visibility events
            // last set them.
            if(oldIsOnEtherCATConfiguration != _isOnEtherCATConfiguration)
            {
                RefreshButtonsVisibility();
            }
        }

        /// <summary>
        /// Update the ribbon by the current connected ConnectionContext list.
        /// </summary>
        private void RefreshButtonsVisibility()
        {
            // Dispatcher.Invoke runs the block synchronously on the application's dispatcher
            // thread. Order matters here: the Gold and SimpleIQ-host helpers run first, but the
            // two direct assignments after them overwrite the Gold and SimpleIQ flags. The final
            // Gold flag is therefore !_isOnEtherCATConfiguration && (Gold || Gold host). For
            // example, on EtherCAT every flag ends false. Off EtherCAT with only a Gold host
            // connected, the Gold flag ends true.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Gmas
                GmasCanExecCommands(!_isOnEtherCATConfiguration && _buttonsVisibility.AtLeastOneGmasConnected());

                // Gold
                GoldCanExecCommands(!_isOnEtherCATConfiguration && _buttonsVisibility.AtLeastOneGoldConnected());

                // SimpleIQHost
                SimpleIQHostCanExecCommands(!_isOnEtherCATConfiguration && _buttonsVisibility.AtLeastOneSimpliqHostConnected());

                //Gold Host
                _canExecUploadDownloadGoldParameters = !_isOnEtherCATConfiguration &&
                    (_buttonsVisibility.AtLeastOneGoldConnected() || _buttonsVisibility.AtLeastOneDGoldHostConnected());

                // SimpleIQ
                _canExecUploadDownloadSimpleIQParameters = !_isOnEtherCATConfiguration &&
                    (_buttonsVisibility.AtLeastOneSimpliqConnected() || _buttonsVisibility.AtLeastOneSimpliqHostConnected());

                // The handling dialogs are enabled by any connected Gold drive, Gold host, Gmas or
                // SimpleIQ drive. A SimpleIQ host alone does not enable them.
                HandlingCanExecCommands(!_isOnEtherCATConfiguration &&
                    (_buttonsVisibility.AtLeastOneGoldConnected() || 
                     _buttonsVisibility.AtLeastOneDGoldHostConnected() ||
                     _buttonsVisibility.AtLeastOneGmasConnected()|| 
                     _buttonsVisibility.AtLeastOneSimpliqConnected()));
                });
        }

        /// <summary>
        /// An event handler, update the state of the command according to the changes of Buttons Visibility
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">Button Visibility Args.</param>
        private void OnButtonsVisibilityChange(object sender, ButtonsVisibilityEventArgs args)
        {
            // While on EtherCAT configuration, RefreshButtonsVisibility has already set every flag
            // to false, and returning here keeps them false. Connection changes made in the
            // meantime are picked up by the full recomputation that runs when that toolset is
            // left.
            if (_isOnEtherCATConfiguration)
            {
                return;
            }

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Disable/Enable buttons by device family
                switch (args.visibilityEventType)
                {
                    case ButtonsVisibilityEventType.AtLeastOneGmasConnected:
                        GmasCanExecCommands(true);
                        break;
                    case ButtonsVisibilityEventType.NoGmasConnected:
                        GmasCanExecCommands(false);
                        break;
                    // The NG events drive the Gold flag through GoldCanExecCommands.
                    case ButtonsVisibilityEventType.AtLeastOneNGConnected:
                        GoldCanExecCommands(true);
                        break;
                    case ButtonsVisibilityEventType.NoNGConnected:
                        GoldCanExecCommands(false);
                        break;

                    case ButtonsVisibilityEventType.AtLeastOneSimpliqHostConnected:
                        SimpleIQHostCanExecCommands(true);
                        break;
                    case ButtonsVisibilityEventType.NoSimpliqHostConnected:
                        SimpleIQHostCanExecCommands(false);
                        break;
                    // Gold host events share the Gold flag with the Gold drive events. SimpleIQ
                    // drive events share the SimpleIQ flag with the SimpleIQ host events. The
                    // helpers for each pair decide whether a disable may take effect.
                    case ButtonsVisibilityEventType.AtLeastOneGoldHostConnected:
                        GoldHostCanExecCommands(true);
                        break;
                    case ButtonsVisibilityEventType.NoGoldHostConnected:
                        GoldHostCanExecCommands(false);
                        break;
                    case ButtonsVisibilityEventType.AtLeastOneSimpliqConnected:
                        SimpleIQCanExecCommands(true);
                        break;
                    case ButtonsVisibilityEventType.NoSimpliqConnected:
                        SimpleIQCanExecCommands(false);
                        break;

                    default:
                        break;
                }

               // The handling flag is recomputed from the current connection queries after every
               // event, including events that the switch ignores. This keeps it correct whichever
               // family changed.
               HandlingCanExecCommands(_buttonsVisibility.AtLeastOneGoldConnected() ||
                       _buttonsVisibility.AtLeastOneDGoldHostConnected() ||
                       _buttonsVisibility.AtLeastOneGmasConnected() ||
                       _buttonsVisibility.AtLeastOneSimpliqConnected());
            });
        }

        /// <summary>
        /// Gmas has a single source, so its flag is set directly with no cross-check.
        /// </summary>
        private void GmasCanExecCommands(bool toEnable)
        {
            _canExecUploadDownloadParametersFromGMAS = toEnable;
        }

        private void HandlingCanExecCommands(bool toEnable)
        {
            _canExecUploadDownloadParametersHandling = toEnable;
        }


        /// <summary>
        /// The Gold flag is shared by Gold drives and Gold hosts, so enabling always takes effect,
        /// but disabling takes effect only if no Gold host is still connected. For example, a Gold
        /// drive disconnects while a Gold host stays connected: NoNGConnected calls this with
        /// false, AtLeastOneDGoldHostConnected() returns true, and the flag stays true.
        /// </summary>
        private void GoldCanExecCommands(bool toEnable)
        {
            if (!toEnable)
            {
                if(!_buttonsVisibility.AtLeastOneDGoldHostConnected())
                {
                    _canExecUploadDownloadGoldParameters = toEnable;
                }
            }
            else
            {
                _canExecUploadDownloadGoldParameters = toEnable;
            }
        }

        /// <summary>
        /// Mirror of GoldCanExecCommands from the host side. Disabling takes effect only when no
        /// Gold drive is connected, so a remaining Gold drive keeps the shared Gold flag true.
        /// </summary>
        private void GoldHostCanExecCommands(bool toEnable)
        {
            if (!toEnable)
            {
                if (!_buttonsVisibility.AtLeastOneGoldConnected())
                {
                    _canExecUploadDownloadGoldParameters = toEnable;
                }
            }
            else
            {
                _canExecUploadDownloadGoldParameters = toEnable;
            }
        }

        /// <summary>
        /// The SimpleIQ flag is shared with SimpleIQ hosts. A disable is applied only when no
        /// SimpleIQ host is connected, and an enable is always applied.
        /// </summary>
        private void SimpleIQCanExecCommands(bool toEnable)
        {
            if (!toEnable)
            {
                if (!_buttonsVisibility.AtLeastOneSimpliqHostConnected())
                {
                    _canExecUploadDownloadSimpleIQParameters = toEnable;
                }
            }
            else
            {
                _canExecUploadDownloadSimpleIQParameters = toEnable;
            }
        }

        /// <summary>
        /// Mirror of SimpleIQCanExecCommands. Losing the last SimpleIQ host clears the shared
        /// SimpleIQ flag only if no SimpleIQ drive is still connected.
        /// </summary>
        private void SimpleIQHostCanExecCommands(bool toEnable)
        {
            if (!toEnable)
            {
                if (!_buttonsVisibility.AtLeastOneSimpliqConnected())
                {
                    _canExecUploadDownloadSimpleIQParameters = toEnable;
                }
            }
            else
            {
                _canExecUploadDownloadSimpleIQParameters = toEnable;
            }
        }

        /// <summary>
        /// Gets the key which matches the help key in the matching help topics xml.
        /// </summary>
        public override string HelpKey
        {
            // A constant key that is the same for every instance, so help lookup does not depend
            // on which devices are connected or which toolset is active.
            get { return "EASII_Infrastructure_Ribbon_CoreTabs"; }
        }
    }
}
