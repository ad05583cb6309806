namespace SyreLio.Core.UI.Decorator
{
    /// <summary>
    /// Applies the application theme to a set of Windows Forms controls.
    /// </summary>
    public interface IDecorator
    {
        /// <summary>
        /// Gets or sets the controls to decorate.
        /// </summary>
        System.Windows.Forms.Control[] Controls { get; set; }

        /// <summary>
        /// Decorates the controls.
        /// </summary>
        void Decorate();
    }
}
