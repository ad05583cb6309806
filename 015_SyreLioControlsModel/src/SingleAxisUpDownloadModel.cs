/*
 * Model for single-axis up/download. Drive parameter settings are fetched lazily from the shared
 * application settings, or created there if missing. SetParam turns a status into a call to one of
 * four callback events and passes the given parameters along.
 */
using SyreLio.Communication.Base;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Tools.Model;

namespace SyreLio.Controls.Model
{
	public class SingleAxisUpDownloadModel : ToolModel
	{
		private DriveParametersToolSettingsModel _settingsModel;

		public event SingleAxisFuctionalityCallback onStart;

		public event SingleAxisFuctionalityCallback onFinish;

		public event SingleAxisFuctionalityCallback onFailed;

		public event SingleAxisFuctionalityCallback onProgress;

		public override ToolSettingsModel SettingsModel
		{
			get
			{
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
				// A value of another settings type is stored as null, so the next get looks the
				// settings up again.
				_settingsModel = value as DriveParametersToolSettingsModel;
			}
		}

		public void SetParam(UpDownloadStaus status, ISingleAxisFunctionalityParams param)
		{
			// Start, Progress, Success and Failure raise onStart, onProgress, onFinish and
			// onFailed in turn. Exit and Canceled reach the default branch and raise nothing.
			switch (status)
			{
				case UpDownloadStaus.Start:
					if (onStart != null)
					{
						this.onStart(param);
					}

					break;
				case UpDownloadStaus.Progress:
					if (onProgress != null)
					{
						this.onProgress(param);
					}

					break;
				case UpDownloadStaus.Success:
					if (onFinish != null)
					{
						this.onFinish(param);
					}

					break;
				case UpDownloadStaus.Failure:
					if (onFailed != null)
					{
						this.onFailed(param);
					}

					break;
				default:
					break;
			}
		}
	}
}
