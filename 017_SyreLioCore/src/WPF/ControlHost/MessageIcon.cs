namespace SyreLio.Core.WPF.ControlHost
{
    /// <summary>
    /// The icon of a message panel; Image shows the model's own picture.
    /// </summary>
    public enum MessageIcon
    {
        None,
        Information,
        Warning,
        Error,
        Question,
        Image
    }
}
