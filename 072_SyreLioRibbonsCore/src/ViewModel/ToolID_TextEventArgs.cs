/*
 * Event data carrying a single tool ID and text item.
 */
using System;
using SyreLio.Tools.Model;

namespace SyreLio.Ribbons.Core.ViewModel
{
    public class ToolID_TextEventArgs : EventArgs
    {
        public ToolID_Text ToolIDText { get; set; }
    }
}
