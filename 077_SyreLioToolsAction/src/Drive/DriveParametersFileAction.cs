using SyreLio.Target.Model.TargetDevices;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Xml;
using SyreLio.Target.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;

namespace SyreLio.Tools.Action.Drive
{
    /// <summary>
    /// Builds the controller parameter XML tree and saves it; holds no state, so every call works
    /// only on the document it is given.
    /// </summary>
    public static class DriveParametersFileAction
    {
        private const string ROOT = "root";
        #region xml  file creation
        private const string FILE_DESCRIPTION = "FILE_DESCRIPTION";
        private const string MMC_PARAMETERS_FILE = "MMC_PARAMETERS_FILE";
        private const string VERSION = "version";
        private const string RESOURCES = "RESOURCES";
        private const string TYPE = "TYPE";
        private const string Global = "Global";
        private const string NAME = "NAME";
        private const string MMCTYPE = "MMC";
        private const string TYPE4 = "4";
        private const string VECTORTYPE = "Vector";
        private const string SIZE = "SIZE";
        private const string VALINDEX = "VAL{0}";
        private const string VAL = "VAL";
        private const string MMC_PARAMETERS = "MMC_PARAMETERS";
        private const string REG_PARAMETERS = "REG_PARAMETERS";
        private const string ARR_PARAMETERS = "ARR_PARAMETERS";
        /// <summary>
        /// Appends a root element under parentNode, then a FILE_DESCRIPTION node carrying the
        /// version (the one read from the loaded file when there is one, else the container's),
        /// then one RESOURCES block per group inside MMC_PARAMETERS_FILE.
        /// </summary>
        public static void CreatGmasNodes(GMASParametersContainerWrraper parametersContainerWrapper, XmlDocument xmlDoc, XmlNode parentNode)
        {
            GMASParametersContainer parametersContainer = parametersContainerWrapper.GetParametersContainer();
            XmlNode root = xmlDoc.CreateElement(ROOT);
            parentNode.AppendChild(root);
            XmlNode descNode = CreateNode(FILE_DESCRIPTION, root, xmlDoc);
            CreateAttribute("name", "parameters", descNode, xmlDoc);
            CreateAttribute(VERSION, parametersContainerWrapper.VersionToSave ?? parametersContainer.Version, descNode, xmlDoc);
            XmlNode mmc_parametersFile = CreateNode(MMC_PARAMETERS_FILE, root, xmlDoc);
            foreach (var param in parametersContainer.Parameters)
            {
                GroupTypeAndParametersContainer parameters = param.Value;
                ParametersGroupType groupType = parameters.ParametersGroupType;

                // Groups whose type is not Global, Axis or Vector are skipped and leave no trace in
                // the file.
                switch (groupType)
                {
                    case ParametersGroupType.Global:
                        BuildParameters(xmlDoc, mmc_parametersFile, parameters.Parameters, groupType, param.Key, MMCTYPE);
                        break;
                    case ParametersGroupType.Axis:
                         BuildParameters(xmlDoc, mmc_parametersFile, parameters.Parameters, groupType, param.Key, TYPE4);
                        break;
                     case ParametersGroupType.Vector:
                         BuildParameters(xmlDoc, mmc_parametersFile, parameters.Parameters, groupType, param.Key, VECTORTYPE);
                        break;
                }
            }
        }

        /// <summary>
        /// Writes one RESOURCES element named after the group key, with regular and array
        /// parameters split into REG_PARAMETERS and ARR_PARAMETERS.
        /// </summary>
        private static void BuildParameters(XmlDocument xmlDoc, XmlNode mmcParametersFile, Dictionary<string, UploadedParameterBase> parameters, ParametersGroupType groupType, string descGroup, string typeVal)
        {
            XmlNode resourcesNode = CreateNode(RESOURCES, mmcParametersFile, xmlDoc);
            CreateAttribute(NAME, descGroup, resourcesNode, xmlDoc);
            CreateAttribute(TYPE, typeVal, resourcesNode, xmlDoc);
            XmlNode mmcParameters = CreateNode(MMC_PARAMETERS, resourcesNode, xmlDoc);
            // Only the group keyed exactly "Global" (case-sensitive) is marked IsToLoad="1".
            if (descGroup == Global)
            {
                CreateAttribute("IsToLoad", "1", mmcParameters, xmlDoc);
            }
            XmlNode regParameters = CreateNode(REG_PARAMETERS, mmcParameters, xmlDoc);
            XmlNode arrParameters = CreateNode(ARR_PARAMETERS, mmcParameters, xmlDoc);
            foreach (UploadedParameterBase parameter in parameters.Values)
            {
                // A parameter flagged IsArray that is not an UploadedParameterArray becomes null
                // after the cast and is dropped by the null check in the builder.
                if (parameter.IsArray)
                {
                    BuildArrParameter(parameter as UploadedParameterArray,arrParameters,xmlDoc);
                }
                else
                {
                    BuildRegularParameter(parameter as UploadedParameterSingle, regParameters, xmlDoc);  
                }
            }
        }

