/*
 * Hosts a Windows Forms control inside a WPF dialog window with up to three text buttons, and
 * reports which button closed it. Every constructor chains to one that captures the button styles
 * and sets defaults; the others then define buttons, store the control, or both. When the host
 * element loads, the stored control is placed into the WindowsFormsHost, and the window can be
 * resized to fit it. ApplyResult sets Result and, when CloseByButton is on, CloseControl marks the
 * result valid before closing. OnClosing resets any unmarked result to None, so ShowMessageDialog
 * returns None when the window is closed any other way.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Markup;
using Application = System.Windows.Application;

namespace SyreLio.Core.WPF.ControlHost
{
    public partial class WfControlHostWindow : Window
    {
        /// <summary>
        /// Backing field of Result; assign through the property so the button styles follow the
        /// chosen button.
        /// </summary>
        private MessageResult result;
        /// <summary>
        /// Base constructor for all the others. InitializeComponent must run first because
        /// InitializeStyles reads the styles of Button1 and Button2, and the Result setter it calls
        /// restyles all three buttons.
        /// </summary>
        public WfControlHostWindow(MessageResult defaultResult, bool disposeControl = false)
        {
            InitializeComponent();
            InitializeStyles(defaultResult);
            DisposeControl = disposeControl;
            ValidResult = false;
            CloseByButton = true;
            ApplyHostedControlSize = true;
            IsEnterCommandEnabled = true;
            IsEscapeCommandEnabled = true;
        }

        /// <summary>
        /// Stores the control only; it is moved into the WindowsFormsHost later, in OnHostLoaded.
        /// </summary>
        public WfControlHostWindow(Control control, bool disposeControl = false, MessageResult defaultResult = MessageResult.FirstButton) : this(defaultResult, disposeControl)
        {
            HostedControl = control;
        }

        /// <summary>
        /// An empty or whitespace title collapses that button, so passing only btn1 gives a
        /// one-button dialog.
        /// </summary>
        public WfControlHostWindow(string btn1, string btn2 = "", string btn3 = "", bool disposeControl = false,  MessageResult defaultResult = MessageResult.FirstButton) : this(defaultResult, disposeControl)
        {
            DefineButtons(btn1, btn2, btn3);
        }

        /// <summary>
        /// Chains through the button constructor, so the buttons are defined before the control is
        /// stored.
        /// </summary>
        public WfControlHostWindow(Control control, string btn1, string btn2 = "", string btn3 = "", bool disposeControl = false, MessageResult defaultResult = MessageResult.FirstButton) : this(btn1, btn2, btn3, disposeControl, defaultResult)
        {
            HostedControl = control;
        }

        /// <summary>
        /// Registers Button1's XAML style as BlueButtonStyle and Button2's as GrayButtonStyle in
        /// the application resources, but only when the key is missing, so the first window created
        /// supplies them for all later ones. The ResourceDictionary indexer returns null for a
        /// missing key, which is what the checks rely on. Setting Result must come last because its
        /// setter reads both keys.
        /// </summary>
        private void InitializeStyles(MessageResult defaultResult)
        {

            if (Application.Current.Resources["BlueButtonStyle"] == null)
            {
                Application.Current.Resources.Add("BlueButtonStyle", new Style(typeof(System.Windows.Controls.Button), Button1.Style));
            }
            if (Application.Current.Resources["GrayButtonStyle"] == null)
            {
                Application.Current.Resources.Add("GrayButtonStyle", new Style(typeof(System.Windows.Controls.Button), Button2.Style));
            }

            Result = defaultResult;

        }
        public bool DisposeControl { get; set; }
        /// <summary>
        /// When false, ApplyResult only records the result and leaves the window open, so closing
        /// needs an explicit CloseControl call.
        /// </summary>
        public bool CloseByButton { get; set; }

        /// <summary>
        /// Gets whether the result is valid and the user pressed one of the buttons. If the user closed the dialog with the X button, this property returns false.
        /// </summary>
        public bool ValidResult { get; protected set; }

        /// <summary>
        /// When true, DoHosting resizes the window from the hosted control's Width and Height.
        /// </summary>
        public bool ApplyHostedControlSize { get; set; }

        /// <summary>
        /// Marks which button counts as chosen or default. Setting it gives that button
        /// BlueButtonStyle and the other two GrayButtonStyle, while None grays all three. A value
        /// outside the four cases updates the field but leaves the styles unchanged.
        /// </summary>
        public MessageResult Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
                switch (value)
                {
                    case MessageResult.None:
                        Button1.Style = (Style)Application.Current.Resources["GrayButtonStyle"];
                        Button2.Style = (Style)Application.Current.Resources["GrayButtonStyle"];
                        Button3.Style = (Style)Application.Current.Resources["GrayButtonStyle"];
                        break;
                    case MessageResult.FirstButton:
                        Button1.Style = (Style)Application.Current.Resources["BlueButtonStyle"];
                        Button2.Style = (Style)Application.Current.Resources["GrayButtonStyle"];
                        Button3.Style = (Style)Application.Current.Resources["GrayButtonStyle"];
                        break;
                    case MessageResult.SecondButton:
                        Button1.Style = (Style)Application.Current.Resources["GrayButtonStyle"];
                        Button2.Style = (Style)Application.Current.Resources["BlueButtonStyle"];
                        Button3.Style = (Style)Application.Current.Resources["GrayButtonStyle"];
                        break;
                    case MessageResult.ThirdButton:
                        Button1.Style = (Style)Application.Current.Resources["GrayButtonStyle"];
                        Button2.Style = (Style)Application.Current.Resources["GrayButtonStyle"];
                        Button3.Style = (Style)Application.Current.Resources["BlueButtonStyle"];
                        break;
                }
            }
        }

        /// <summary>
        /// This method is called when a resulting command is executed, and if the property CloseByButton has been set to true, it will close the window.
        /// </summary>
        public void ApplyResult(MessageResult retVal)
        {
            // Restyles the buttons as well, so the chosen one is highlighted even when the window
            // stays open.
            Result = retVal;
            if (CloseByButton)
            {
                CloseControl();
            }
        }

        public void CloseControl()
        {
            // ValidResult must be true before Close, because OnClosing runs inside Close and would
            // otherwise reset Result to None.
            ValidResult = true;
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // A close that does not go through CloseControl, such as the title bar close button,
            // leaves ValidResult false and discards the result.
            if (!ValidResult)
            {
                Result = MessageResult.None;
            }

            if (DisposeControl)
            {
                WinFormsControlHost.Dispose();
            }
        }

        /// <summary>
        /// Blocks until the window closes, then returns the final Result.
        /// </summary>
        public MessageResult ShowMessageDialog()
        {
            ShowDialog();
            return Result;
        }

        /// <summary>
        /// Uses the Wf command classes, each of which only fixes the MessageResult passed to its
        /// base command. With the default empty titles, buttons 2 and 3 are collapsed.
        /// </summary>
        public void DefineButtons(string btn1, string btn2 = "", string btn3 = "")
        {
            DefineButton(btn1, Button1, new ButtonWf1ClickCommand());
            DefineButton(btn2, Button2, new ButtonWf2ClickCommand());
            DefineButton(btn3, Button3, new ButtonWf3ClickCommand());
        }

        public void DefineButton1(string title)
        {
            DefineButton(title, Button1, new Button1ClickCommand());
        }

        public void DefineButton2(string title)
        {
            DefineButton(title, Button2, new Button2ClickCommand());
        }

        public void DefineButton3(string title)
        {
            DefineButton(title, Button3, new Button3ClickCommand());
        }

        /// <summary>
        /// Ids 0, 1 and 2 map to Button1, Button2 and Button3; any other id is ignored. With the
        /// default empty title, the button is collapsed but its command is still set.
        /// </summary>
        public void DefineButton(uint id, string title = "")
        {
            switch (id)
            {
                case 0:
                    DefineButton(title, Button1, new Button1ClickCommand());
                    break;

                case 1:
                    DefineButton(title, Button2, new Button2ClickCommand());
                    break;

                case 2:
                    DefineButton(title, Button3, new Button3ClickCommand());
                    break;
            }
        }

        /// <summary>
        /// Wires the command with this window as its parameter, then shows the button only for a
        /// non-blank title. A collapsed button keeps its previous Content.
        /// </summary>
        private void DefineButton(string title, System.Windows.Controls.Button btn, ICommand cmd)
        {
            btn.CommandParameter = this;
            btn.Command = cmd;
            btn.Visibility = (string.IsNullOrWhiteSpace(title)) ? Visibility.Collapsed : Visibility.Visible;
            if (btn.Visibility == Visibility.Visible)
            {
                btn.Content = title;

            }
        }

        /// <summary>
        /// These three are derived from Result, so at most one of them is true.
        /// </summary>
        public bool IsDefaultButton1 { get { return Result == MessageResult.FirstButton; } }
        public bool IsDefaultButton2 { get { return Result == MessageResult.SecondButton; } }
        public bool IsDefaultButton3 { get { return Result == MessageResult.ThirdButton; } }
        /// <summary>
        /// The enabled wrappers read false, or ignore the write, while a button is null.
        /// </summary>
        public bool IsButton1Enabled { get { return Button1 != null && Button1.IsEnabled; } set { if (Button1 != null) Button1.IsEnabled = value; } }
        public bool IsButton2Enabled { get { return Button2 != null && Button2.IsEnabled; } set { if (Button2 != null) Button2.IsEnabled = value; } }
        public bool IsButton3Enabled { get { return Button3 != null && Button3.IsEnabled; } set { if (Button3 != null) Button3.IsEnabled = value; } }

        public bool IsEnterCommandEnabled { get; set; }
        public bool IsEscapeCommandEnabled { get; set; }
        public System.Windows.Forms.Integration.WindowsFormsHost ControlHost { get { return WinFormsControlHost; } }
        public Control HostedControl { get; set; }

        private void OnHostLoaded(object sender, RoutedEventArgs e)
        {
            // Without a control, the host stays empty, as in a buttons-only dialog.
            if (HostedControl == null)
            {
                return;
            }

            DoHosting();
        }

        private void DoHosting()
        {
            // The hosted control's Text becomes the window title only when no title was set.
            if (string.IsNullOrEmpty(Title))
            {
                Title = HostedControl.Text;
            }
            WinFormsControlHost.Child = HostedControl;
            if (ApplyHostedControlSize)
            {
                ApplyHostedControlSizeToWindow();
            }
        }

        private void ApplyHostedControlSizeToWindow()
        {
            // Width adds twice the vertical resize border plus 4; height adds twice the horizontal
            // border, the caption height, 60 and 4. For a 400 by 300 control with borders of 4 and
            // a caption of 23, this gives 412 by 395.
            double parentWidth = this.HostedControl.Width + SystemParameters.ResizeFrameVerticalBorderWidth * 2 + 4;
            double parentHeight = this.HostedControl.Height + SystemParameters.ResizeFrameHorizontalBorderHeight * 2 + SystemParameters.WindowCaptionHeight + 60 + 4;

            // MinWidth and MinHeight act as floors, so a small control never shrinks the window
            // below them.
            this.Width = Math.Max(parentWidth, this.MinWidth);
            this.Height = Math.Max(parentHeight, this.MinHeight);
        }

    }

    /// <summary>
    /// Each Wf command subclass only ties its base command to one MessageResult: first, second or
    /// third button.
    /// </summary>
    internal class ButtonWf1ClickCommand : ButtonWfClickCommand
    {
        public ButtonWf1ClickCommand() : base(MessageResult.FirstButton)
        {
        }
    }

    internal class ButtonWf2ClickCommand : ButtonWfClickCommand
    {
        public ButtonWf2ClickCommand() : base(MessageResult.SecondButton)
        {
        }
    }

    internal class ButtonWf3ClickCommand : ButtonWfClickCommand
    {
        public ButtonWf3ClickCommand() : base(MessageResult.ThirdButton)
        {
        }
    }
}
