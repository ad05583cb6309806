namespace SyreLio.Core.WPF.ControlHost
{
    /// <summary>
    /// Receives the result of a validation: an empty Error means the input is valid.
    /// </summary>
    public interface IDataErrorProvider
    {
        string Error { get; set; }
    }

    /// <summary>
    /// Checks the text of an input panel and reports a problem through errorProvider.Error.
    /// </summary>
    public delegate void ValidateTextHandler(string value, IDataErrorProvider errorProvider);
}
