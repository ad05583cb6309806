/*
 * Text-parameter download view model with a tri-state select-all checkbox over the target tree and
 * a fixed DownloadTxtSettings object. After a selection change or the first selection, the
 * selected targets are recounted and SelectAllTargets is set to false, true or null. Setting
 * SelectAllTargets to true or false in turn selects or clears every node.
 */
namespace SyreLio.UploadsAndDownloads.ViewModel
{
	using System.Linq;

	using SyreLio.Communication.Drive;
	using SyreLio.Communication.GMAS;
	using SyreLio.Target.Model;
	using SyreLio.Target.Model.TargetDevices;
	using SyreLio.UploadsAndDownloads.Model;
	using SyreLio.UploadsAndDownloads.Model.ParametersHandling;
	using SyreLio.UploadsAndDownloads.ViewModel.Properties;
	using DraleLix.Drive.EASComponents.UploadsAndDownloads;

    public class MultiActionDownloadTxtParametersViewModel : MultiActionDownloadParametersViewModel
    {
        #region Fields

        /// <summary>
        /// Defaults to true. Neither this setter nor the next one raises a property change.
        /// </summary>
        private bool retainCommunicationParams = true;

        private bool setCommunicationParamsFromFile;
        
        private bool? _selectAllTargets;

        #endregion

        #region Public Properties

        public bool RetainCommunicationParams
        {
            get
            {
                return this.retainCommunicationParams;
            }

            set
            {
                this.retainCommunicationParams = value;
            }
        }

        public bool SetCommunicationParamsFromFile
        {
            get
            {
                return this.setCommunicationParamsFromFile;
            }

            set
            {
                this.setCommunicationParamsFromFile = value;
            }
        }

        public override bool SelectAllAvailable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Bound tri-state value. Null stands for a mixed selection.
        /// </summary>
        public bool? SelectAllTargets
        {
            get
            {
                return _selectAllTargets;
            }
            set
            {
                // Setting the value already stored does nothing, so recounting after each
                // selection change does not select or clear nodes again.
                if (_selectAllTargets != value)
                {
                    _selectAllTargets = value;
                    // Null, the mixed state, changes no node and only raises the notification.
                    if (_selectAllTargets != null)
                        if (_selectAllTargets.Value)
                            SelectAllNodes();
                        else
                            ClearAllNodes();
                    NotifyPropertyChanged("SelectAllTargets");
                }
            }
        }
        #endregion
        #region Override UpDownloadViewModelBase methods

        public override void SelectedItemChanged(TreeElementViewModel item)
        {
            base.SelectedItemChanged(item);
            SetSelectAllTargets();
        }
        public override void InitFirstSelection()
        {
            base.InitFirstSelection();
            SetSelectAllTargets();
        }
        /// <summary>
        /// Builds its own text settings and does not call the base method. The flags are fixed: no
        /// filtering by personality, save to flash, and continue on error. Only the retain option
        /// comes from the view.
        /// </summary>
        public override void SaveSettingsObject()
        {
            var settings = new DownloadTxtSettings();
            settings.FilterParametersByPersonality = false;
            settings.SaveToFlash = true;
            settings.StopOnError = false;

            if (RetainCommunicationParams)
                settings.RetainCommunicationParams = DownloadComTxtParamsType.True;
            else
                settings.RetainCommunicationParams = DownloadComTxtParamsType.False;

            Model.SettingsObject = settings;
        }
        #endregion
        #region Private Functions

        private void SetSelectAllTargets()
        {
            // Counts nodes whose nullable IsSelected is exactly true. With 3 targets: 0 selected
            // gives false, 3 gives true, 1 gives null. An empty tree gives false, because the zero
            // check comes first.
            var numSelected = Targets.Count(x => x.IsSelected == true);
            if (numSelected == 0) SelectAllTargets = false;
            else if (numSelected == Targets.Count) SelectAllTargets = true;
            else SelectAllTargets = null;
        }

        /// <summary>
        /// Writes IsSelected only on nodes that are not already selected.
        /// </summary>
        private void SelectAllNodes()
        {
            foreach (var node in Targets)
            {
                if (!node.GetIsSelected())
                {
                    node.IsSelected = true;
                }
            }
        }
        #endregion
    }
}
