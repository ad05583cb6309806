/*
 * Trigger action that points the associated WebBrowser at the update-and-news page from the
 * current settings, only while no source is set, so later triggers don't reload it.
 */
using System;
using System.Windows.Controls;
using SyreLio.Core.Model;

namespace SyreLio.Ribbons.Core.View.Backstage.Action
{
    public class InitWebBrowserSource :  System.Windows.Interactivity.TargetedTriggerAction<WebBrowser>
    {
        protected override void Invoke(object parameter)
        {
            WebBrowser webBrowser = this.AssociatedObject as WebBrowser;
            if (webBrowser.Source == null)
            {
                webBrowser.Source = new Uri(EASApplicationContext.Instance.CurrentSettingsModel.FileLocationsSettings.UpdateAndNewsPage);
            }
        }

    }
}
