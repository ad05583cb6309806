using System.ComponentModel;
using System.Drawing;

namespace SyreLio.Ribbons.Core.ViewModel
{
    /// <summary>
    /// The contextual group a ribbon tab is shown in: tabs whose groups have the same text share
    /// one coloured group on the ribbon.
    /// </summary>
    public class TabGroupModel : INotifyPropertyChanged
    {
        private string _tabGroupText;

        /// <summary>
        /// Header of the group; bound to the group's header, so a change shows at once.
        /// </summary>
        public string TabGroupText
        {
            get { return _tabGroupText; }
            set
            {
                _tabGroupText = value;
                OnPropertyChanged("TabGroupText");
            }
        }

        /// <summary>
        /// Colour of the group; the ribbon draws it partly transparent.
        /// </summary>
        public Color TabGroupColor { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
