namespace SyreLio.Core.UI.WPF.Converters
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interface for any object that wishes to provide a rowInde relativly to an <see cref="IndexConverter"/> 
    /// </summary>
    public interface IRowIndexProvider
    {
        /// <summary>
        /// The provided row index
        /// </summary>
        int RowIndex { get; set; }
    }
}
