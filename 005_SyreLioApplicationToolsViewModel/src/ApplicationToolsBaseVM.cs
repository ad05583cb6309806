/*
 * Base view model for this module's pages that, on each page update, reloads drive data and then
 * runs the inherited update. UpdatePage raises the IsConnected notification for the current page
 * and loads data through the abstract GetDriveData. That load runs on the UI dispatcher under a
 * wait cursor while ParamChangingByTool is held true. UpdatePage then calls the base update and
 * lets subclasses react through OnConnectedChanged.
 */
using System;
using System.Windows;
using System.Windows.Input;
using SyreLio.ApplicationTools.Model;
using SyreLio.Tuner.Model;

namespace SyreLio.ApplicationTools.ViewModel
{
    // base class for page view models in this module
    // loads the drive data when the page is updated
    public abstract class ApplicationToolsBaseVM : ApplicationToolsPageModel
    {
        /// <summary>
        /// False when there is no tool model, no selected target, or the selected target is not
        /// connected.
        /// </summary>
        public bool IsConnected
        {
            get { return ToolModel != null && ToolModel.SelectedTarget != null && ToolModel.SelectedTarget.Connected; }
        }

        public override void UpdatePage(UpdateSource source)
        {
            if (IsCurrentPage)
            {
                RaisePropertyChanged("IsConnected");
            }

            ToolModel.ParamChangingByTool = true;
            try
            {
                if (ToolModel != null && ToolModel.Visible)
                {
                    WaitGetDriveData(source);
                }
            }
            finally
            {
                ToolModel.ParamChangingByTool = false;
            }

            base.UpdatePage(source);

            // Only these two sources can change whether the page counts as connected, so the hook
            // runs just for them, after the base update.
            if (source == UpdateSource.VisibilityChanged || source == UpdateSource.TargetConnection)
            {
                OnConnectedChanged();
            }
        }

        protected virtual void OnConnectedChanged()
        {
        }

        private delegate void WaitGetDriveDataDelegate(UpdateSource source);

        private void WaitGetDriveData(UpdateSource source)
        {
            // Invoke runs the delegate on the UI thread and blocks until it finishes, so drive
            // data is loaded before UpdatePage goes on; the finally clears the wait cursor even if
            // loading throws.
            Application.Current.Dispatcher.Invoke(
                new Action(delegate
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    try
                    {
                        GetDriveData(source);
                    }
                    finally
                    {
                        Mouse.OverrideCursor = null;
                    }
                })
            );            
        }

        public abstract void GetDriveData(UpdateSource source);
    }
}
