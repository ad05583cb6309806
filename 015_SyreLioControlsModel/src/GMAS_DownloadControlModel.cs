/*
 * Defines the GMAS down/upload kinds and a download control model. The model's settings are taken
 * from the shared application settings under the GMAS parameters upload ID, or added there if
 * missing.
 */
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;

namespace SyreLio.Controls.Model
{
    public enum DownUploadGmasType
    {
        GmasResource,

        GmasParameters,

        GmasFirmware
    }

	public class GMAS_DownloadControlModel : UpDownloadModel
	{
		private GmasParametersUploadToolSettingsModel _settingsModel;

        public override ToolSettingsModel SettingsModel
		{
			get
			{
				// The lookup runs only while the cache is null. A newly created settings object
				// gets its folders reset from the user file settings and is stored, so later
				// readers of this ID share it.
				if (_settingsModel == null)
				{
					SettingsModel model = EASApplicationContext.Instance.CurrentSettingsModel;
					string id = GmasParametersUploadToolSettingsModel.SettingsID;
					if (model.ToolSettings.ContainsKey(id))
					{
						_settingsModel = model.ToolSettings[id] as GmasParametersUploadToolSettingsModel;
					}
					else
					{
						_settingsModel = new GmasParametersUploadToolSettingsModel();
						_settingsModel.ResetFolders(model.UserFilesSettings);
						model.ToolSettings[id] = _settingsModel;
					}
				}

				return _settingsModel;
			}

			set
			{
				_settingsModel = value as GmasParametersUploadToolSettingsModel;
			}
		}
	}
}
