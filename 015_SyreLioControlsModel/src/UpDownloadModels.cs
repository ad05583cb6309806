/*
 * Declares the status, upload, download and auto-restore enums and the model behind an
 * upload-parameters dialog. The dialog model lazily shares drive parameter settings with the
 * application settings and holds array filters and advanced commands. It raises events when filter
 * filling finishes, when the drive parameters path changes and when the workspace is replaced.
 */
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using System.Collections.Generic;

namespace SyreLio.Controls.Model
{
	public enum UpDownloadStaus
	{
		Start,

		Progress,

		Success,

		Failure,

		Exit,

		Canceled
	}

	public enum UploadType
	{
		FlashImageNG,

		FlashImageSimpleIQ,

		ParameterNG,

		ParameterSimpleIQ
	}

	public enum DownloadType
	{
		FirmwareNG,

		FirmwareIQ,

		FlashImageNG,

		FlashImageIQ,

		ParameterNG,

		ParameterIQ,

		GmasFirmware,

		GmasResource,

		FoEDownload
	}

	public enum AutoRestore
	{
		Retain,

		FileContents,

		ApplyDialog
	}

	public class UploadParametersDialogModel : UpDownloadModel
	{
		private DriveParametersToolSettingsModel _settingsModel;
		private bool _finishedFillFilters;
		private string driveParametersPath;
		private Workspace.Model.WorkspaceModel workspace;

		public event System.EventHandler FinishedFillFiltersEvent;
        
		public event System.EventHandler DriveParametersPathChanged;

        public event System.EventHandler WorkspaceModelChanged;

		public string TargetName { get; set; }

		public Target.Model.TargetModel Target { get; set; }

		public List<string> AdvancedCommand { get; set; }

		public override ToolSettingsModel SettingsModel
		{
			get
			{
				// Uses the same lazy lookup as the other drive parameter models: it reuses the
				// entry under SettingsID, or creates one with reset folders and stores it for
				// sharing.
				if (_settingsModel == null)
				{
					SettingsModel model = EASApplicationContext.Instance.CurrentSettingsModel;
					string id = DriveParametersToolSettingsModel.SettingsID;
					if (model.ToolSettings.ContainsKey(id))
					{
						_settingsModel = model.ToolSettings[id] as DriveParametersToolSettingsModel;
					}
					else
					{
						_settingsModel = new DriveParametersToolSettingsModel();
						_settingsModel.ResetFolders(model.UserFilesSettings);
						model.ToolSettings[id] = _settingsModel;
					}
				}

				return _settingsModel;
			}

			set
			{
				_settingsModel = value as DriveParametersToolSettingsModel;
			}
		}

		public List<ArrayFilter> Filters { get; set; }

		public bool FinishedFillFilters
		{
			get
			{
				return _finishedFillFilters;
			}
 
			set
			{
				// With a subscriber, setting true raises FinishedFillFiltersEvent and then stores
				// false, so the flag works as a one-shot signal and reads false afterwards. With
				// no subscriber, true stays stored.
				_finishedFillFilters = value;
				if (FinishedFillFiltersEvent != null)
				{
					if (value)
					{
						FinishedFillFiltersEvent(this, System.EventArgs.Empty);
						_finishedFillFilters = false;
					}
				}
			}
		}
        public string DriveParametersPath
        {
            get
            {
                // Until a path is set, the first read copies LoadSavePath from the settings and
                // keeps it. Setting null makes the next read copy it again.
                if (driveParametersPath == null)
                {
                    driveParametersPath = SettingsModel.LoadSavePath;
                }
                return driveParametersPath;
            }
            set
            {
                driveParametersPath = value;
                // Null or empty paths are stored without raising DriveParametersPathChanged.
                if (!string.IsNullOrEmpty(driveParametersPath))
                    this.DriveParametersPathChanged(this, System.EventArgs.Empty);
            }
        }

        public Workspace.Model.WorkspaceModel Workspace
        {
            get
            {
                return this.workspace;
            }

            set
            {
                this.workspace = value;
                this.WorkspaceModelChanged(this, System.EventArgs.Empty);
            }
        }
    }
}
