namespace SyreLio.UploadsAndDownloads.View.Behaviors
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Interactivity;
    using System.Windows.Threading;
    using SyreLio.Core.UI.WPF.CreateEnvironmentDialog;
    using SyreLio.UploadsAndDownloads.View.Properties;
    using SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload;
    
    /// <summary>
    /// Behavior for WFD_OpenEnvironmentDialog
    /// </summary>
    public class WFD_OpenEnvironmentDialog: Behavior<Window> 
    {
        #region Dependency properties
        /// <summary>
        /// Represents a dependency property
        /// </summary>
        public static readonly DependencyProperty
            DialogIsOpenProperty =
                DependencyProperty.Register("DialogIsOpen", typeof(bool),
                    typeof(WFD_OpenEnvironmentDialog),
                    new PropertyMetadata(false, DialogIsOpenChanged));

        /// <summary>
        /// Represents a dependency property
        /// </summary>
        public static readonly DependencyProperty WFD_VMProperty =
            DependencyProperty.Register("WFD_VM",
                typeof(WorkspaceFilesDownloadViewModel),
                typeof(WFD_OpenEnvironmentDialog),
                new PropertyMetadata(null));

        #endregion Dependency properties

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether dialog is open
        /// </summary>
        public bool DialogIsOpen
        {
            get
            {
                return (bool)GetValue(DialogIsOpenProperty);
            }
            set
            {
                SetValue(DialogIsOpenProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets WFD viewmodel
        /// </summary>
        public WorkspaceFilesDownloadViewModel WFD_VM
        {
            get
            {
                return (WorkspaceFilesDownloadViewModel)GetValue(WFD_VMProperty);
            }
            set
            {
                SetValue(WFD_VMProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether dialog is for saving (Save as) or for new environment
        /// </summary>
        public bool IsNew { get; set; }

        #endregion Properties

        #region Property Changed Handlers

        /// <summary>
        /// Method invoked when DialogIsOpen property value is changed
        /// </summary>
        /// <param name="d">DependencyObject that represents the context of the dependency property</param>
        /// <param name="e">DependencyPropertyChangedEventArgs that represents the event data of the property</param>
        private static void DialogIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WFD_OpenEnvironmentDialog behavior = d as WFD_OpenEnvironmentDialog;
            // Only a change to true opens the dialog; setting false, including the reset below,
            // does nothing here.
            if (behavior != null && (bool)e.NewValue)
            {
                // IsNew chooses both the title and the primary button text, so create mode and
                // save-as mode never mix.
                string title = behavior.IsNew ? Resources.NewEnvironmentTitle : Resources.SaveAsEnvironmentTitle;
                string primaryButtonText = behavior.IsNew ? Resources.CreateTxt : Resources.SaveTxt;

                //Getting default path
                string defaultPath = string.Empty;
                // Any failure while reading or checking the current path is ignored, and the
                // dialog then opens with an empty default path.
                try
                {
                    // The current path is used only if it names a directory that exists.
                    if (!string.IsNullOrEmpty(behavior.WFD_VM.CurrentPath) && Directory.Exists(behavior.WFD_VM.CurrentPath))
                    {
                        defaultPath = behavior.WFD_VM.CurrentPath;
                    }
                }
                catch
                {
                }

                CreateEnvironmentDialogViewModel viewModel = new CreateEnvironmentDialogViewModel(title,
                                                             primaryButtonText, 
                                                             Resources.Location, 
                                                             Resources.SettingsFileName,
                                                             defaultPath,
                                                             behavior.IsNew);
                // The handler is attached only while the dialog is open and removed afterwards, so
                // a later view model never calls back into this behavior.
                viewModel.OnCreateEnvironment += behavior.OnCreateEnvironment;
                // DialogIsOpen is reset whatever ShowDialog returns, so the dialog can open again.
                CreateEnvironment.ShowDialog(viewModel);
                // The reset is queued at DataBind priority rather than set inside this change
                // callback, so it happens after the current property change completes.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
                                                         { behavior.DialogIsOpen = false; }));
                viewModel.OnCreateEnvironment -= behavior.OnCreateEnvironment;
            }
        }

        #endregion Property Changed Handlers

        #region Event Handling

        /// <summary>
        /// Handles the CreateEnvironment event
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="eventArgs">Event arguments</param>
        private void OnCreateEnvironment(object sender, CreateEnvironmentEventArgs eventArgs)
        {
            // A false result from the view model sets Cancel, which the dialog receives through
            // the event arguments.
            if (!WFD_VM.CreateEnvironment(eventArgs.CreateEnvironmentModel))
            {
                eventArgs.Cancel = true;
            }
        }

        #endregion Event Handling
    }
}
