/*
 * Multi-target download view model whose action is offered only when at least one selected
 * target's process status reports a PAL match. When the target tree is built it refreshes the PAL
 * description of each single-axis target, then announces TargetsData. It also announces
 * PalsOptions whenever the container dialog properties are refreshed.
 */
namespace SyreLio.UploadsAndDownloads.ViewModel
{
	using System.Windows;

	using SyreLio.Communication.Drive;
	using SyreLio.Communication.GMAS;
	using SyreLio.Target.Model;
	using SyreLio.Target.Model.TargetDevices;
	using SyreLio.UploadsAndDownloads.Model;
	using SyreLio.UploadsAndDownloads.Model.ParametersHandling;
	using SyreLio.UploadsAndDownloads.ViewModel.Properties;

	using GalaSoft.MvvmLight.Messaging;

  public class MultiActionDownloadPalUsbViewModel : MultiActionViewModel
  {
    #region Override the UpDownloadViewModelBase methods

    protected override void InitTreeTargets()
    {
      base.InitTreeTargets();
      // Targets that are not SingleAxisTargetModel are skipped, so only single-axis targets get
      // their PAL description refreshed.
      foreach (TargetModel target in this.Model.AvailableTargets)
      {
        var singleAxis = target as SingleAxisTargetModel;

        if (singleAxis != null)
        {
          singleAxis.RefreshPalDescription();
        }
      }

      // Raised after the loop, so bindings read TargetsData once every description has been
      // refreshed.
      this.NotifyPropertyChanged("TargetsData");
    }

    public override void RefreshContainerDialogProperties()
    {
      base.RefreshContainerDialogProperties();
      this.NotifyPropertyChanged("PalsOptions");
    }

    #endregion

    #region Enable Action methods

    public override bool IsActionAvailable
    {
      get
      {
        // Base conditions come first. After that, an empty TargetsData, or one with no PAL match,
        // yields false.
        if (!base.IsActionAvailable)
        {
          return false;
        }

        foreach (ProcessStatus status in this.Model.TargetsData)
        {
          if (status.IsPalMatch)
          {
            return true;
          }
        }

        return false;
      }
    }
    #endregion
  }
}
