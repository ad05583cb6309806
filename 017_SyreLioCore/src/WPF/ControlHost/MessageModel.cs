namespace SyreLio.Core.WPF.ControlHost
{
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Windows.Media;

    /// <summary>
    /// Content of a message panel: title, text, icon, button labels (first button first) and the
    /// button that is preselected before and pressed after showing.
    /// </summary>
    public class MessageModel : INotifyPropertyChanged
    {
        private string title;
        private string text;
        private MessageIcon icon;
        private ImageSource image;
        private string[] buttons;
        private MessageResult result;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title
        {
            get { return this.title; }
            set { this.title = value; this.OnPropertyChanged("Title"); }
        }

        public string Text
        {
            get { return this.text; }
            set { this.text = value; this.OnPropertyChanged("Text"); }
        }

        public MessageIcon Icon
        {
            get { return this.icon; }
            set { this.icon = value; this.OnPropertyChanged("Icon"); this.OnPropertyChanged("IconMB"); }
        }

        /// <summary>
        /// Gets or sets the picture shown for MessageIcon.Image.
        /// </summary>
        public ImageSource Image
        {
            get { return this.image; }
            set { this.image = value; this.OnPropertyChanged("Image"); }
        }

        public string[] Buttons
        {
            get { return this.buttons; }
            set { this.buttons = value; this.OnPropertyChanged("Buttons"); }
        }

        public MessageResult Result
        {
            get { return this.result; }
            set { this.result = value; this.OnPropertyChanged("Result"); }
        }

        /// <summary>
        /// Gets the message box icon matching Icon; a picture shows as information.
        /// </summary>
        public MessageBoxIcon IconMB
        {
            get
            {
                switch (this.Icon)
                {
                    case MessageIcon.Information:
                    case MessageIcon.Image:
                        return MessageBoxIcon.Information;
                    case MessageIcon.Warning:
                        return MessageBoxIcon.Warning;
                    case MessageIcon.Error:
                        return MessageBoxIcon.Error;
                    case MessageIcon.Question:
                        return MessageBoxIcon.Question;
                    default:
                        return MessageBoxIcon.None;
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
