using System.Windows.Input;

namespace SyreLio.Ribbons.Core.ViewModel.Backstage
{
    /// <summary>
    /// View model of the ribbon's backstage (the application menu page).
    /// </summary>
    public abstract class BackStageViewModel
    {
        /// <summary>
        /// Whether the backstage is the one of the remote drive view.
        /// </summary>
        public abstract bool IsRDVBackstage { get; }

        /// <summary>
        /// Opens the settings page.
        /// </summary>
        public ICommand OpenSettingsCommand { get; set; }
    }
}
