/*
 * Supplies the base FillDriveValuesFromFileAction with the header, file model and parameter values
 * for one drive element of a system parameters file. The header is looked up by the element's Name
 * attribute in the selected model's Data. If it is absent, it is built from the element's
 * attributes and appended, so later calls for the same name reuse it. GetParent and
 * GetFileParametersModel both go through that lookup, and GetFileParameters parses the element's
 * inner text into name/value pairs.
 */
using System.Collections.Generic;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.ErrorProcessing;
using SyreLio.Tools.Model;
using DraleLix.Common.EASComponents.Personality;

namespace SyreLio.Tools.Action.ParameterExplorer
{
  public class FillSystemDriveValuesFromFileAction : FillDriveValuesFromFileAction
  {
    /// <summary>
    /// The element must carry Name and Type attributes, whose InnerText is read without a null
    /// check; Parent, NetworkID and NetworkType are optional and stay null when absent.
    /// </summary>
    private IChildrenContainer GetHeader(ParametersExplorerModel param)
    {
      string name = param.CurrentDocumentForTranslate.Attributes["Name"].InnerText;
      IChildrenContainer header = param.SelectedModel.Data.FirstOrDefault(item => item.Name == name);

      if (header == null)
      {
        System.Xml.XmlAttribute attribute = param.CurrentDocumentForTranslate.Attributes["Parent"];
        string parent = null;
        if (attribute != null)
        {
          parent = attribute.InnerText;
        }
        string NetworkID = null;
        attribute = param.CurrentDocumentForTranslate.Attributes["NetworkID"];
        if (attribute != null)
        {
          NetworkID = attribute.InnerText;
        }
        string NetworkType = null;
        attribute = param.CurrentDocumentForTranslate.Attributes["NetworkType"];
        if (attribute != null)
        {
          NetworkType = attribute.InnerText;
        }

        string type = param.CurrentDocumentForTranslate.Attributes["Type"].InnerText;

        DeviceType deviceType;
        // "GoldDrive" and "DriveGold" both map to DriveGold, "TitanDrive" maps to TitanDrive, and
        // any other Type value falls back to SimpleIQ.
        if (type == "GoldDrive" || type == "DriveGold")
        {
          deviceType = DeviceType.DriveGold;
        }
        else if (type == "TitanDrive")
        {
          deviceType = DeviceType.TitanDrive;
        }
        else
        {
          deviceType = DeviceType.SimpleIQ;
        }

        // The new header is marked Loaded and gets its own FileParametersModel for the selected
        // file's name, so SelectedModel is expected to be a FileBaseParametersModel here.
        header = new SystemParametersExplorerHeader
        {
          Loaded = true,
          Name = name,
          Model = new FileParametersModel((param.SelectedModel as FileBaseParametersModel).FileName, false)
          {
            DeviceType = deviceType,
            ParentName = parent,
            NetworkID = NetworkID,
            NetworkType = NetworkType
          }
        };
        // Adding the header to Data is what lets the next call with the same Name find it instead
        // of creating another.
        param.SelectedModel.Data.Add(header);
      }

      return header;
    }

    protected override IParentContainer GetParent(ParametersExplorerModel param)
    {
      return GetHeader(param) as IParentContainer;
    }

    protected override FileParametersModel GetFileParametersModel(ParametersExplorerModel param)
    {
      SystemParametersExplorerHeader header = GetHeader(param) as SystemParametersExplorerHeader;
      return header.Model;
    }

    protected override Dictionary<string, string> GetFileParameters(ParametersExplorerModel param)
    {
      return GetFileParameters(param.CurrentDocumentForTranslate.InnerText, (param.SelectedModel as FileBaseParametersModel).FileName);
    }

    /// <summary>
    /// Each non-blank line is split on '=' or ':' and its first two trimmed pieces become name and
    /// value; a repeated name overwrites the earlier value. For example, " Speed = 100 " gives
    /// "Speed" → "100", and "A=1:2" gives "A" → "1". A line with no separator makes parameter[1]
    /// throw; any exception shows failedToLoadParameters for the file and returns null rather than
    /// a partial dictionary.
    /// </summary>
    private Dictionary<string, string> GetFileParameters(string text, string fileName)
    {
      Dictionary<string, string> fileParams = new Dictionary<string, string>();
      try
      {
        // Dropping empty entries removes blank lines, but a line holding only spaces survives the
        // split, hence the Trim check below.
        var data = text.Split(new[] { "\n", "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);

        foreach (var item in data)
        {
          if (!string.IsNullOrEmpty(item.Trim()))
          {
            var parameter = item.Split('=', ':');
            fileParams[parameter[0].Trim()] = parameter[1].Trim();
          }
        }
      }
      catch
      {
        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Error, true, "failedToLoadParameters", fileName);
        return null;
      }
      return fileParams;
    }
  }
}
