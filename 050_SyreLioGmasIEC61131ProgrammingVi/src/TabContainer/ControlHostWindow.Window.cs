namespace SyreLio.GmasIEC61131Programming.View.TabContainer
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using SyreLio.Core.UI;

    /// <summary>
    /// Modal window hosting a Windows Forms or WPF control above an OK and a Cancel button.
    /// </summary>
    public partial class ControlHostWindow : Window
    {
        private readonly bool disposeControl;
        private MessageBoxResult result = MessageBoxResult.None;
        private bool validResult;

        private ControlHostWindow(bool disposeControl, int width, int height, string okText, string cancelText, MessageBoxResult defaultResult)
        {
            InitializeComponent();
            this.disposeControl = disposeControl;
            if (width > 0)
            {
                Width = width;
            }
            if (height > 0)
            {
                Height = height;
            }
            DefineButton(OkButton, okText);
            DefineButton(CancelButton, cancelText);
            OkButton.IsDefault = defaultResult == MessageBoxResult.OK;
            CancelButton.IsDefault = defaultResult == MessageBoxResult.Cancel;
            CancelButton.IsCancel = true;
        }

        public ControlHostWindow(System.Windows.Forms.Control control, bool disposeControl, int width, int height, string okText, string cancelText, MessageBoxResult defaultResult = MessageBoxResult.OK)
            : this(disposeControl, width, height, okText, cancelText, defaultResult)
        {
            WinFormsHost.Child = control;
            WinFormsHost.Visibility = Visibility.Visible;
            HostContent.Visibility = Visibility.Collapsed;
        }

        public ControlHostWindow(System.Windows.Controls.Control control, bool disposeControl, int width, int height, string okText, string cancelText, MessageBoxResult defaultResult = MessageBoxResult.OK)
            : this(disposeControl, width, height, okText, cancelText, defaultResult)
        {
            HostContent.Content = control;
        }

        /// <summary>
        /// Closes the window with the result of the pressed button.
        /// </summary>
        public void ApplyResult(MessageBoxResult retVal)
        {
            result = retVal;
            validResult = true;
            Close();
        }

        /// <summary>
        /// Shows the window modally over the main window. Closing it otherwise than by a button
        /// gives an invalid result; a missing window gives one too.
        /// </summary>
        public static ControlHostWindowRetVal ShowModal(ControlHostWindow window)
        {
            if (window == null)
            {
                return new ControlHostWindowRetVal(MessageBoxResult.None, false);
            }

            var owner = MainWindowHolder.Instance.MainWindow;
            if (owner != null && !ReferenceEquals(owner, window))
            {
                window.Owner = owner;
            }
            window.ShowDialog();
            return new ControlHostWindowRetVal(window.result, window.validResult);
        }

        /// <summary>
        /// Hosts a Windows Forms control with OK and Cancel buttons and shows it modally.
        /// </summary>
        public static ControlHostWindowRetVal ShowModal(System.Windows.Forms.Control control, bool disposeControl, string title, int width, int height, int minWidth, int minHeight)
        {
            var window = new ControlHostWindow(control, disposeControl, Math.Max(width, minWidth), Math.Max(height, minHeight), Properties.Resources.ControlHostWindow_ShowModal_OK, Properties.Resources.ShowModal_Cancel)
            {
                Title = title,
                MinWidth = minWidth,
                MinHeight = minHeight
            };
            return ShowModal(window);
        }

        /// <summary>
        /// The hosted control leaves the window; it is disposed when the window was asked to.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            var control = WinFormsHost.Child;
            WinFormsHost.Child = null;
            HostContent.Content = null;
            if (disposeControl && control != null)
            {
                control.Dispose();
            }
            base.OnClosed(e);
        }

        private static void DefineButton(System.Windows.Controls.Button button, string text)
        {
            button.Visibility = string.IsNullOrWhiteSpace(text) ? Visibility.Collapsed : Visibility.Visible;
            button.Content = text;
        }
    }
}
