/*
 * Settings keyed "ECAMTableEditorTable"; ResetFolders points LoadSavePath at the ECAM table editor
 * folder held by the user-files model.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ToolSettings
{
	[Serializable]
	public class ECAMTableEditorTableSettingsModel : ToolSettingsModel
	{
		public static string SettingsID = "ECAMTableEditorTable";

		public override void ResetFolders(UserFilesModel userFilesModel)
		{
			LoadSavePath = userFilesModel.ECAMTableEditorFolder;
		}
	}
}
