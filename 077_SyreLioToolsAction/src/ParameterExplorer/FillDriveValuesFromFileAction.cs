/*
 * Loads drive parameter values from a parameter file into a file-based model. Execute reads the
 * file into a name-to-string dictionary and picks a drive personality from the file's firmware
 * version, falling back to the default drive personality. It builds the grid from that personality
 * and writes file values into matching rows. Entries that no row consumed go to
 * CommonFunctions.FillInfo as info rows. The protected virtual methods let a derived action choose
 * a different model, file source or parent container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;

using SyreLio.Core.UI;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Controller.Action;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.Common.EASComponents.Personality;
using Common.Logging;

namespace SyreLio.Tools.Action.ParameterExplorer
{
    public class FillDriveValuesFromFileAction : IActionBaseExt<ParametersExplorerModel>
    {
        private readonly ILog log = LogManager.GetLogger(typeof(FillDriveValuesFromFileAction));

        public void Execute(ParametersExplorerModel param)
        {
            FileParametersModel fileparameters = GetFileParametersModel(param);
            if (fileparameters == null)
                return;
            var dataDic = GetFileParameters(param);
            // A file without the firmware version entry is ignored, and the model stays unchanged.
            if (dataDic == null || !dataDic.ContainsKey("% Drive FW Version"))
                return;
            string ver = dataDic["% Drive FW Version"];
            // The version is the text after the first space: "V 1.2" gives "1.2". With no space,
            // IndexOf returns -1, startIndex becomes 0 and the whole string is kept.
            int startIndex = ver.IndexOf(" ") + 1;
            ver = ver.Substring(startIndex, ver.Length - startIndex);
            DrivePersonalityModel driveModel = PersonalitiesRepository.Instance.GetPersonality(fileparameters.DeviceType, ver) as DrivePersonalityModel;
            if (driveModel == null)
                driveModel = PersonalitiesRepository.Instance.GetDefaultPersonality(DeviceType.Drive) as DrivePersonalityModel;
            fileparameters.Data = CommonFunctions.AddGroupsToGrid(driveModel, param.SelectedTarget as SingleAxisTargetModel, GetParent(param));
            ParametersExplorerHeader infoHeader = CommonFunctions.GetInfoHeader(fileparameters.Data, GetParent(param));
            // FillValues works on a copy because it removes each entry it matches. Afterwards
            // allDataDic holds only unmatched entries for FillInfo, while DriveParametersValue
            // keeps the full original dictionary.
            var allDataDic = new Dictionary<string, string>(dataDic);
            FillValues(fileparameters.Data, param.SelectedTarget as SingleAxisTargetModel, allDataDic);
            fileparameters.DriveParametersValue = dataDic;
            CommonFunctions.FillInfo(param, driveModel, infoHeader, allDataDic, (value, name) => new TargetRow(typeof(object)) { Name = name, Value = value, IsReadOnly = false });
        }

        protected virtual IParentContainer GetParent(ParametersExplorerModel param)
        {
            return null;
        }

        /// <summary>
        /// A row found in the dictionary gets the raw string if the row type's TypeConverter
        /// accepts it. Otherwise an error is logged and the value is left as it was. Either way the
        /// entry is removed. A row not in the file takes a non-empty DefaultValue when that value
        /// has the parameter type or passes the converter. Such a row is flagged IsDefault even if
        /// no default was applied. Groups are marked Loaded after their children are filled.
        /// </summary>
        private void FillValues(IList children, SingleAxisTargetModel target, Dictionary<string, string> parametersValue)
        {
            foreach (IChildrenContainer item in children)
            {
                TargetRow row = item as TargetRow;
                if (row != null)
                {
                    string strVal = null;
                    TypeConverter converter = TypeDescriptor.GetConverter(row.ParameterType);
                    if (parametersValue.TryGetValue(row.Name, out strVal))
                    {
                        parametersValue.Remove(row.Name);
                        if (converter.IsValid(strVal))
                            row.Value = strVal;
                        else
                        {
                            log.Error(string.Format("Parameter {0} value is invalid format ", row.Name));
                        }
                    }
                    else
                    {
                        if (row.DefaultValue != null && (row.DefaultValue).ToString() != string.Empty)
                        {
                            if (row.DefaultValue.GetType() == row.ParameterType || converter.IsValid(row.DefaultValue))
                                row.Value = row.DefaultValue;
                        }
                        row.IsDefault = true;
                    }
                }
                else
                {
                    FillValues(item.Children, target, parametersValue);
                    (item as ParametersExplorerHeader).Loaded = true;
                }
            }
        }

        public void Execute()
        {
            throw new NotSupportedException();
        }


        protected virtual FileParametersModel GetFileParametersModel(ParametersExplorerModel param)
        {
            return param.SelectedModel as FileParametersModel;
        }


        protected virtual Dictionary<string, string> GetFileParameters(ParametersExplorerModel param)
        {
            return CommonFunctions.GetFileParameters(GetFileParametersModel(param).FileName);
        }
    }
}
