namespace SyreLio.Core.UI.WPF.NavigationPane.Utils
{
    using System;
    using System.Windows;
    using SyreLio.Core.UI.WPF.Properties;

    /// <summary>
    /// Shrinks its owner to a narrow strip and gives the owner back the width it had before.
    /// The owner must implement IMinimizeHelped.
    /// </summary>
    public class MinimizeHelper
    {
        private readonly FrameworkElement _owner;
        private double _restoreWidth = double.NaN;

        public MinimizeHelper(FrameworkElement owner)
        {
            if (!(owner is IMinimizeHelped))
            {
                throw new ArgumentException(NPR.Error_MinimizeHelperOwner, "owner");
            }

            _owner = owner;
            MinimizedWidth = 32;
        }

        /// <summary>
        /// Width of the owner while minimized.
        /// </summary>
        public double MinimizedWidth { get; set; }

        public bool IsMinimized { get; private set; }

        /// <summary>
        /// Width the owner gets back on Restore (NaN when it was sized automatically).
        /// </summary>
        public double RestoreWidth
        {
            get { return _restoreWidth; }
        }

        public void Minimize()
        {
            if (IsMinimized)
            {
                return;
            }

            _restoreWidth = _owner.Width;
            _owner.Width = MinimizedWidth;
            IsMinimized = true;
        }

        public void Restore()
        {
            if (!IsMinimized)
            {
                return;
            }

            _owner.Width = _restoreWidth;
            IsMinimized = false;
        }
    }
}
