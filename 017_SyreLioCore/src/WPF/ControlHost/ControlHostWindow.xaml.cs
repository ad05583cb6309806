using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SyreLio.Core.WPF.ControlHost
{
    /// <summary>
    /// Modal window hosting a WPF control above up to three buttons. Each button closes the window
    /// with its MessageResult; Enter closes with the preselected Result, Escape with None.
    /// </summary>
    public partial class ControlHostWindow : Window
    {
        private MessageResult result;
        private Control hostedControl;

        public ControlHostWindow(MessageResult defaultResult)
        {
            InitializeComponent();
            Title = Properties.Resources.ControlHostWindow_title;
            CloseByButton = true;
            IsEnterCommandEnabled = true;
            IsEscapeCommandEnabled = true;
            InputBindings.Add(new KeyBinding(new EnterControlHostCommand(), Key.Enter, ModifierKeys.None) { CommandParameter = this });
            InputBindings.Add(new KeyBinding(new EscapeControlHostCommand(), Key.Escape, ModifierKeys.None) { CommandParameter = this });
            Result = defaultResult;
        }

        /// <summary>
        /// Hosts a control with no buttons; DefineButtons or DefineButton adds them.
        /// </summary>
        public ControlHostWindow(Control control, MessageResult defaultResult = MessageResult.FirstButton)
            : this(defaultResult)
        {
            HostedControl = control;
        }

        /// <summary>
        /// Empty or whitespace labels leave that button hidden.
        /// </summary>
        public ControlHostWindow(Control control, string btn1, string btn2 = "", string btn3 = "", MessageResult defaultResult = MessageResult.FirstButton)
            : this(control, defaultResult)
        {
            DefineButtons(btn1, btn2, btn3);
        }

        public bool CloseByButton { get; set; }

        /// <summary>
        /// Gets whether the window was closed by a button or CloseControl; closing it with the X
        /// button leaves this false and Result None.
        /// </summary>
        public bool ValidResult { get; protected set; }

        public bool IsEnterCommandEnabled { get; set; }

        public bool IsEscapeCommandEnabled { get; set; }

        /// <summary>
        /// Gets or sets the hosted control; it is shown above the buttons.
        /// </summary>
        public Control HostedControl
        {
            get { return hostedControl; }
            set
            {
                hostedControl = value;
                HostContent.Content = value;
            }
        }

        /// <summary>
        /// Gets or sets the result; the button standing for it is shown in bold as the default.
        /// </summary>
        public MessageResult Result
        {
            get { return result; }
            set
            {
                result = value;
                Button1.FontWeight = value == MessageResult.FirstButton ? FontWeights.Bold : FontWeights.Normal;
                Button2.FontWeight = value == MessageResult.SecondButton ? FontWeights.Bold : FontWeights.Normal;
                Button3.FontWeight = value == MessageResult.ThirdButton ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        public bool IsDefaultButton1 { get { return Result == MessageResult.FirstButton; } }
        public bool IsDefaultButton2 { get { return Result == MessageResult.SecondButton; } }
        public bool IsDefaultButton3 { get { return Result == MessageResult.ThirdButton; } }

        public bool IsButton1Enabled { get { return Button1.IsEnabled; } set { Button1.IsEnabled = value; } }
        public bool IsButton2Enabled { get { return Button2.IsEnabled; } set { Button2.IsEnabled = value; } }
        public bool IsButton3Enabled { get { return Button3.IsEnabled; } set { Button3.IsEnabled = value; } }

        /// <summary>
        /// Records the pressed button and, if CloseByButton is set, closes the window.
        /// </summary>
        public void ApplyResult(MessageResult retVal)
        {
            Result = retVal;
            if (CloseByButton)
            {
                CloseControl();
            }
        }

        /// <summary>
        /// Closes the window keeping the current Result.
        /// </summary>
        public void CloseControl()
        {
            ValidResult = true;
            Close();
        }

        /// <summary>
        /// Shows the window modally and returns the result it was closed with.
        /// </summary>
        public MessageResult ShowMessageDialog()
        {
            ShowDialog();
            return Result;
        }

        public void DefineButtons(string btn1, string btn2 = "", string btn3 = "")
        {
            DefineButton(btn1, Button1, new Button1ClickCommand());
            DefineButton(btn2, Button2, new Button2ClickCommand());
            DefineButton(btn3, Button3, new Button3ClickCommand());
        }

        /// <summary>
        /// Ids are zero-based: 0 is Button1, 2 is Button3. Any other id is ignored.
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

        private void DefineButton(string title, Button btn, ICommand cmd)
        {
            btn.CommandParameter = this;
            btn.Command = cmd;
            btn.Visibility = string.IsNullOrWhiteSpace(title) ? Visibility.Collapsed : Visibility.Visible;
            if (btn.Visibility == Visibility.Visible)
            {
                btn.Content = title;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Without an explicit size the window takes the size of the hosted control.
            if (double.IsNaN(Width) && double.IsNaN(Height))
            {
                SizeToContent = SizeToContent.WidthAndHeight;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!ValidResult)
            {
                Result = MessageResult.None;
            }
        }
    }
}
