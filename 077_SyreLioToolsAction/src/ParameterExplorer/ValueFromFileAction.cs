/*
 * Loads parameter values from a user-chosen file into the selected parameters tree as
 * ValueFromFile and turns on comparison. Execute picks a start folder from settings, then branches
 * on the selected target: a SingleAxisTargetModel reads name/value pairs, from a Device node
 * chosen through SystemFile's dialog for .xml files or from CommonFunctions.GetFileParameters
 * otherwise, and applies them with FillValues and FillInfo; any other target parses a GMAS
 * container and applies it with FillGmasValues and MaestroInfo. Both fill helpers walk the tree
 * recursively and keep a value only when the row's type converter accepts it. A cancelled dialog
 * or failed load or parse returns before Compare is set.
 */
#region Using Directives

using SyreLio.Controller.Action;
using SyreLio.ErrorProcessing;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.ParameterExplorer.LoadParametersFromFile;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using DraleLix.Common.EASComponents.Personality;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.ComponentModel;

#endregion Using Directives

namespace SyreLio.Tools.Action.ParameterExplorer
{
	public class ValueFromFileAction : IActionBaseExt<ParametersExplorerModel>
	{
		#region IAction Members

		public void Execute()
		{
		}

		public void Execute(ParametersExplorerModel param)
		{
			OpenFileDialog f = new OpenFileDialog();
			string path;
			// GMAS targets start from LoadSavePath; other selections are cast to
			// DeviceParametersModel and start from a path chosen by device type.
			if (param.SelectedModel.IsGmasTarget)
			{
				path = param.SettingsModel.LoadSavePath;
			}
			else
			{
				DeviceType deviceType = (param.SelectedModel as DeviceParametersModel).Target.GetTargetDeviceType();
				// Drive and Touch share LoadDriveSavePath; every other device type uses
				// LoadDriveSimpliqSavePath.
				if (deviceType == DeviceType.Drive || deviceType == DeviceType.Touch)
				{
					path = (param.SettingsModel as ParametersExplorerToolSettingModel).LoadDriveSavePath;
				}
				else
				{
					path = (param.SettingsModel as ParametersExplorerToolSettingModel).LoadDriveSimpliqSavePath;
				}
			}
			// Only an existing path seeds the dialog, and GetDirectoryName takes its parent, so a
			// stored "dir\a.gold" opens "dir".
			if (Directory.Exists(path) || File.Exists(path))
			{
				f.InitialDirectory = Path.GetDirectoryName(path);
			}

			SingleAxisTargetModel target = param.SelectedTarget as SingleAxisTargetModel;

			// A single-axis target reads flat name/value pairs; any other target is loaded as a
			// GMAS container in the else branch.
			if (target != null)
			{
				f.Filter = string.Format(Properties.Resource.ParametersAllTypeFilter, FileType.Gold, FileType.Simpllq);

				if (f.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				Dictionary<string, string> param_val;

				if (f.FileName.EndsWith(".xml"))

				{
					XmlNode AfileToLoad;
					try
					{
						// A null node means the device dialog was cancelled or no Device matched,
						// so the load stops silently.
						AfileToLoad = SystemFile(f.FileName, false, target.Name, target.Version);
						if (AfileToLoad == null) return;
					}
					catch
					{
						ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Informative, true, "failedToLoadParameters", f.FileName);
						
						return;
					}

					try
					{
						param_val = new Dictionary<string, string>();

						{
							String file = AfileToLoad.InnerText;


							// Each non-empty line holds one pair, and Trim also strips a trailing
							// \r, so "Kp = 100\r" yields key "Kp" and value "100".
							string[] values = file.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
							string[] splitVal;
							foreach (string item in values)
							{
								splitVal = item.Split(new char[] { '=', ':' });

								// A line without '=' or ':', or a repeated name, throws here and
								// the catch shows failedToLoadParameters; text after a second
								// separator is ignored.
								param_val.Add(splitVal[0].Trim(), splitVal[1].Trim());
							}
						}
					}
					catch
					{
						ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Informative, true, "failedToLoadParameters", f.FileName);

						return;
					}
				}
				else
				{
					param_val = CommonFunctions.GetFileParameters(f.FileName);
				}
				ParametersExplorerHeader root = CommonFunctions.GetInfoHeader(param.SelectedModel.Data, null);

				if (param_val != null)
				{
					// FillValues removes each matched name, so FillInfo receives only pairs with
					// no row in the tree, together with a lambda that builds read-only TargetRows.
					FillValues(param.SelectedModel.Data, param_val);
					DeviceType deviceType = param.SelectedTarget.GetTargetDeviceType();

					// The personality is chosen by device type and the target's firmware version.
					PersonalityBase personality = PersonalitiesRepository.Instance.GetPersonality(deviceType, target.FirmwareVersion);
					CommonFunctions.FillInfo(param, personality, root, param_val, (object value, string name) =>
				   new TargetRow(typeof(object))
				   {
					   Name = name,
					   ValueFromFile = value,
					   IsReadOnly = true
				   });
				}

				// Compare is set even when GetFileParameters returned null and nothing was filled.
				param.SelectedModel.Compare = true;

				param.SettingsModel.LoadSavePath = f.FileName;
			}
			else
			{
				f.Filter = Properties.Resource.GmasFileFilter;

				if (f.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				GMASParametersContainer gmasParametersFile = new GMASParametersContainer();
				// The wrapper's getter returns this local container, the same one FillGmasValues
				// reads after parsing.
				GMASParametersContainerWrraper parameterContainer = new GMASParametersContainerWrraper() { GetParametersContainer = () => gmasParametersFile };

				if (f.FileName.EndsWith(".xml"))
				{
					XmlNode AfileToLoad;
					try
					{
						AfileToLoad = SystemFile(f.FileName, true, param.SelectedTarget.Name, param.SelectedTarget.Version);
					}
					catch
					{
						ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Informative, true, "failedToLoadParameters", f.FileName);

						return;
					}

					if (AfileToLoad == null)
					{
						return;
					}

					// Parsing starts at the Device node's first child; a false result ends the
					// load without touching the tree.
					if (!CommonFunctions.ParseFromRoot(AfileToLoad.ChildNodes[0], parameterContainer, f.FileName, param.SelectedTarget.Version))
					{
						return;
					}
				}
				else
				{
					if (!CommonFunctions.ParseXML(f.FileName, parameterContainer, f.FileName, param.SelectedTarget.Version))
					{
						return;
					}
				}

				FillGmasValues(param.SelectedModel.Data, gmasParametersFile);
				// GMAS files always use the Motion personality for the target's version.
				var item = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Motion, param.SelectedTarget.Version);

