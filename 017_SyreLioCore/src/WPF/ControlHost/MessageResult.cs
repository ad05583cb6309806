namespace SyreLio.Core.WPF.ControlHost
{
    /// <summary>
    /// The button that closed a host window or message panel. None means the window was closed
    /// another way. The dialogs pass their labels Cancel/No first and OK/Yes second, so those
    /// names stand for the first and second button.
    /// </summary>
    public enum MessageResult
    {
        None = 0,
        FirstButton = 1,
        SecondButton = 2,
        ThirdButton = 3,
        Button1 = FirstButton,
        Button2 = SecondButton,
        Button3 = ThirdButton,
        Cancel = FirstButton,
        No = FirstButton,
        OK = SecondButton,
        Ok = SecondButton,
        Yes = SecondButton
    }
}
