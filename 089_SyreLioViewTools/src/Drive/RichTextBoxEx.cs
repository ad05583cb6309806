/*
 * A RichTextBox that pastes only plain text on Ctrl+V and Shift+Insert. It also raises a Refresh
 * event each time a WM_PAINT message arrives, before the base control handles that message.
 * Subscribers to that event are added and removed with a lock-free compare-exchange loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SyreLio.View.Tools.Drive
{
    public class RichTextBoxEx : RichTextBox
    {
        const int WM_PAINT = 15;
        Font defaultfont;
        protected override bool ProcessCmdKey(ref Message m, Keys keyData)
        {
            // Both paste shortcuts are caught here. Returning true marks the key as handled, so
            // the base control does not also run its own paste, which could bring in formatting.
            if (keyData == (Keys.V | Keys.Control) ||
            keyData == (Keys.Shift | Keys.Insert))
            {
                Paste(DataFormats.GetFormat(DataFormats.Text));

                return true;
            }

            return base.ProcessCmdKey(ref m, keyData);
        }

        public RichTextBoxEx()
        {
            defaultfont = this.Font;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Call OnPaint on the base class
            base.OnPaint(e);
        }
        EventHandler refreshHandler;
        public event EventHandler Refresh
        {
            add
            {
                EventHandler h;
                // The loop retries until no other thread has replaced the delegate between the
                // read and the swap, so concurrent adds or removes do not lose a subscriber.
                do { h = refreshHandler; }
                while (System.Threading.Interlocked.CompareExchange(ref refreshHandler, (EventHandler)Delegate.Combine(h, value), h) != h);
            }
            remove
            {
                EventHandler h;
                do { h = refreshHandler; }
                while (System.Threading.Interlocked.CompareExchange(ref refreshHandler, (EventHandler)Delegate.Remove(h, value), h) != h);
            }
        }

        protected override void WndProc(ref Message m)
        {
            int msg = m.Msg;
            // Handlers run on every WM_PAINT (15) and before base painting, so they see the
            // control's state before it redraws.
            if (msg == WM_PAINT && refreshHandler != null)
            {
                refreshHandler(this, System.EventArgs.Empty);
            }

            base.WndProc(ref m);
        }
    } // end of RichTextBoxEx  

}
