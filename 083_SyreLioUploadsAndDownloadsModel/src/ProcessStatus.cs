/*
 * Tracks the state of one upload or download run against a target (stage, progress, note and last
 * error) and reports each change to bindings through PropertyChanged. Assigning Target also caches
 * the drive connection when the target is a single-axis model using SingleAxisCommunication. The
 * hardware type text and the PAL members are derived on each read from the concrete types of
 * Target and Model. The PAL members give null, a default pair or true until Model is set to a PAL
 * USB or FoE model. UpsatePalList clears the stored PAL selection and raises notifications so
 * bindings fetch the recomputed values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using SyreLio.Communication.Drive;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Drive.EASComponents;
using SyreLio.UploadsAndDownloads.Model.Properties;
namespace SyreLio.UploadsAndDownloads.Model
{
    public class ProcessStatus : INotifyPropertyChanged
    {
        private TargetModel target;
        public TargetModel Target
        {
            get { return target; }
            set
            {
                target = value;
                // driveConnection is only overwritten when both type tests pass, so assigning any
                // other target leaves the connection cached from an earlier target.
                if (target is SingleAxisTargetModel && (target as SingleAxisTargetModel).Communication is SingleAxisCommunication)
                {
                    driveConnection = ((SingleAxisCommunication)(target as SingleAxisTargetModel).Communication).DriveConnection;
                }
                NotifyPropertyChanged("Target");
            }
        }

        private int progress;
        public int Progress
        {
            get { return progress; }
            set
            {
                progress = value;
                NotifyPropertyChanged("Progress");

            }
        }

        private bool isProgressIndeterminate;
        public bool IsProgressIndeterminate
        {
            get { 
                
                return isProgressIndeterminate; 
            }
            set
            {
                isProgressIndeterminate = value;
                NotifyPropertyChanged("IsProgressIndeterminate");
            }
        }

        private string note;
        public string Note
        {
            get { 
                
                return note; 
            }
            set
            {
                note = value;
                NotifyPropertyChanged("Note");
            }
        }

        private ProcessStage processStage;
        public ProcessStage ProcessStage
        {
            get { return processStage; }
            set
            {
                processStage = value;
                // Going to Idle also switches indeterminate progress off; that notification is
                // raised before the one for ProcessStage.
                if (processStage == ProcessStage.Idle) IsProgressIndeterminate = false;
                NotifyPropertyChanged("ProcessStage");
            }
        }

        private DeviceErrorMessage lastError;
        public DeviceErrorMessage LastError
        {
            get { return lastError; }
            private set
            {
                // Clearing an error that is already null raises nothing, while any other
                // assignment notifies, even when the same non-null message is assigned again.
                if ((lastError == null) && (value == null)) return;
                lastError = value;
                NotifyPropertyChanged("LastError");
            }
        }

        /// <summary>
        /// Visible across the assembly, so other classes in it can read the connection cached by
        /// the Target setter.
        /// </summary>
        internal IDriveCommunication driveConnection;

        /// <summary>
        /// The one-argument overload also clears LastError, so a plain note never shows a stale
        /// error; Note is notified before LastError.
        /// </summary>
        public void SetNote(string note)
        {
            Note = note;
            LastError = null;
        }
        public void SetNote(string note, DeviceErrorMessage lastError)
        {
            Note = note;
            LastError = lastError;
        }

        public UpDownloadModelBase Model { get; set; }

        /// <summary>
        /// Single-axis targets supply NGDriveType, GMAS network targets supply HardwareType, and
        /// any other or null target gives the undefined text. For example, GCON_C maps to
        /// HardwareType_GCONC, and a value outside the four listed cases falls to the default
        /// branch.
        /// </summary>
        public string DisplayHardwareType
        {
            get
            {
                HardwareType hardwareType;
                if (this.Target is SingleAxisTargetModel)
                {
                    hardwareType = (this.Target as SingleAxisTargetModel).NGDriveType;
                }
                else if (this.Target is GMASNetworkTargetModel)
                {
                    hardwareType = (this.Target as GMASNetworkTargetModel).HardwareType;
                }
                else
                {
                    return Resources.HardwareType_Undef;
                }


                switch (hardwareType)
                {
                    case HardwareType.SCORE:
                        return Resources.HardwareType_SCORE;
                    case HardwareType.GCON_A:
                        return Resources.HardwareType_GCONA;
                    case HardwareType.GCON_C:
                        return Resources.HardwareType_GCONC;
                    case HardwareType.GCON_E:
                        return Resources.HardwareType_GCONE;
                    default:
                        return Resources.HardwareType_Undef;
                }
            }
        }

        #region Update PAL

        /// <summary>
        /// Gives null unless Model is an UpDownloadPalUsbModel and the target is single-axis with
        /// one of the four listed drive types; otherwise it picks the matching list from PalLists.
        /// </summary>
        public ObservableCollection<KeyValuePair<int, string>> PalList
        {
            get
            {
                UpDownloadPalUsbModel downModel = Model as UpDownloadPalUsbModel;
                if (downModel == null)
                {
                    return null;
                }
                else
                {
                    SingleAxisTargetModel mod = target as SingleAxisTargetModel;
                    if (mod == null)
                    {
                        return null;
                    }

                    switch (mod.NGDriveType)
                    {
                        case HardwareType.SCORE:
                            return downModel.PalLists.Score;
                        case HardwareType.GCON_A:
                            return downModel.PalLists.GconA;
                        case HardwareType.GCON_C:
                            return downModel.PalLists.GconC;
                        case HardwareType.GCON_E:
                            return downModel.PalLists.GconE;
                        default:
                            return null;
                    }
                }
            }
        }

        // update pal list and select pal automatically
        public void UpsatePalList()
        {
            // Resetting to the default pair makes the SelectedPal getter fall back to the
            // automatic match on its next read, and the three notifications prompt bindings to
            // re-read the list, the selection and the match flag.
            selectedPal = default(KeyValuePair<int, string>);
            NotifyPropertyChanged("PalList");
            NotifyPropertyChanged("SelectedPal");
            NotifyPropertyChanged("IsPalMatch");
        }

        public bool IsReadHardwareTypeFailed 
        { 
            get
            {
                // True only for a GMAS network target whose hardware type is UNDEFINED; a
                // single-axis or null target always gives false.
                return (target is GMASNetworkTargetModel && (target as GMASNetworkTargetModel).HardwareType == HardwareType.UNDEFINED) ; 
            }
        }

        /// <summary>
        /// With a PAL USB model, the PAL file version is checked against the single-axis target's
        /// firmware version; with an FoE model, the PAL file type is checked against the GMAS
        /// network target's hardware type. Any other model, including null, counts as a match.
        /// </summary>
        public bool IsPalMatch
        {
            get
            {
                if (Model is UpDownloadPalUsbModel)
                {
                    UpDownloadPalUsbModel downModel = Model as UpDownloadPalUsbModel;
                    if (downModel == null)
                    {
                        return true;
                    }
                    else
                    {
                        return DownloadUtilsModel.IsPALMatchDrive(downModel.PalFileVersion, (target as SingleAxisTargetModel).FirmwareVersion);
                    }
                }
                else if (Model is UpDownloadFoeModel)
                {
                    UpDownloadFoeModel downModel = Model as UpDownloadFoeModel;
                    if (downModel == null)
                    {
                        return true;
                    }
                    else
                    {
                        return DownloadUtilsModel.IsPALMatchFoe(downModel.PalFileType, (target as GMASNetworkTargetModel).HardwareType);
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        private KeyValuePair<int, string> selectedPal;
        public KeyValuePair<int, string> SelectedPal
        {
            get
            {
                // The default pair (0, null) stands for no choice. The matched PAL is returned
                // without being stored, so each read repeats GetMatchPal until a non-default value
                // is set.
                if (selectedPal.Equals(default(KeyValuePair<int, string>)))
                {
                    UpDownloadPalUsbModel downModel = Model as UpDownloadPalUsbModel;
                    if (downModel == null)
                    {
                        return selectedPal;
                    }
                    else
                    {
                        SingleAxisTargetModel mod = target as SingleAxisTargetModel;
                        if (mod == null)
                        {
                            return selectedPal;
                        }
                        return downModel.PalLists.GetMatchPal(mod);
                    }
                }
                return selectedPal;
            }
            // The setter raises no notification; UpsatePalList or NotifyPropertyChanged must be
            // called for bindings to see the change.
            set { selectedPal = value; }
        }
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        /// <summary>
        /// Public, so code outside this class can make bindings re-read derived members such as
        /// PalList or IsPalMatch.
        /// </summary>
        public void NotifyPropertyChanged(string str)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(str));
        }

        /// <summary>
        /// Target is assigned first so the drive connection is cached at once; Model is optional
        /// and is set last, and its setter raises no notification.
        /// </summary>
        public ProcessStatus(TargetModel trg, UpDownloadModelBase model = null)
        {
            Target = trg;
            ProcessStage = ProcessStage.Idle;
            Progress = 0;
            Note = "Waiting";
            Model = model;
        }
        #endregion
    }
}
