/*
 * Multi-target view model that adds a bound LoadParameters flag, true by default, and turns it
 * into the download settings object when a binary parameter mode is active.
 */
namespace SyreLio.UploadsAndDownloads.ViewModel
{
	using System.ComponentModel.DataAnnotations;
	using System.Windows;

	using SyreLio.Communication.Drive;
	using SyreLio.Communication.GMAS;
	using SyreLio.Target.Model;
	using SyreLio.Target.Model.TargetDevices;
	using SyreLio.UploadsAndDownloads.Model;
	using SyreLio.UploadsAndDownloads.Model.ParametersHandling;
	using SyreLio.UploadsAndDownloads.ViewModel.Properties;

	using DraleLix.Drive.EASComponents.UploadsAndDownloads;

	using GalaSoft.MvvmLight.Messaging;

  public class MultiActionDownloadParametersViewModel : MultiActionViewModel
  {

    #region Fields

    private bool loadParameters = true;

    #endregion

    #region Public properties

    public bool LoadParameters
    {
      get
      {
        return this.loadParameters;
      }

      set
      {
        this.loadParameters = value;
        this.NotifyPropertyChanged("LoadParameters");
      }
    }

    #endregion
    /// <summary>
    /// Only the two binary drive-parameter working modes get a settings object. In any other mode,
    /// Model.SettingsObject is left as it was.
    /// </summary>
    public override void SaveSettingsObject()
    {
      if (Model.UploadDownloadWorkingMode == UploadDownloadWorkingMode.DowloadDriveParametersBinaryGold ||
        Model.UploadDownloadWorkingMode == UploadDownloadWorkingMode.DowloadDriveParametersBinarySmpliq)
      {
        var settings = new DownloadBinSettings();
        // The LoadParameters checkbox value is carried to the download as LoadToRAM.
        settings.LoadToRAM = LoadParameters;
        Model.SettingsObject = settings;
      }
    }
  }
}
