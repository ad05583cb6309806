/*
 * Opens an upload or download dialog for the working mode passed as the command parameter. Execute
 * gets the connected workspace targets that fit the mode. If none fit, it shows an error and
 * stops. Otherwise GetInnerControl builds a matching control, view model and model. The targets
 * and the workspace's selected target are put on the model, and the dialog is shown modally over
 * the main window at no more than 90% of the screen. After the dialog closes, its collections are
 * cleared and its data contexts are detached.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Controls.Model;
using SyreLio.Core.UI;
using SyreLio.Core.UI.WPF.UploadTxtParametersFilterControl;
using SyreLio.ErrorProcessing;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.UploadsAndDownloads.View;
using SyreLio.UploadsAndDownloads.ViewModel;
using SyreLio.Target.Model;
using DraleLix.Common.EASComponents;
using DraleLix.Common.EASComponents.Personality;
using System.Windows;
using SyreLio.Core.Base.Collections;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Main.Model;

namespace SyreLio.Workspace.Command
{
    public class UploadsAndDownloadsLauncherCommand : ICommand
    {
        #region Private members

        /// <summary>
        /// One logger shared by every instance; Execute uses it when the parameter is not a working
        /// mode.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(UploadsAndDownloadsLauncherCommand));

        #endregion Private members

        #region Public methods

        /// <summary>
        /// The command does not check the parameter here, so it is always enabled; a bad parameter
        /// is only caught inside Execute.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        #endregion Public methods

        #region Public methods

        public void Execute(object parameter)
        {

            // The "as" cast to a nullable enum gives null both for a null parameter and for any
            // boxed value that is not an UploadDownloadWorkingMode, so one HasValue check covers
            // both cases.
            var uploadDownloadWorkingMode = parameter as UploadDownloadWorkingMode?;

            if (!uploadDownloadWorkingMode.HasValue)
            {
                log.Fatal("Command parameter is not in UploadDownloadWorkingMode ENUM");
                return;
            }

            var mode = uploadDownloadWorkingMode.Value;
            // Filters the workspace targets by the mode's device types and, for some modes, by
            // communication type; the dialog is only built if at least one target matches.
            var availableTargets = GetTargetsCollection(mode);

            if (availableTargets.Count == 0)
            {
                // Only DownloadGmasUserFile has a name here, so the message gets " Maestro" with a
                // leading space; for any other mode the null is passed unchanged as the only
                // message argument.
                string targetType = GetTargetType(mode);
                if (!string.IsNullOrEmpty(targetType))
                {
                    targetType = " " + targetType;
                }
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, false, "deviceNotExist", new string[] { targetType });
                return;
            }

            UpDownloadModelBase model;
            UpDownloadViewModelBase viewModel;
            // The switch in GetInnerControl sets both out parameters and returns the control, so
            // the three always belong to the same mode.
            UserControl control = GetInnerControl(mode, out viewModel, out model);

            UpDownloadContainerDialog dialog = new UpDownloadContainerDialog(control);
            // ToList hands the model a List built from the filtered collection rather than the
            // TargetModelsCollection itself.
            model.AvailableTargets = availableTargets.ToList();
            // The selected target comes from the main tool of the current activity's toolset, so
            // the dialog can start on the target the workspace already points at.
            model.WorkspaceSelectedTarget = MainModel.Instance.CurrentActivity.CurrentToolset.MainTool.SelectedTarget;
            // The model is attached to the view model before the view model becomes the dialog's
            // DataContext, so bindings see a filled model when they first resolve.
            viewModel.Model = model;
            dialog.DataContext = viewModel;

            // Setting the owner to the main window's handle keeps the dialog above the main
            // window; it has to happen before ShowDialog.
            IntPtr owner = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            new WindowInteropHelper(dialog).Owner = owner;
            // The size cap is 90% of the screen holding the dialog, e.g. a 1920x1080 screen gives
            // MaxWidth 1728 and MaxHeight 972.
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle((new WindowInteropHelper(dialog)).Handle);
            dialog.MaxHeight = (0.9) * screen.Bounds.Height;
            dialog.MaxWidth = (0.9) * screen.Bounds.Width;

            // ShowDialog blocks until the user closes the dialog; only then does the cleanup below
            // run.
            dialog.ShowDialog();
            dialog.Close();

            //Clean the dialog resources
            model.TargetsData.Clear();
            // Clearing the target lists and setting both DataContexts to null detaches the model
            // and view model from the closed dialog and its control.
            viewModel.Targets.Clear();
            control.DataContext = null;
            dialog.DataContext = null;
            model = null;
            control = null;
            viewModel = null;
            dialog = null;

        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Maps each mode to a filtered set of connected targets; a mode not listed returns null
        /// instead of an empty collection.
        /// </summary>
        private TargetModelsCollection GetTargetsCollection(UploadDownloadWorkingMode uploadDownloadWorkingMode)
        {
            switch (uploadDownloadWorkingMode)
            {
                case UploadDownloadWorkingMode.DownloadGmasUserFile:
                case UploadDownloadWorkingMode.DownloadGmasParameters:
                case UploadDownloadWorkingMode.DownloadGmasFirmware:
                case UploadDownloadWorkingMode.UploadGmasParameters:
                case UploadDownloadWorkingMode.UploadGmasUserFile:
                    // GMAS modes accept four target types, the CAN and PMAS variants included,
                    // with no check on communication type.
                    return GetTargetsCollectionByType(TargetType.GMAS, TargetType.GMASCAN, TargetType.PMAS, TargetType.PMASCAN);
                case UploadDownloadWorkingMode.DownloadDrivePal:
                    // Drive PAL download needs a Gold drive type and one of four single-peer or
                    // single-gateway links, USB included.
                    var targes = new TargetType[] { TargetType.DriveNG, TargetType.DriveNGGMASHost };
                    var commTypes = new SenderTypes[] { SenderTypes.SerialSinglePeer, SenderTypes.IPSingleGw, SenderTypes.IPSinglePeer, SenderTypes.USBSinglePeer };
                    return GetTargetsCollectionByCommType(targes, commTypes);
                case UploadDownloadWorkingMode.DownloadDriveFirmwareGold:
                    return GetTargetsDownloadDriveFirmwareGoldAndPlatinum();
                case UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq:
                    // Reuses the commTypes variable from the case above; SimpleIQ firmware allows
                    // only three link types, none of them USB.
                    commTypes = new SenderTypes[] { SenderTypes.IPSingleGw, SenderTypes.SerialSinglePeer, SenderTypes.IPSinglePeer };
                    return GetTargetsCollectionByCommType(new TargetType[] { TargetType.DriveSimpleIQ, TargetType.DriveSimpleIQGMASHost }, commTypes);
                case UploadDownloadWorkingMode.DownloadFoeFirmware:
                case UploadDownloadWorkingMode.DownloadFoePal:
                    // Both FoE modes use the EtherCAT Maestro parents and their qualifying network
                    // drives, not a plain type filter.
                    return GetDriveGoldNetworkAndGmasParentTargetsCollection();
                case UploadDownloadWorkingMode.DowloadDriveParametersTextualGold:
                case UploadDownloadWorkingMode.DowloadDriveParametersBinaryGold:
                case UploadDownloadWorkingMode.UploadDriveParametersTextualGold:
                case UploadDownloadWorkingMode.UploadDriveParametersBinaryGold:
                case UploadDownloadWorkingMode.UploadDrivePersonalityGold:
                    // Gold parameter and personality modes filter on type only, so any link type
                    // is accepted.
                    return GetTargetsCollectionByType(TargetType.DriveNG, TargetType.DriveNGGMASHost);
                case UploadDownloadWorkingMode.DowloadDriveParametersTextualSimpliq:
                case UploadDownloadWorkingMode.DowloadDriveParametersBinarySmpliq:
                case UploadDownloadWorkingMode.UploadDriveParametersTextualSimpliq:
                case UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq:
                case UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq:
                    return GetTargetsCollectionByType(TargetType.DriveSimpleIQ, TargetType.DriveSimpleIQGMASHost);
                default: return null;
            }
        }

        /// <summary>
        /// Takes connected targets that pass either test. The first is a Gold drive type on one of
        /// four link types. The second is a SingleAxisTargetModel whose device type is
        /// DotNet_PlatinumMaestro over USBSinglePeer. For example, a connected Platinum single-axis
        /// target on IPSinglePeer is left out, and the same target on USBSinglePeer is added.
        /// </summary>
        private TargetModelsCollection GetTargetsDownloadDriveFirmwareGoldAndPlatinum()
        {
            var types = new TargetType[] { TargetType.DriveNG, TargetType.DriveNGGMASHost };
            var commTypes = new SenderTypes[] { SenderTypes.SerialSinglePeer, SenderTypes.IPSingleGw, SenderTypes.IPSinglePeer, SenderTypes.USBSinglePeer };
            var runtimeTargetModels = new TargetModelsCollection();
            var targets = MainModel.Instance.Workspace.Targets;
            foreach (TargetModel target in targets)
            {
                if (target.Connected)
                {
                    // A target that matches the Gold types and links is added here; only a target
                    // that fails this test goes on to the Platinum check.
                    if (types.Contains(target.TargetType) && commTypes.Contains(target.CommunicationInfo.Type))
                    {
                        runtimeTargetModels.Add(target);
                    }
                    else
                    {
                        var singleAxisTargetModel = target as SingleAxisTargetModel;
                        if (singleAxisTargetModel != null && PersonalityUtils.GetTargetDeviceType(singleAxisTargetModel) == DeviceType.DotNet_PlatinumMaestro && target.CommunicationInfo.Type == SenderTypes.USBSinglePeer)
                        {
                            runtimeTargetModels.Add(target);
                        }
                    }
                }
            }


            return runtimeTargetModels;
        }

        /// <summary>
        /// Keeps connected targets whose type is one of the given types, in workspace order; an
        /// empty types array gives an empty collection.
        /// </summary>
        private TargetModelsCollection GetTargetsCollectionByType(params TargetType[] types)
        {
            TargetModelsCollection runtimetargetModels;
            TargetModelsCollection targets = MainModel.Instance.Workspace.Targets;
            runtimetargetModels = new TargetModelsCollection();
            foreach (TargetModel target in targets)
            {
                if ((target.Connected) && (types.Contains(target.TargetType)))
                {
                    runtimetargetModels.Add(target);
                }
            }
            return runtimetargetModels;
        }

        /// <summary>
        /// Like GetTargetsCollectionByType, but a target must also match one of the given
        /// communication types.
        /// </summary>
        private TargetModelsCollection GetTargetsCollectionByCommType(TargetType[] targetTypes, SenderTypes[] commTypes)
        {
            var runtimetargetModels = new TargetModelsCollection();
            var targets = MainModel.Instance.Workspace.Targets;
            foreach (TargetModel target in targets)
            {
                if ((target.Connected) && (targetTypes.Contains(target.TargetType)) && commTypes.Contains(target.CommunicationInfo.Type) )
                {
                    runtimetargetModels.Add(target);
                }
            }
            return runtimetargetModels;
        }

        /// <summary>
        /// Get all the connected ethercat maestro targets that have children,
        /// together with their children that are Gallerex drives on the GMAS network
        /// and whose NNC is not slave
        /// </summary>
        /// <returns></returns>
        private TargetModelsCollection GetDriveGoldNetworkAndGmasParentTargetsCollection()
        {

            TargetModelsCollection runtimetargetModels;
            TargetModelsCollection targets = MainModel.Instance.Workspace.Targets;
            runtimetargetModels = new TargetModelsCollection();

            
            foreach (TargetModel target in targets)
            {

                // only an ethercat maestro is checked
                if (!target.IsEthercatMaestro())
                {
                    continue;
                }

                // only connected targets
                if (!target.Connected)
                {
                    continue;
                }

                // Get all the childs of the current maestro target
                TargetModelsCollection children = new TargetModelsCollection();
                // The children are found by the maestro's name and written into the new collection
                // passed by ref.
                MainModel.Instance.Workspace.Targets.GetMaestroChildren(target.Name, ref children);

                // If it has no childs continue to the next target
                if (children.Count == 0)
                {
                    continue;
                }

                // the current target is the target itself
                runtimetargetModels.Add(target);

                // Add the children that are Gallerex drives on the GMAS network
                foreach (TargetModel child in children)
                {
                    // Only GMAS-network Gold drives are kept, and a drive whose Nnc is External is
                    // skipped.
                    if (child.TargetType != TargetType.DriveNGGMASNetwork || child.Parameters.Nnc == NNC.External)
                    {
                        continue;
                    }

                    // The type check above is not enough: the child must also be a
                    // GMASNetworkTargetModel flagged as a Gallerex drive. Each kept child is added
                    // right after its parent.
                    var gmasTarget = child as GMASNetworkTargetModel;
                    if (gmasTarget == null || !gmasTarget.IsGallerexDrive)
                    {
                        continue;
                    }

                    runtimetargetModels.Add(child);

                }


            }
            return runtimetargetModels;
        }

        /// <summary>
        /// Gives the device name used in the "no device" message; every mode but
        /// DownloadGmasUserFile returns null, so the message has no name.
        /// </summary>
        private string GetTargetType(UploadDownloadWorkingMode uploadDownloadWorkingMode)
        {
            switch (uploadDownloadWorkingMode)
            {
                case UploadDownloadWorkingMode.DownloadGmasUserFile:
                    return "Maestro";
                default: return null;

            }
        }

        /// <summary>
        /// Picks the control, view model and model for the mode; the default case sets all three to
        /// null.
        /// </summary>
        private UserControl GetInnerControl(UploadDownloadWorkingMode uploadDownloadWorkingMode, out UpDownloadViewModelBase viewModel, out UpDownloadModelBase model)
        {
            switch (uploadDownloadWorkingMode)
            {
                case UploadDownloadWorkingMode.DownloadGmasUserFile:
                case UploadDownloadWorkingMode.UploadGmasParameters:
                case UploadDownloadWorkingMode.DownloadGmasParameters:
                case UploadDownloadWorkingMode.UploadDrivePersonalityGold:
                case UploadDownloadWorkingMode.UploadDrivePersonalitySimpliq:

                    // These five modes share the base model and the single-action view and view
                    // model.
                    model = new UpDownloadModelBase(uploadDownloadWorkingMode);
                    viewModel = new SingleActionViewModel();
                    return new SingleActionControl();

                case UploadDownloadWorkingMode.DownloadGmasFirmware:
                case UploadDownloadWorkingMode.DownloadDriveFirmwareGold:
                case UploadDownloadWorkingMode.DownloadDriveFirmwareSimpliq:

                    // Firmware downloads for GMAS, Gold and SimpleIQ share the multi-action view
                    // with the base model.
                    model = new UpDownloadModelBase(uploadDownloadWorkingMode);
                    viewModel = new MultiActionViewModel();
                    return new MultiActionControl();

                case UploadDownloadWorkingMode.UploadGmasUserFile:

                    model = new UpDownloadModelBase(uploadDownloadWorkingMode);
                    viewModel = new SingleActionUploadGmasUserFileViewModel();
                    return new UploadGmasUserFileControl();

                case UploadDownloadWorkingMode.DownloadFoeFirmware:
                case UploadDownloadWorkingMode.DownloadFoePal:

                    // FoE modes need the FoE-specific model, paired with the FoE view and view
                    // model.
                    model = new UpDownloadFoeModel(uploadDownloadWorkingMode);
                    viewModel = new FoeActionViewModel();
                    return new FoeActionControl();

                case UploadDownloadWorkingMode.DownloadDrivePal:

                    // PAL download uses its own model, view model and control, all named for USB.
                    model = new UpDownloadPalUsbModel(uploadDownloadWorkingMode);
                    viewModel = new MultiActionDownloadPalUsbViewModel();
                    return new DownloadDrivePalUsbControl();

                case UploadDownloadWorkingMode.UploadDriveParametersTextualSimpliq:

                    model = new UpDownloadModelBase(uploadDownloadWorkingMode);
                    // The filter control is built from the view model's filtersViewModel, so the
                    // view model has to exist before the control; only the device type differs
                    // from the Gold case below.
                    viewModel = new SingleActionUploadParametersTxtViewModel(DeviceType.SimpleIQ);
                    var singleActionViewModel = viewModel as SingleActionUploadParametersTxtViewModel;
                    UploadTxtParametersFilterControl tempFiltersControl2 = new UploadTxtParametersFilterControl(singleActionViewModel.filtersViewModel);
                    return new SingleActionUploadParametersTxtControl(tempFiltersControl2);

                case UploadDownloadWorkingMode.UploadDriveParametersTextualGold:

                    model = new UpDownloadModelBase(uploadDownloadWorkingMode);
                    viewModel = new SingleActionUploadParametersTxtViewModel(DeviceType.Gold);
                    var singleActionViewModel1 = viewModel as SingleActionUploadParametersTxtViewModel;
                    UploadTxtParametersFilterControl tempFiltersControl1 = new UploadTxtParametersFilterControl(singleActionViewModel1.filtersViewModel);
                    return new SingleActionUploadParametersTxtControl(tempFiltersControl1);

                case UploadDownloadWorkingMode.UploadDriveParametersBinaryGold:
                case UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq:

                    model = new UpDownloadModelBase(uploadDownloadWorkingMode);
                    // Both binary-upload modes build the view model with
                    // DeviceType.DotNet_GMAS_Maestro, whether the mode is Gold or Simpliq.
                    viewModel = new SingleActionUploadParametersViewModel(DeviceType.DotNet_GMAS_Maestro);
                    return new SingleActionUploadParametersBinControl();

                case UploadDownloadWorkingMode.DowloadDriveParametersBinaryGold:
                case UploadDownloadWorkingMode.DowloadDriveParametersBinarySmpliq:

                    model = new UpDownloadModelBase(uploadDownloadWorkingMode);
                    viewModel = new MultiActionDownloadParametersViewModel();
                    return new MultiActionDownloadBinParametersControl();

                case UploadDownloadWorkingMode.DowloadDriveParametersTextualGold:
                case UploadDownloadWorkingMode.DowloadDriveParametersTextualSimpliq:

                    // Text parameter downloads use their own model type; binary downloads use the
                    // base model.
                    model = new UpDownloadDwonloadTxtParametersModel(uploadDownloadWorkingMode);
                    viewModel = new MultiActionDownloadTxtParametersViewModel();
                    return new MultiActionDownloadTxtParametersControl();
                   
                default:
                    model = null;
                    viewModel = null;
                    return null;

            }

        }

        #endregion Private methods
    }
}
