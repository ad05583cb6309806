/*
 * Builds a three-slot model for a message-box-style dialog: a title, lines of body text, an icon
 * image and up to three buttons, each with a result, label and styling flags. Each constructor
 * first sets up the text, icon and size, then fills the button slots, either from a standard
 * button set or from caller-supplied models. It then creates one command per slot and works out
 * whether each slot shows a blue or a gray button. Clicking a slot copies that slot's result into
 * DynamicDialogResult and raises a change notification for CloseDialogSignal.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Common.Logging;
using GalaSoft.MvvmLight.Command;
using SyreLio.Core.Resources;

namespace SyreLio.Core.UI.DynamicDialog
{
    /// <summary>
    /// Of the properties here, only CloseDialogSignal raises PropertyChanged, so bindings to the
    /// others read the values set during construction.
    /// </summary>
    public class DynamicDialogViewModel : INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// Shared by every instance; errors found while setting up buttons, the icon or
        /// notifications are written here.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof (DynamicDialogViewModel));

        private MessageBoxIcon _dialogIconType;
        private bool closeDialogSignal;
        public ObservableCollection<string> _dialogTextList;
        /// <summary>
        /// Always three slots once buttons are set; slot 0 is the leftmost button and slot 2 the
        /// rightmost.
        /// </summary>
        private DialogButtonModel[] _buttons;
        private Size _dialogSize;
        private Size _dialogMinSize;

        #endregion

        #region Constructors
        
        /// <summary>
        /// The text array must not be null, because its Length is read while the body lines are
        /// copied.
        /// </summary>
        public DynamicDialogViewModel(string title, string[] text, MessageBoxButtons buttonsArray,
            MessageBoxIcon icon)
        {
            initDynamicDialog(title, text, icon);
            SetDialogButtons(buttonsArray);
        }

        /// <summary>
        /// Caller-supplied models are placed in slots from 0 upward, in array order.
        /// </summary>
        public DynamicDialogViewModel(string title, string[] text, DialogButtonModel[] buttonsArray,
                                      MessageBoxIcon icon)
        {
            initDynamicDialog(title, text, icon);

            SetDialogButtons(buttonsArray);
        }

        /// <summary>
        /// Sets the minimum size and the current size to the same value, so the dialog starts at
        /// its minimum.
        /// </summary>
        private void initDynamicDialog(string title, string[] text, MessageBoxIcon icon)
        {
            closeDialogSignal = false;

            _dialogMinSize = new Size(547, 184);
            DialogSize = new Size(547, 184);

            SetSDialogIcon(icon);
            DialogTitle = title;
            // The setter only creates an empty collection when the field is null; the assigned
            // object itself is not stored, and the lines are then added one by one.
            DialogTextList = new ObservableCollection<string>();

            for (int i = 0; i < text.Length; i++)
            {
                DialogTextList.Add(text[i]);
            }
        }

        /// <summary>
        /// Resets all three slots to fresh disabled models, so any slot that is not filled later
        /// stays hidden by setButtonsVisability.
        /// </summary>
        private void intDialogButtons()
        {
            if (Buttons == null)
            {
                Buttons = new DialogButtonModel[3];
            }

            for (int i = 0; i < 3; i++)
            {
                Buttons[i] = new DialogButtonModel{Enabled = false};
            }
        }

        /// <summary>
        /// Runs intDialogButtons before checking the input, so the slots are reset even when the
        /// array is rejected.
        /// </summary>
        private void SetDialogButtons(DialogButtonModel[] buttonsArray)
        {
            intDialogButtons();

            // With four or more buttons, this returns before the commands and visibility arrays
            // are created, leaving all three slots disabled.
            if (buttonsArray.Length > 3)
            {
                log.Error("To Many buttons, DynamicDialog Supports Up to 3 Buttons.");
                return;
            }

            // Only the first model marked Accepted keeps the flag; each later one is logged and
            // set back to false. This changes the caller's own objects.
            var isAcceptkeySet = false;
            foreach (var item in buttonsArray)
            {
                if (item.Accepted)
                {
                    if (isAcceptkeySet)
                    {
                        log.Error("More than one Acceptence button is Ilegal");
                        item.Accepted = false;
                    }
                    isAcceptkeySet = true;
                }
            }



            try
            {
                if (buttonsArray != null && buttonsArray.Length > 0 && buttonsArray.Length <= 3)
                {
                    // Copies index for index. For example, two models fill slots 0 and 1, and slot
                    // 2 keeps its disabled placeholder.
                    for (int i = buttonsArray.Length; i > 0; i--)
                    {
                        Buttons[i - 1] = buttonsArray[i - 1];
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("SetSDialogIcon: {0} ", ex.Message));
                System.Windows.MessageBox.Show(ex.Message);
            }

            // Commands are created after the slots are filled, and each reads its slot only when
            // it runs.
            Button1Command = new RelayCommand<Window>(OnCommand1Choosen);
            Button2Command = new RelayCommand<Window>(OnCommand2Choosen);
            Button3Command = new RelayCommand<Window>(OnCommand3Choosen);

            setButtonsVisability();
        }

        /// <summary>
        /// Fills slots from the right. With fewer than three buttons, the leftmost slots stay
        /// disabled; OK alone, for instance, goes into slot 2.
        /// </summary>
        private void SetDialogButtons(MessageBoxButtons DialogButtonsType)
        {
            intDialogButtons();

            switch (DialogButtonsType)
            {
                case MessageBoxButtons.OK:
                    SetOKButton(Buttons[2]);                    
                    break;

                case MessageBoxButtons.AbortRetryIgnore:
                    SetAbortButton(Buttons[0]);
                    SetRetryButton(Buttons[1]);
                    SetIgnoreButton(Buttons[2]);
                    break;

                case MessageBoxButtons.OKCancel:
                    SetOKButton(_buttons[1]);
                    SetCancelButton(_buttons[2]);
                    break;

                case MessageBoxButtons.YesNo:
                    SetYesButton(Buttons[1]);
                    SetNoButton(Buttons[2]);
                    break;

                case MessageBoxButtons.YesNoCancel:
                    SetYesButton(Buttons[0]);
                    SetNoButton(Buttons[1]);
                    SetCancelButton(Buttons[2]);
                    // SetNoButton marks No as a cancel button, and this clears that again so only
                    // the Cancel slot carries IsCancel in this set.
                    Buttons[1].IsCancel = false;
                    break;

                case MessageBoxButtons.RetryCancel:
                    SetRetryButton(Buttons[1]);
                    SetCancelButton(Buttons[2]);
                    break;

                // For any other enum value, no slot is filled and all three stay disabled.
                default:
                    log.Error(string.Format("SetDialogButtons: DialogButtonsType {0} is not supported ",
                                            DialogButtonsType));
                    break;
            }

            Button1Command = new RelayCommand<Window>(OnCommand1Choosen);
            Button2Command = new RelayCommand<Window>(OnCommand2Choosen);
            Button3Command = new RelayCommand<Window>(OnCommand3Choosen);

            setButtonsVisability();
        }

        /// <summary>
        /// A disabled slot gets false in both arrays, so neither of its styled buttons shows. An
        /// enabled slot shows exactly one of them: blue when IsOKButton is set, gray otherwise.
        /// </summary>
        private void setButtonsVisability()
        {
            GrayButtonIsVisable = new bool[3];
            BlueButtonIsVisable = new bool[3];

            for (int i = 0; i < 3; i++)
            {
                if (Buttons[i].Enabled)
                {
                    if (Buttons[i].IsOKButton)
                    {
                        BlueButtonIsVisable[i] = true;
                        GrayButtonIsVisable[i] = false;
                    }
                    else
                    {
                        GrayButtonIsVisable[i] = true;
                        BlueButtonIsVisable[i] = false;
                    }
                }
            }
        }


        /// <summary>
        /// Only this helper sets IsOKButton, so among the standard sets only OK is drawn blue;
        /// custom models can set the flag themselves.
        /// </summary>
        private void SetOKButton(DialogButtonModel button)
        {
            if (button == null)
            {
                log.Error(string.Format("SetOKButton: DialogButtonModel = Null "));
                return;
            }

            button.DialogResult = DialogResult.OK;
            button.Text = Resources.Properties.Resources.Ok;
            button.Enabled = true;
            // OK is also the accepted button in both sets that contain it.
            button.Accepted = true;
            button.IsOKButton = true;
        }

        /// <summary>
        /// Cancel is never the accepted button and always carries IsCancel.
        /// </summary>
        private void SetCancelButton(DialogButtonModel button)
        {
            if (button == null)
            {
                log.Error(string.Format("SetCancelButton: DialogButtonModel = Null "));
                return;
            }

            button.DialogResult = DialogResult.Cancel;
            button.Text = Resources.Properties.Resources.Cancel;
            button.Enabled = true;
            button.Accepted = false;
            button.IsCancel = true;
        }

        private void SetRetryButton(DialogButtonModel button)
        {
            if (button == null)
            {
                log.Error(string.Format("SetRetryButton: DialogButtonModel = Null "));
                return;
            }

            button.DialogResult = DialogResult.Retry;
            button.Text = Resources.Properties.Resources.Retry;
            button.Enabled = true;
            button.Accepted = false;
        }

        private void SetAbortButton(DialogButtonModel button)
        {
            if (button == null)
            {
                log.Error(string.Format("SetAbortButton: DialogButtonModel = Null "));
                return;
            }

            button.DialogResult = DialogResult.Abort;
            button.Text = Resources.Properties.Resources.Abort;
            button.Enabled = true;
            button.Accepted = false;
        }

        private void SetIgnoreButton(DialogButtonModel button)
        {
            if (button == null)
            {
                log.Error(string.Format("SetIgnoreButton: DialogButtonModel = Null "));
                return;
            }

            button.DialogResult = DialogResult.Ignore;
            button.Text =  Resources.Properties.Resources.Ignore;
            button.Enabled = true;
            button.Accepted = false;
        }

        /// <summary>
        /// Yes is the accepted button in YesNo and YesNoCancel.
        /// </summary>
        private void SetYesButton(DialogButtonModel button)
        {
            if (button == null)
            {
                log.Error(string.Format("SetYesButton: DialogButtonModel = Null "));
                return;
            }

            button.DialogResult = DialogResult.Yes;
            button.Text = Resources.Properties.Resources.Yes;
            button.Enabled = true;
            button.Accepted = true;
        }

        /// <summary>
        /// No is also treated as the cancel button; for YesNoCancel the caller clears this
        /// afterwards.
        /// </summary>
        private void SetNoButton(DialogButtonModel button)
        {
            if (button == null)
            {
                log.Error(string.Format("SetNoButton: DialogButtonModel = Null "));
                return;
            }

            button.DialogResult = DialogResult.No;
            button.Text = Resources.Properties.Resources.No;
            button.Enabled = true;
            button.Accepted = false;

            button.IsCancel = true;
        }

        /// <summary>
        /// Maps the icon type to an image name in another assembly's Resources folder. The WinForms
        /// enum gives Error and Stop the same value as Hand, Warning the same as Exclamation, and
        /// Information the same as Asterisk, so each pair shares an image.
        /// </summary>
        private void SetSDialogIcon(MessageBoxIcon DialogIconType)
        {
            _dialogIconType = DialogIconType;
            string iconPath;
            switch (DialogIconType)
            {
                case MessageBoxIcon.None:
                    iconPath = "message_boxe_icons_message";
                    break;
                case MessageBoxIcon.Hand:
                    iconPath = "message_boxe_icons_error";
                    break;
                case MessageBoxIcon.Question:
                    iconPath = "message_boxe_icons_question";
                    break;
                case MessageBoxIcon.Exclamation:
                    iconPath = "message_boxe_icons_warning";
                    break;
                case MessageBoxIcon.Asterisk:
                    iconPath = "message_boxe_icons_info";
                    break;
                // Any other value leaves the name empty, which produces a file path with nothing
                // before ".png".
                default:
                    iconPath = "";
                    break;
            }

            var uri =
                new Uri(
                    string.Format(
                        "pack://application:,,,/SyreLio.ErrorProcessing;component/Resources/{0}.png",
                        iconPath), UriKind.Absolute);

            // If loading fails, the error is logged and shown in a message box, and DialogIcon
            // keeps its previous value.
            try
            {
                DialogIcon = new BitmapImage(uri);
            }
            catch (Exception ex)
            {
                log.Error(string.Format("SetSDialogIcon: {0} ", ex.Message));
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The result is assigned before CloseDialogSignal is raised, so any handler for that
        /// notification can already read the chosen DialogResult.
        /// </summary>
        private void OnCommand1Choosen(Window window)
        {
            if (Buttons!=null && Buttons[0] != null)
            {
                DynamicDialogResult = Buttons[0].DialogResult;
            }

            // The dialog is signalled to close even when no result could be read, in which case
            // DynamicDialogResult keeps its previous value.
            CloseDialogSignal = true;
        }

        private void OnCommand2Choosen(Window window)
        {
            if (Buttons != null && Buttons[0] != null)
            {
                DynamicDialogResult = Buttons[1].DialogResult;
            }

            CloseDialogSignal = true;
        }

        private void OnCommand3Choosen(Window window)
        {
            if (Buttons != null && Buttons[0] != null)
            {
                DynamicDialogResult = Buttons[2].DialogResult;
            }

            CloseDialogSignal = true;
        }

        #endregion

        #region Properties

        public object DialogIcon { get; set; }

        /// <summary>
        /// Holds the result of the last button clicked; before any click it is the enum's default.
        /// </summary>
        public DialogResult DynamicDialogResult { get; set; }

        public ICommand Button1Command { get; set; }

        public ICommand Button2Command { get; set; }

        public ICommand Button3Command { get; set; }

        /// <summary>
        /// Indexed by slot, like Buttons; both arrays are replaced each time setButtonsVisability
        /// runs.
        /// </summary>
        public bool[] GrayButtonIsVisable { get; set; }

        public bool[] BlueButtonIsVisable { get; set; }


        public ObservableCollection<string> DialogTextList { get { return _dialogTextList; } set{ if (_dialogTextList == null) 
                {_dialogTextList = new ObservableCollection<string>(); }
            }
        }

        public string DialogTitle { get; set; }

        public DialogButtonModel[] Buttons
        {
            get { return _buttons; }
            set
            {
                if (_buttons == null)
                {
                    _buttons = new DialogButtonModel[3];
                }

                _buttons = value;
            }
        }

        /// <summary>
        /// Neither size property raises a change notification, so changes after binding are not
        /// pushed to the view.
        /// </summary>
        public Size DialogSize
        {
            get { return _dialogSize; }
            set { _dialogSize = value; }
        }

        public Size DialogMinSize
        {
            get { return _dialogMinSize; }
            set { _dialogMinSize = value; }
        }

        /// <summary>
        /// Setting this always raises PropertyChanged, even when the value does not change.
        /// </summary>
        public bool CloseDialogSignal
        {
            get { return closeDialogSignal; }
            set
            {
                closeDialogSignal = value;
                OnPropertyChanged("CloseDialogSignal");
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Exceptions thrown by subscribers are caught here, logged and shown in a message box, so
        /// they do not reach the code that set the property.
        /// </summary>
        public void OnPropertyChanged(string propName)
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propName));
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("SetSDialogIcon: {0} ", ex.Message));
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        #endregion
    }
}
