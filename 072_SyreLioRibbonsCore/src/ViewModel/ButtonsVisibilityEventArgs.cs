using System;

namespace SyreLio.Ribbons.Core.ViewModel
{
    /// <summary>
    /// Names the change in the connected devices that ButtonsVisibility raised.
    /// </summary>
    public class ButtonsVisibilityEventArgs : EventArgs
    {
        public ButtonsVisibilityEventType visibilityEventType;

        public ButtonsVisibilityEventArgs(ButtonsVisibilityEventType eventType)
        {
            visibilityEventType = eventType;
        }
    }
}
