/*
 * Base for multi-target views. It keeps Model.TargetsData in step with the tree selection: a
 * selected item adds a ProcessStatus that the view model listens to, and a deselected item has its
 * status unsubscribed and removed. IsActionAvailable is re-announced after every change.
 */
namespace SyreLio.UploadsAndDownloads.ViewModel
{
	using System.Windows;

	using SyreLio.Communication.Base;
	using SyreLio.Communication.Drive;
	using SyreLio.Communication.GMAS;
	using SyreLio.Target.Model;
	using SyreLio.Target.Model.TargetDevices;
	using SyreLio.UploadsAndDownloads.Model;
	using SyreLio.UploadsAndDownloads.Model.ParametersHandling;
	using SyreLio.UploadsAndDownloads.ViewModel.Properties;

	using GalaSoft.MvvmLight.Messaging;

  public class MultiActionViewModel : UpDownloadViewModelBase
  {
    #region Override the TreeElementViewModel method

    public override void SelectedItemChanged(TreeElementViewModel item)
    {
      if (item.GetIsSelected())
      {
        // A USB single-peer target is exclusive. Selecting it deselects every other selected
        // element.
        if (item.Target.CommunicationInfo.Type == SenderTypes.USBSinglePeer)
        {
          // only one USB can be selected
          foreach (TreeElementViewModel treeElement in this.Targets)
          {
            if (treeElement.IsSelected != null && treeElement.IsSelected.Value && treeElement != item)
            {
              treeElement.IsSelected = false;
            }
          }
        }

        var process = new ProcessStatus(item.Target, this.Model);

        // Paired with the unsubscribe in the else branch, so a removed status no longer calls back
        // into this view model.
        process.PropertyChanged += this.ProcessStatusPropertyChanged;

        this.Model.TargetsData.Add(process);
      }
      else
      {
        // Looks up by target the status created when the item was selected.
        var process = this.Model.GetProcessStatus(item.Target);
        process.PropertyChanged -= this.ProcessStatusPropertyChanged;
        this.Model.TargetsData.Remove(process);
      }

      this.NotifyPropertyChanged("IsActionAvailable");
    }

    #endregion
  }
}
