using System;

// ReSharper disable once CheckNamespace
namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// The new bounds of a range selection.
    /// </summary>
    public class RangeSelectionChangedEventArgs : EventArgs
    {
        public RangeSelectionChangedEventArgs(double start, double end)
        {
            Start = start;
            End = end;
        }

        public double Start { get; private set; }

        public double End { get; private set; }
    }
}
