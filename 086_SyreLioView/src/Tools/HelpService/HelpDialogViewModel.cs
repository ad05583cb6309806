/*
 * Holds the help link for the help dialog and defines a BindableSource attached property that
 * turns a string into a WebBrowser navigation. Setting Link raises PropertyChanged, which
 * HelpDialog listens to so it can come forward. Assigning a string to BindableSource on a
 * WebBrowser sets that browser's Source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common.Logging;
using System.ComponentModel;

namespace SyreLio.View.Tools.HelpService
{
    public class HelpDialogViewModel : INotifyPropertyChanged
    {

        public static readonly DependencyProperty BindableSourceProperty =
        DependencyProperty.RegisterAttached("BindableSource", 
        typeof(object), 
        typeof(HelpDialogViewModel),
        new UIPropertyMetadata(null, OnPropertyChanged));

        /// <summary>
        /// Only WebBrowser targets react, and any other object is ignored. The value must be a
        /// string holding an absolute URI. A null, non-string or malformed value makes the Uri
        /// constructor throw, and that exception is logged rather than passed on, which leaves
        /// Source unchanged.
        /// </summary>
        protected static void OnPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            WebBrowser webBrowser = o as WebBrowser;
            if (webBrowser != null)
            {
                try
                {
                    string sValue = e.NewValue as string;
                    Uri uri = new Uri(sValue);
                    webBrowser.Source = uri;
                }
                catch (Exception ex)
                {
                    log.Error("Exception= " + ex);
                }
            }
        }
        
        public string Link
        {
            get { return _link; }
            // The notification fires on every set, even if the value has not changed, so assigning
            // the same link again still wakes the dialog.
            set { _link = value; NotifyPropertyChanged("Link"); }
        }
        string _link;

        public static string GetBindableSource(DependencyObject obj)
        {            
            return (string)obj.GetValue(BindableSourceProperty); 
        }

        public static void SetBindableSource(DependencyObject obj, string value)
        {
            obj.SetValue(BindableSourceProperty, value);
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        } 
        #endregion
        
        private static readonly ILog log = LogManager.GetLogger(typeof(HelpDialogViewModel));

    }
}