				// The callback marks each row MaestroInfo hands back as a read-only file value.
				CommonFunctions.MaestroInfo(param, gmasParametersFile, item, f.FileName, (row, val) =>
				{
					row.ValueFromFile = val;
					row.IsReadOnly = true;
				});
				param.SelectedModel.Compare = true;

                param.SettingsModel.LoadSavePath = f.FileName;
			}
		}

        /// <summary>
        /// Shows the device-selection dialog, then returns the first Device element under the first
        /// Parameters-file element whose Name equals the chosen device, or null on cancel or no
        /// match.
        /// </summary>
        private XmlNode SystemFile(string fileName, bool isGmas, string deviceName, string deviceVersion)
		{
			var viewModel = new SelectDeviceToCompareVM(fileName, isGmas, deviceName, deviceVersion);

			var dialog = new SelectDeviceToCompareDialog() { DataContext = viewModel};

			if (dialog.ShowDialog() != true)
			{
				return null;
			}

			XmlDocument doc = new XmlDocument();
			doc.Load(fileName);
			// Convert.ToString with the ?? fallback gives a non-null string to compare against
			// each Name attribute.
			string selectedDevice = Convert.ToString(viewModel.SelectedDevice) ?? string.Empty;
			// Unreadable XML or a missing Parameters-file element throws here; both callers catch
			// it and show failedToLoadParameters.
			foreach (XmlNode device in doc.GetElementsByTagName("Parameters-file")[0].SelectNodes(".//Device"))
			{
				XmlElement element = device as XmlElement;
				if (element != null && element.HasAttribute("Name") && element.GetAttribute("Name") == selectedDevice)
				{
					return device;
				}
			}
			return null;
		}

		/// <summary>
		/// Copies file values onto TargetRows by Name and recurses into every other child; each row
		/// reached gets Compare, whether or not a value was found.
		/// </summary>
		private void FillValues(IList children, Dictionary<string, string> parametersValue)
		{
			foreach (IChildrenContainer child in children)
			{
				TargetRow row = child as TargetRow;
				if (row != null)
				{
					string value = null;
                    if (parametersValue.TryGetValue(row.Name, out value))
                    {
						// Removing the match means a second row with the same Name finds nothing,
						// and only leftover pairs remain for FillInfo.
						parametersValue.Remove(row.Name);
						TypeConverter converter = TypeDescriptor.GetConverter(row.ParameterType);
						// A value the converter rejects, such as "abc" for an int parameter,
						// clears ValueFromFile instead.
						if (converter.IsValid(value))
						{
							row.ValueFromFile = value;
						}
						else
						{
							row.ValueFromFile = null;
						}
                    }
					row.Compare = true;
				}
				else
				{
					FillValues(child.Children, parametersValue);
				}
			}
		}

		/// <summary>
		/// Finds each GmasRow's value by ParentName group, then ParameterName; only headers that
		/// are not info headers are descended into.
		/// </summary>
		private void FillGmasValues(IList children, GMASParametersContainer gmasParametersFile)
		{
			foreach (IChildrenContainer child in children)
			{
				GmasRow row = child as GmasRow;
				if (row != null)
				{
					GroupTypeAndParametersContainer groupTypeAndParametersContainer = null;
					UploadedParameterBase parameterContainer;

					if (gmasParametersFile.Parameters.TryGetValue(row.ParentName, out groupTypeAndParametersContainer) &&
						groupTypeAndParametersContainer.Parameters.TryGetValue(row.ParameterName, out parameterContainer))
					{
						TypeConverter converter = TypeDescriptor.GetConverter(row.ParameterType);
						object value;

						if (parameterContainer.IsArray)
						{
							UploadedParameterArray parameterArr = parameterContainer as UploadedParameterArray;

							// Rows whose ArrIndex exceeds the array Count are skipped entirely,
							// leaving their Compare flag unchanged.
							if (parameterArr.Count < row.ArrIndex)
							{
								continue;
							}
							// A missing index leaves value at its default null, which then goes
							// through the converter check.
							parameterArr.Values.TryGetValue(row.ArrIndex, out value);
						}
						else
						{
							UploadedParameterSingle parameterSingle = parameterContainer as UploadedParameterSingle;

							value = parameterSingle.Value;
						}

						if (converter.IsValid(value))
						{
							row.ValueFromFile = value;
						}
						else
						{
							row.ValueFromFile = null;
						}
					}
					// Rows with no matching file entry still get Compare but keep their previous
					// ValueFromFile.
					row.Compare = true;
				}
				else
				{
					ParametersExplorerHeader root = child as ParametersExplorerHeader;
					if (root != null && !root.IsInfo)
					{
						FillGmasValues(child.Children, gmasParametersFile);
					}
				}
			}
		}

		#endregion IAction Members
    }
}
