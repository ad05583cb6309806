namespace SyreLio.Core.UI.WPF.CreateEnvironmentDialog
{
    /// <summary>
    /// Represents a method that handles a creation of a environment
    /// </summary>
    public delegate void CreateEnvironmentHandler(object sender, CreateEnvironmentEventArgs eventArgs);
}
