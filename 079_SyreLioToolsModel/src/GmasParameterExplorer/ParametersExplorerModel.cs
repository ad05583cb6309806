/*
 * Backs the parameter explorer tool. On construction it picks a drive personality file for the
 * selected target and loads that file's parameter definitions into ParametersList. A connected
 * target gets the file matching its firmware, and a disconnected one gets its device type's
 * default file. It keeps per-target parameter models and snapshot flags in dictionaries and tracks
 * the selected model, tree parameter and grid parameter, raising events when they change. Column
 * visibility flags raise property-change notifications. Settings are fetched or created lazily in
 * the application settings under the tool ID, and saving is passed on to the connection helper.
 */
#region Namespaces

using SyreLio.Core.Model;
using SyreLio.Communication.GMAS;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using System;

using System.Collections.Generic;

using System.Linq;


using System.Threading;
using System.Xml;


#endregion

namespace SyreLio.Tools.Model.GmasParameterExplorer
{
  public class ParametersExplorerModel:ToolModel
  {
    #region C'tor

    public ParametersExplorerModel()
    {
      // These are created before the target check, so they exist even when no target is selected.
      ParametersCollection = new Dictionary<TargetModel, ParametersModel>();
      gmasParameterConnectionHelper = new GmasParameterConnectionHelper();

      // SelectedTarget is read during construction. When it is null, no personality is loaded and
      // ParametersList stays null.
      if (SelectedTarget != null)
      {
        DeviceType deviceType = PersonalityUtils.GetTargetDeviceType(SelectedTarget);
        if (SelectedTarget.Connected)
        {
          // The target's Version is the fallback. Single-axis targets replace it with their
          // FirmwareVersion, and the resulting value selects the personality file.
          string firmwareVersion = SelectedTarget.Version;
          SingleAxisTargetModel singleAxisTargetModel = SelectedTarget as SingleAxisTargetModel;
          if (singleAxisTargetModel != null)
          {
            firmwareVersion = singleAxisTargetModel.FirmwareVersion;
          }

          LoadPersonality(PersonalityUtils.DrivePersonalityFilePath(deviceType, firmwareVersion));
        }
        else
        {
          // A disconnected target falls back to the default personality file for its device type.
          LoadPersonality(PersonalityUtils.DefaultDrivePersonalityFilePath(deviceType));
        }
      }

    }
    #endregion

    #region Events

    public event EventHandler<DataParameterChangedEvent> DataParameterChanged;
    protected override void OnSelectedTargetChanged(TargetSelectionEventArgs e)
    {
      base.OnSelectedTargetChanged(e);

    }
    public event EventHandler<SelectedModelChangedEventArgs> SelectedModelChanged;

    public event GMASOperationCallback onStart;
    public event GMASOperationCallback onFinish;
    public event GMASOperationCallback onProgress;

    private void OnSelectedModelChanged(ParametersModel oldToolModel, ParametersModel newToolModel)
    {
      if (SelectedModelChanged != null)
      {
        SelectedModelChanged(this, new SelectedModelChangedEventArgs(oldToolModel, newToolModel));
      }
    }

    #endregion


    #region Public Properties
    public string Path { get; set; }

    public string SearchText { get; set; }

    public XmlNode CurrentDocumentForTranslate { get; set; }

    public ParametersModel SelectedModel
    {
      get { return selectedModel; }
      set
      {
        // The old value is captured before assignment so SelectedModelChanged can carry both.
        // PropertyChanged fires first, and both events fire even when the same model is assigned
        // again.
        ParametersModel oldSelectedModel = selectedModel;
        selectedModel = value;
        OnPropertyChanged("SelectedModel");
        OnSelectedModelChanged(oldSelectedModel, selectedModel);

      }
    }

    private ParametersModel selectedModel;

    private void OnSelectedModelCanged(ParametersModel value, ParametersModel old)
    {
      if (SelectedModelChanged != null)
      {
        SelectedModelChanged(this, new SelectedModelChangedEventArgs(old, value));
      }
    }

    public Dictionary<TargetModel, ParametersModel> ParametersCollection { get; private set; }

    public bool RetainFile { get; set; }

    /// <summary>
    /// Returns the live dictionary, so callers add or update per-target flags in place.
    /// </summary>
    public Dictionary<TargetModel, bool> IsSnapshotTakenMap
    {
      get { return _isSnapshotTakenMap; }
    }

    Dictionary<TargetModel, bool> _isSnapshotTakenMap = new Dictionary<TargetModel, bool>();

    public event EventHandler GridSelectedParameter_Changed;
    public UploadedParameterBase _treeSelectedParameter;
    public UploadedParameterBase TreeSelectedParameter
    {
      get { return _treeSelectedParameter; }
      set
      {
        // TreeSelectedParameter_Changed fires on every assignment, even when the value is
        // unchanged.
        _treeSelectedParameter = value;
        if (TreeSelectedParameter_Changed != null)
          TreeSelectedParameter_Changed(this, System.EventArgs.Empty);
      }
    }
    public event EventHandler TreeSelectedParameter_Changed;

    public List<UploadedParameterBase> _gridShownParameters = new List<UploadedParameterBase>();
    /// <summary>
    /// Returns the same list instance on every read, so callers fill or clear it directly.
    /// </summary>
    public List<UploadedParameterBase> GridShownParameters
    {
      get { return _gridShownParameters; }
    }

