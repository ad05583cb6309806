/*
 * Holds an editable copy of the workspace tree settings and writes it back to the current settings
 * model. The constructor copies three flags from the settings model, and the display name is
 * copied when the field is set up. SaveData copies each flag back. A flag whose change affects the
 * tree also triggers a workspace refresh, but only when its value actually differed from the
 * stored one.
 */
using SyreLio.Core.Model;

namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    public class WorkspaceSettingsViewModel
    {
        private bool filterNonRelevantDevices;
        private bool showAdditionalDeviceData;
        private bool maintainDeviceSelection;
        private string name = EASApplicationContext.Instance.CurrentSettingsModel.WorkspaceTree.DisplayName;

        /// <summary>
        /// Copies the stored flags once, so edits stay local until SaveData runs.
        /// </summary>
        public WorkspaceSettingsViewModel()
        {
            FilterNonRelevantDevices = EASApplicationContext.Instance.CurrentSettingsModel.WorkspaceTree.FilterNonRelevantDevices;
            ShowAdditionalDeviceData = EASApplicationContext.Instance.CurrentSettingsModel.WorkspaceTree.ShowAdditionalDeviceData;
            MaintainDeviceSelection = EASApplicationContext.Instance.CurrentSettingsModel.WorkspaceTree.MaintainDeviceSelection;
        }

        public bool FilterNonRelevantDevices
        {
            get { return filterNonRelevantDevices; }
            set { filterNonRelevantDevices = value; }
        }

        public bool ShowAdditionalDeviceData
        {
            get { return showAdditionalDeviceData; }
            set { showAdditionalDeviceData = value; }
        }

        public bool MaintainDeviceSelection
        {
            get { return maintainDeviceSelection; }
            set { maintainDeviceSelection = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Call after the user confirms the dialog. Name is not written back here; only the three
        /// flags are.
        /// </summary>
        public void SaveData()
        {
            // A refresh runs only on a real change. For example, saving true over a stored true
            // rebuilds nothing.
            if (EASApplicationContext.Instance.CurrentSettingsModel.WorkspaceTree.FilterNonRelevantDevices != FilterNonRelevantDevices)
            {
                EASApplicationContext.Instance.CurrentSettingsModel.WorkspaceTree.FilterNonRelevantDevices = FilterNonRelevantDevices;
                Main.Model.MainModel.Instance.Workspace.RefreshWorkspaceTree();
            }

            // Only the additional device data is refreshed, not the whole tree.
            if (EASApplicationContext.Instance.CurrentSettingsModel.WorkspaceTree.ShowAdditionalDeviceData != ShowAdditionalDeviceData)
            {
                EASApplicationContext.Instance.CurrentSettingsModel.WorkspaceTree.ShowAdditionalDeviceData = ShowAdditionalDeviceData;
                Main.Model.MainModel.Instance.Workspace.RefreshWorkspaceTreeAdditionalData();
            }
            // This is written every time with no refresh, since the tree does not need redrawing
            // for it.
            EASApplicationContext.Instance.CurrentSettingsModel.WorkspaceTree.MaintainDeviceSelection = MaintainDeviceSelection;
        }
    }
}
