/*
 * Base for page models, giving subclasses protected helpers that raise PropertyChanged with a
 * property name or the parameterless DirtyChanged. Each helper does nothing when no handler is
 * attached.
 */
using System;
using System.ComponentModel;
using SyreLio.Core.UI.NotifyDirty;

namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    public class WFDPageModelBase : INotifyPropertyChanged, INotifyDirtyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Carries no arguments, so handlers must query the model to learn what changed.
        /// </summary>
        public event System.Action DirtyChanged;

        protected void OnDirtyChanged()
        {
            if (DirtyChanged != null)
            {
                DirtyChanged();
            }
        }

        #endregion
    }
}
