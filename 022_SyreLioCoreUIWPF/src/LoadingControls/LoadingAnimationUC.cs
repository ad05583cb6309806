namespace SyreLio.Core.UI.WPF.LoadingControls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A running (indeterminate) progress bar to lay over content that is still loading.
    /// </summary>
    public class LoadingAnimationUC : UserControl
    {
        public LoadingAnimationUC()
        {
            Content = new ProgressBar { IsIndeterminate = true, Height = 14, MinWidth = 120, VerticalAlignment = VerticalAlignment.Center };
        }
    }
}
