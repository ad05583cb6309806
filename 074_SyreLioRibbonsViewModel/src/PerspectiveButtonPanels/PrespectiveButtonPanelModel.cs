/*
 * Holds the bindable state of one perspective slot button: a checked flag, text, an image path and
 * a tooltip. Each setter stores the value and then raises PropertyChanged with its property name,
 * even when the value is unchanged, so bound controls are notified on every assignment. Clear
 * resets the whole slot in one call.
 */
using System.ComponentModel;

namespace SyreLio.Ribbons.ViewModel.PerspectiveButtonPanels
{
    public class PrespectiveButtonPanelModel : INotifyPropertyChanged
    {
        #region Feilds
        string text;
        string image;
        string tooltip;

        /// <summary>
        /// Read by the owning model to build the list of selected indexes, and reset there to keep
        /// single or two-slot selection.
        /// </summary>
        bool cheked;

        #endregion

        #region Properties



        public bool Cheked
        {
            get
            {
                return cheked;
            }

            set
            {
                cheked = value;
                OnPropertyChanged("Cheked");
            }
        }

        public string Text
        {
            get
            {
                return text;
            }

            set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }
        public string Image
        {
            get
            {
                return image;
            }

            set
            {
                image = value;
                OnPropertyChanged("Image");
            }
        }

        public string Tooltip
        {
            get
            {
                return tooltip;
            }

            set
            {
                tooltip = value;
                OnPropertyChanged("Tooltip");
            }
        }



        #endregion

        #region Utility
        #region Clear Text

        /// <summary>
        /// Empties the text and image and unchecks the slot; the tooltip becomes the given label,
        /// which the owning model passes as the slot's one-based number, such as "2" for index 1.
        /// Each assignment goes through its setter, so four PropertyChanged events are raised in
        /// that order.
        /// </summary>
        public void Clear(string toolTipNum)
        {
            Text = string.Empty;
            Image = string.Empty;
            Tooltip = toolTipNum;
            Cheked = false;
        }
        #endregion
        #endregion
        #region INotifyPropertyChanged
        /// <summary>
        /// Occurs when a bindable property of this class changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }

}
