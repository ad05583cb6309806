/*
 * Event data carrying old and new selected indexes and a settable Cancel flag, all filled by the
 * constructor.
 */
using System;

namespace SyreLio.Core.UI.WPF.NavigationPane.Controls
{
    public class CanSelectedChangingEventArgs : EventArgs
    {
        public int NewSelected { get; set; }
        public int OldSelected { get; set; }
        public Boolean Cancel { get; set; }

        public CanSelectedChangingEventArgs(int newSelected, int olsSelected, Boolean cancel)
        {
            NewSelected = newSelected;
            OldSelected = olsSelected;
            Cancel = cancel;
        }
    }
}
