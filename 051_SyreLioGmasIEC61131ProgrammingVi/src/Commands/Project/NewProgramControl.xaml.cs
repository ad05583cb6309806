/*
 * Edits a ProgramProperties object in a modal dialog. ShowModal builds the control, whose
 * DataContext is a ProgramPropertiesViewModel wrapping the properties, hosts it in a
 * ControlHostWindow owned by the main window, and reports whether the user confirmed with OK.
 * While the dialog is open, the view model's ErrorsChanged events turn the OK button and the Enter
 * command off while it or its Parameters report errors, and back on once neither does.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.Core.UI;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public partial class NewProgramControl : UserControl
    {
        public NewProgramControl(ProgramProperties programProperties, bool editParameters = false)
        {
            InitializeComponent();

            DataContext = new ProgramPropertiesViewModel(programProperties)
            {
                EditParameters = editParameters
            };
        }

        /// <summary>
        /// Null if DataContext has been replaced by something other than a
        /// ProgramPropertiesViewModel.
        /// </summary>
        public ProgramPropertiesViewModel ViewModel
        {
            get { return DataContext as ProgramPropertiesViewModel; }
        }

        /// <summary>
        /// Returns false without showing anything when programProperties is null; otherwise true
        /// only if the dialog closed with Button2, the OK button.
        /// </summary>
        public static bool ShowModal(ProgramProperties programProperties, string title, bool editParameters = false, ResizeMode resize = ResizeMode.NoResize, double width = 360, double height = 530)
        {
            if (programProperties == null)
                return false;

            programProperties.IntSection();
            NewProgramControl control = new NewProgramControl(programProperties, editParameters);

            // Read-only properties get a marked title and an empty label for the OK button,
            // leaving Cancel as the only labeled choice.
            bool readOnly = programProperties.IsReadOnly;
            if (readOnly)
                title = String.Format(SyreLio.GmasIEC61131Programming.ViewModel.Properties.Resources.NewProgramControl_ShowModal_Read_Only, title);

            // The minimum sizes equal the requested size, so even a resizable dialog cannot shrink
            // below it.
            ControlHostWindow controlHost = new ControlHostWindow(control, SyreLio.GmasIEC61131Programming.ViewModel.Properties.Resources.ShowModal_Cancel, readOnly ? String.Empty : SyreLio.GmasIEC61131Programming.ViewModel.Properties.Resources.ShowModal_OK, String.Empty, MessageResult.Button1)
                                     {
                                         Title = title,
                                         Width = width,
                                         MinWidth = width,
                                         Height = height,
                                         MinHeight = height,
                                         ResizeMode = resize,
                                         Result = MessageResult.Button2
                                     };

            // The owner is set through the main window's Win32 handle, which ties this dialog to
            // the main window.
            IntPtr ownerWindow = new System.Windows.Interop.WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(controlHost);
            helper.Owner = ownerWindow;
            // The lambda captures controlHost so each error change can toggle this dialog's
            // confirm controls.
            control.ViewModel.ErrorsChanged += (sender, args) => OnErrorChanged(sender, args, controlHost);

            controlHost.ShowDialog();

            return controlHost.Result == MessageResult.Button2;
        }

        private static void OnErrorChanged(object sender, DataErrorsChangedEventArgs args, ControlHostWindow controlHost)
        {
            ProgramPropertiesViewModel viewModel = sender as ProgramPropertiesViewModel;
            if (viewModel != null)
            {
                // OK stays disabled while either the properties or their parameter list has
                // errors; a sender of any other type re-enables it.
                if (viewModel.HasErrors)
                    CloseEnter(controlHost);
                else if (viewModel.Parameters != null && viewModel.Parameters.HasErrors)
                    CloseEnter(controlHost);
                else
                    OpenEnter(controlHost);
            }
            else
                OpenEnter(controlHost);
        }

        /// <summary>
        /// The Enter command is toggled together with the button so the keyboard cannot confirm
        /// while OK is off.
        /// </summary>
        private static void OpenEnter(ControlHostWindow controlHost)
        {
            controlHost.IsButton2Enabled = true;
            controlHost.IsEnterCommandEnabled = true;
        }
        
        private static void CloseEnter(ControlHostWindow controlHost)
        {
            controlHost.IsButton2Enabled = false;
            controlHost.IsEnterCommandEnabled = false;
        }
    }
}
