namespace SyreLio.Core.Base.Utils
{
    /// <summary>
    /// Bridges between WPF and Windows Forms input.
    /// </summary>
    public static class GuiUtils
    {
        /// <summary>
        /// The same key press as Windows Forms describes it: the key with the modifiers held.
        /// </summary>
        public static System.Windows.Forms.KeyEventArgs GetWinFormsKeyEventArgs(System.Windows.Input.KeyEventArgs e)
        {
            var key = e.Key == System.Windows.Input.Key.System ? e.SystemKey : e.Key;
            var keys = (System.Windows.Forms.Keys)System.Windows.Input.KeyInterop.VirtualKeyFromKey(key);
            var modifiers = e.KeyboardDevice.Modifiers;
            if ((modifiers & System.Windows.Input.ModifierKeys.Shift) != 0)
            {
                keys |= System.Windows.Forms.Keys.Shift;
            }

            if ((modifiers & System.Windows.Input.ModifierKeys.Control) != 0)
            {
                keys |= System.Windows.Forms.Keys.Control;
            }

            if ((modifiers & System.Windows.Input.ModifierKeys.Alt) != 0)
            {
                keys |= System.Windows.Forms.Keys.Alt;
            }

            return new System.Windows.Forms.KeyEventArgs(keys);
        }
    }
}
