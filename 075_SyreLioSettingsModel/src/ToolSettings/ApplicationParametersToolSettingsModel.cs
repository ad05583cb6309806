/*
 * Tool settings stored under the ID "ApplicationParametersSettings": ResetFolders sets
 * LoadSavePath to the application parameters folder, and the gateway ID-matching flag is saved as
 * an XML element.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
	[Serializable]
	public class ApplicationParametersToolSettingsModel : ToolSettingsModel
	{
		public static string SettingsID = "ApplicationParametersSettings";

		public override void ResetFolders(UserFilesModel userFilesModel)
		{
			LoadSavePath = userFilesModel.ApplicationParametersFolder;
		}


		[XmlElement]
		public bool GatewayAutomaticMatchingByID { get; set; }
	}
}
