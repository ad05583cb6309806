/*
 * Backs an emergency stop button. The view binds to a RelayCommand, which forwards to a command
 * fetched from CommandRepository by EmergencyStopId. The view model also keeps a tooltip that
 * depends on two general settings. The tooltip is computed in the constructor and again each time
 * SettingsChangedEventData is published, so it follows settings changes without being reopened.
 */
using System.ComponentModel;
using SyreLio.Controller.Command;
using SyreLio.Core.Model;
using GalaSoft.MvvmLight.Command;
using SyreLio.Ribbons.ViewModel.Properties;
using SyreLio.Main.Model;
using SyreLio.Settings.Model;
using System;
using System.Windows.Input;

namespace SyreLio.Ribbons.ViewModel
{
    public class EmergencyViewModel : INotifyPropertyChanged
    {
        #region data fields

        private string _toolTip;

        /// <summary>
        /// StopCanExec treats a null value here as not executable.
        /// </summary>
        private ICommand stopCommand;

        #endregion

        #region Proporties
        public string ToolTip
        {
            get => this._toolTip;
            set { 
                this._toolTip = value;
                this.OnPropertyChanged("ToolTip");
            }
        }
        #endregion

        #region Command Proporties
        public RelayCommand StopCommand { get; set; } 
        #endregion

        #region Constructor
        public EmergencyViewModel()
        {
            this.stopCommand = CommandRepository.Instance.GetCommand(SyreLio.Workspace.Command.EmergencyStopCommand.EmergencyStopId);
            this.StopCommand = new RelayCommand(new Action(this.StopExec), new Func<bool>(this.StopCanExec));
            // Subscribed once per instance; each published settings change recomputes ToolTip.
            SettingsChangedEventData.Subscribe(new Action<SettingsChangedEventData>(this.SettingsChangedEvent));
            this.SetToolTip();
        } 
        #endregion


        #region EventMethods

	    private void SettingsChangedEvent(SettingsChangedEventData eventData)
	    {
		    this.SetToolTip();
	    }

	    #endregion

        #region Method region

        private void StopExec()
        {
            // A fresh object is passed as the parameter, the same as in StopCanExec.
            this.stopCommand.Execute(new object());
        }

        private bool StopCanExec()
        {
            return this.stopCommand != null && this.stopCommand.CanExecute(new object());
        }

        private void SetToolTip()
        {
            // The motor flag decides first. If stop-motors is false, the result is ToolTip1
            // whatever the kill flag is. If it is true and kill is true, the result is ToolTip3.
            // If it is true and kill is false, the result is ToolTip2.
            if (MainModel.Instance.SettingsModel.GeneralSettings.IsEmergencyButtonStopMotors)
            {
                if (MainModel.Instance.SettingsModel.GeneralSettings.IsEmergencyButtonkillProgram)
                    this.ToolTip = Resources.EmergencyButtonToolTip3;
                else
                    this.ToolTip = Resources.EmergencyButtonToolTip2;
            }
            else
                this.ToolTip = Resources.EmergencyButtonToolTip1;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps a handler removed between the null check and the call from
            // causing a null dereference.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged == null)
                return;
            propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
