/*
 * Settings keyed "DriveGoldFirmware"; resetting folders sends LoadSavePath back to the user files
 * root taken from the given model.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
	[Serializable]
	public class DriveGoldFirmwareToolSettingsModel : ToolSettingsModel
	{
		public static string SettingsID = "DriveGoldFirmware";

		public override void ResetFolders(UserFilesModel userFilesModel)
		{
			LoadSavePath = userFilesModel.UserFilesPath;
		}
	}
}