        private static void BuildArrParameter(UploadedParameterArray parameter,XmlNode arrParameters,XmlDocument xmlDoc)
        {
            if (parameter == null)
            {
                return;
            }
            // The parameter name is used as the element name, so it must be a valid XML name or
            // CreateElement throws.
            XmlNode arrParameterNode = CreateNode(parameter.ParameterName, arrParameters, xmlDoc);
            // SIZE is Count + 1 while only Count values are written, e.g. Count 3 gives SIZE="4"
            // with VAL0..VAL2.
            CreateAttribute(SIZE, (parameter.Count + 1).ToString(), arrParameterNode, xmlDoc);
            for (int i = 0; i < parameter.Count; i++)
            {
                object arrValue;
                // Values are keyed from 1, so key i+1 is written as VAL{i}; a missing key leaves a
                // gap in the numbering rather than shifting later values.
                if(parameter.Values.TryGetValue(i+1,out arrValue))
                {
                    CreateAttribute(VAL + i, arrValue.ToString(), arrParameterNode, xmlDoc);    
                }
            }
        }
        private static void BuildRegularParameter(UploadedParameterSingle parameter, XmlNode regParameters, XmlDocument xmlDoc)
        {
            if (parameter == null)
            {
                return;
            }
            XmlNode arrParameterNode = CreateNode(parameter.ParameterName, regParameters, xmlDoc);
            CreateAttribute(VAL, parameter.Value.ToString(), arrParameterNode, xmlDoc); 
        }

        /// <summary>
        /// Appending an attribute whose name already exists on the node replaces the earlier one.
        /// </summary>
        public static XmlAttribute CreateAttribute(string name, string value, XmlNode parentNode, XmlDocument xmlDoc)
        {
            XmlAttribute param = xmlDoc.CreateAttribute(name);
            param.Value = value;
            parentNode.Attributes.Append(param);
            return param;


        }

        private static XmlNode CreateNode(string name, XmlNode parentNode, XmlDocument xmlDoc)
        {
            XmlNode node = xmlDoc.CreateElement(name);
            parentNode.AppendChild(node);
            return node;
        }
        #endregion //xml file creation


        /// <summary>
        /// Returns the chosen path only when a dialog was shown and confirmed; a direct overwrite
        /// of the existing file and a cancelled dialog both return null.
        /// </summary>
        public static string SaveFile(XmlDocument xmlDoc, bool isSaveAs, bool isFromFile, ParametersExplorerModel toolModel,string extention, string initialDirectory = null)
        {
            string path = string.Empty;
            if (isFromFile)
            {
                // When isFromFile is set, SelectedModel must be a FileBaseParametersModel, or this
                // dereferences null.
                path = (toolModel.SelectedModel as FileBaseParametersModel).FileName;
            }
            // An empty or missing path falls through to the dialog, so a file that was never saved
            // gets a location asked for.
            if (!File.Exists(path) || isSaveAs)
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.InitialDirectory = SyreLio.Core.Model.EASApplicationContext.GetExistingDirectoryName(initialDirectory);
                sfd.Filter = string.Format(
                        Properties.Resource.FileParametersFilter,extention, extention);
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    xmlDoc.Save(sfd.FileName);
                    return sfd.FileName;
                }
            }
            else
            {
                xmlDoc.Save(path);
            }
            return null;
        }
    }
}