    public UploadedParameterBase _gridSelectedParameter;

    public UploadedParameterBase GridSelectedParameter
    {
      get { return _treeSelectedParameter; }
      set
      {
        _treeSelectedParameter = value;
        if (GridSelectedParameter_Changed != null)
          GridSelectedParameter_Changed(this, System.EventArgs.Empty);
      }
    }


    #endregion

    #region Public Functions

    public GmasParameterUploadDownloadHelper GmasParameterUploadDownloadHelper;

    public GmasParameterConnectionHelper gmasParameterConnectionHelper;

    public MaestroPersonality MaestroPersonality { get; set; }

    private string GmasPersonalityFilename;

    private GmasParameterValueListIOL GmasParameterValueListIOL { get; set; }

    public IList<ParameterBase> ParametersList { get; set; }

    public string GmasPersonalityVersion { get; private set; }

    public string GmasParametersVersion { get; private set; }

    /// <summary>
    /// Builds a fresh MaestroPersonality for the file and keeps only its parameter definitions and
    /// version. ParametersList is replaced by a new list of the dictionary's values, and the
    /// MaestroPersonality property is left untouched.
    /// </summary>
    public void LoadPersonality(string filename)
    {
      MaestroPersonality maestroPersonality = new MaestroPersonality();
      maestroPersonality.LoadPersonality(filename);
      ParametersList = maestroPersonality.ParametersDictionary.Values.ToList();
      GmasPersonalityVersion = maestroPersonality.Version;
    }

    private Thread applyChangesThread;

    private ICollection<GmasParameterSpec> changesList;

    private bool isApplyChanges;


    public Options SaveOptions { get; set; }

    public string DefaultFileLocation { get; set; }


    /// <summary>
    /// All column visibility flags start true. Each setter raises PropertyChanged with its own
    /// property name, even when the value does not change.
    /// </summary>
    private bool _visibilityMax = true;
    public bool VisibilityMax
    {
      get { return _visibilityMax; }
      set
      {
        _visibilityMax = value;
        OnPropertyChanged("VisibilityMax");
      }
    }
    private bool _visibilityMin = true;
    public bool VisibilityMin
    {
      get { return _visibilityMin; }
      set
      {
        _visibilityMin = value;
        OnPropertyChanged("VisibilityMin");
      }
    }
    private bool _visibilityDefault = true;
    public bool VisibilityDefault
    {
      get { return _visibilityDefault; }
      set
      {
        _visibilityDefault = value;
        OnPropertyChanged("VisibilityDefault");
      }
    }
    private bool _visibilityDescription = true;
    public bool VisibilityDescription
    {
      get { return _visibilityDescription; }
      set
      {
        _visibilityDescription = value;
        OnPropertyChanged("VisibilityDescription");
      }
    }
    private bool _visibilityValueFromFile = true;
    public bool VisibilityValueFromFile
    {
      get { return _visibilityValueFromFile; }
      set
      {
        _visibilityValueFromFile = value;
        OnPropertyChanged("VisibilityValueFromFile");
      }
    }
    private bool _visibilityPermission = true;
    public bool VisibilityPermission
    {
      get { return _visibilityPermission; }
      set
      {
        _visibilityPermission = value;
        OnPropertyChanged("VisibilityPermission");
      }
    }

    #endregion

    #region public functions

    public void GmasSave()
    {
      // Uses the connection helper created in the constructor.
      gmasParameterConnectionHelper.GmasSave();
    }

    #endregion

    public List<IChildrenContainer> Data
    {
      get { return _data; }
      // DataChanged is raised on every assignment, including null.
      set
      {
        _data = value;
        if (DataChanged != null)
          DataChanged(this, EventArgs.Empty);
      }
    }
    private List<IChildrenContainer> _data;

    private ParametersExplorerToolSettingModel _settingsModel;
    public override ToolSettingsModel SettingsModel
    {
      get
      {
        // The settings are resolved on first read. An entry already stored under this tool's ID is
        // reused; otherwise a new model with folders reset from the user file settings is created
        // and registered under the ID. If the stored entry is of another type, the cast gives null
        // and the lookup repeats on the next read.
        if (_settingsModel == null)
        {
          SyreLio.Settings.Model.SettingsModel appSettings = EASApplicationContext.Instance.CurrentSettingsModel;
          if (appSettings.ToolSettings.ContainsKey(ID))
          {
            _settingsModel =
              appSettings.ToolSettings[ID] as ParametersExplorerToolSettingModel;
          }
          else
          {
            _settingsModel = new ParametersExplorerToolSettingModel();
            _settingsModel.ResetFolders(appSettings.UserFilesSettings);
            appSettings.ToolSettings[ID] = _settingsModel;
          }
        }
        return _settingsModel;
      }
      // A value of another type stores null here, so the next read resolves the settings again
      // from the application settings.
      set { _settingsModel = value as ParametersExplorerToolSettingModel; }
    }

    public event EventHandler DataChanged;

    #region HelpKey

    public override string HelpKey
    {
      // This is a fixed key, the same for every target.
      get { return "ParameterExplorerToolModel"; }
    }

    #endregion

  }
}
