/*
 * Keeps one selected target at a time in the model. Selecting a target deselects the others and
 * adds a ProcessStatus for it. Deselecting removes that status and its change handler.
 */
using SyreLio.ErrorProcessing;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;

namespace SyreLio.UploadsAndDownloads.ViewModel
{
    public class SingleActionViewModel : UpDownloadViewModelBase
    {
        public string generalNote;

        /// <summary>
        /// The handler is subscribed on add and unsubscribed on remove, so a removed status no
        /// longer raises events here.
        /// </summary>
        public override void SelectedItemChanged(TreeElementViewModel item)
        {
            if (item.IsSelected == true)
            {
                if (Model.TargetsData.Count > 0)
                {
                    foreach (TreeElementViewModel target in this.Targets)
                    {
                        if (target.GetIsSelected())
                        {
                            // Targets other than the newly selected one are deselected, so only
                            // one stays selected.
                            if (target.Target != item.Target)
                            {
                                target.IsSelected = false;
                            }
                        }
                    }
                }
                ProcessStatus status = new ProcessStatus(item.Target, Model);
                status.PropertyChanged += ProcessStatusPropertyChanged;
                Model.TargetsData.Add(status);
            }
            else
            {
                // Deselection expects the model to already hold a status for this target.
                ProcessStatus status = Model.GetProcessStatus(item.Target);
                status.PropertyChanged -= ProcessStatusPropertyChanged;
                Model.TargetsData.Remove(status);
            }

            NotifyPropertyChanged("Target");
            NotifyPropertyChanged("IsActionAvailable");
        }

        /// <summary>
        /// The note is set only for the GMAS parameter download mode; other modes keep the current
        /// value.
        /// </summary>
        protected override void InitNewModel()
        {
            if (Model.UploadDownloadWorkingMode == UploadDownloadWorkingMode.DownloadGmasParameters)
                GeneralNote = Resource.GeneralNoteParamsSavedToFlash;
        }

        public string GeneralNote
        {
            get { return generalNote; }
            set
            {
                generalNote = value;
                NotifyPropertyChanged("GeneralNote");
            }
        }
    }
}
