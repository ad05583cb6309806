/*
 * A WinForms list box for a growing text log, with static helpers that read, select, insert and
 * delete items by sending list box messages to a window handle. After StartThread, strings
 * arriving as add-string messages are not added directly: WndProc puts them into a locked queue. A
 * background task takes one string from that queue per pass, trims the oldest item on the UI
 * thread and appends the new one, then sleeps for a delay set by IsVisible. Cancelling the token
 * ends the loop, and the loop then drops the queue so WithThread turns false again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;

namespace SyreLio.GmasIEC61131Programming.View.Output
{
    // Threaded BoxList
    // Whenever win32 messages are needed this class can be used instead of the a List

    public class ListBoxEx : ListBox
    {
        // Members

        private const int ItemsMaxNumber = 1000;
        /// <summary>
        /// Pause in milliseconds between worker passes, so each pass handles at most one queued
        /// string: about 40 per second in the foreground and about 10 in the background, before
        /// Invoke time.
        /// </summary>
        private const int ItemsTimeoutForeground = 25;
        private const int ItemsTimeoutBackground = 100;

        // List box messages

        private const int LB_ADDSTRING = 0x0180;
        private const int LB_INSERTSTRING = 0x0181;
        private const int LB_DELETESTRING = 0x0182;
        private const int LB_RESETCONTENT = 0x0184;
        private const int LB_SETCURSEL = 0x0186;
        private const int LB_GETCURSEL = 0x0188;
        private const int LB_GETTEXT = 0x0189;
        private const int LB_GETTEXTLEN = 0x018A;
        private const int LB_GETCOUNT = 0x018B;

        /// <summary>
        /// Read on every worker pass, so changing IsVisible takes effect after the current sleep.
        /// </summary>
        private int itemsTimeout = ItemsTimeoutBackground;

        // Message queue

        private Queue<string> itemsQueue = null;

        // Thread

        private CancellationTokenSource tokenSrc = null;
        /// <summary>
        /// Copied from tokenSrc so that the worker loop can poll it without touching the source.
        /// </summary>
        private CancellationToken token;
        private Task task = null;

        // Constructor

        public ListBoxEx(bool withThread
        ) {
        }

        public void StartThread()
        {
            // A non-null queue means a worker already exists, so a second call starts no second
            // task.
            if (WithThread)
            {
                return;
            }

            itemsQueue = new Queue<string>();

            tokenSrc = new CancellationTokenSource();
            token = tokenSrc.Token;
            // The queue must exist before the task starts, because the first pass locks it.
            task = Task.Factory.StartNew(WndMsgsThread, token);
        }
        

        public bool WithThread {
            get {
                return itemsQueue != null;
            }
        }

        public void CancelThread() {
            // Only asks the loop to stop; it notices at its next check after sleeping, and
            // WithThread stays true until then.
            if (tokenSrc == null || task == null || task.IsCompleted) {
                return;
            }

            tokenSrc.Cancel();
        }

        public void ClearMessageQueue() {
            if (!WithThread) {
                return;
            }

            // Drops strings that are still waiting; items already shown stay in the list.
            lock (itemsQueue) {
                itemsQueue.Clear();
            }
        }

        public bool IsVisible
        {
            get
            {
                return itemsTimeout == ItemsTimeoutForeground;
            }
            set
            {
                itemsTimeout = value ? ItemsTimeoutForeground : ItemsTimeoutBackground;
            }
        }

        // Dispose

        protected override void Dispose(
            bool disposing
        ) {
            // Stops the worker so that it does not keep invoking onto a disposed control.
            if (disposing && WithThread) {
                CancelThread();
            }

            base.Dispose(disposing);
        }

        // Message queue access

        protected override void WndProc(
            ref Message msg
        ) {
            // LParam carries a pointer to the text. The text is copied into the queue and the base
            // handler never sees the message, so the worker adds the item later instead.
            if (msg.Msg == LB_ADDSTRING && WithThread) {
                lock (itemsQueue) {
                    itemsQueue.Enqueue(Marshal.PtrToStringAuto(msg.LParam));
                }

            } else {
                base.WndProc(ref msg);
            }
        }

        // Thread

        private void WndMsgsThread() {
            while (!this.token.IsCancellationRequested) {
                string msg = string.Empty;
                // The check and the dequeue sit under one lock because WndProc enqueues from the
                // UI thread.
                lock (itemsQueue) {
                    if (this.itemsQueue.Count > 0) {
                        msg = this.itemsQueue.Dequeue();
                    }
                }

                // A queued empty string is dropped here without being shown.
                if (!String.IsNullOrEmpty(msg)) {
                    // The trim runs before the insert. At 1001 items, one is deleted and one
                    // added, so through this path the list settles at 1001 items.
                    DeleteFirstListBoxItem();
                    InsertTextItem(msg);
                }
                Thread.Sleep(this.itemsTimeout);
            }

            // Stopped

            this.itemsQueue = null;
        }

        // List box manupulation

        public bool AddTextItem(
            string item, bool select = true
        ) {
            try {
                // Any exception, such as a disposed control, is turned into a false return.
                this.Items.Add(item);
                if (select) {
                    SelectLastListBoxItem(this.Handle);
                }

                return true;

            } catch {
                return false;
            }
        }

        // Insert in the end of the list box

        private delegate void StringParamDelegate(string msg);
        public void InsertTextItem(string msg) {
            if (this.InvokeRequired) {
                // Invoke blocks the worker until the UI thread has inserted the text, so items
                // appear in queue order.
                this.Invoke(new StringParamDelegate(InsertTextItem), new object[] { msg });
                return;
            }

            // An index of -1 appends at the end without sorting, and the new last item is then
            // selected so the list scrolls to it.
            CWnd.SendMessage(this.Handle, LB_INSERTSTRING, -1, new StringBuilder(msg));
            SelectLastListBoxItem(this.Handle);
        }

        private delegate  void  VoidDelegate();

        public void DeleteFirstListBoxItem()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new VoidDelegate(DeleteFirstListBoxItem));
                return;
            }
            // Limit queue list

            if (GetListBoxItemsCount(this.Handle) > ItemsMaxNumber)
            {
                // Only index 0 is removed, at most once per call, so the list shrinks by one item
                // at a time.
                DeleteListBoxItem(this.Handle, 0);
            }
        }
        // Delete all content from list box

        public static int ResetListBoxContent(
            IntPtr hWnd
        ) {
            return CWnd.SendMessage(hWnd, LB_RESETCONTENT, 0, IntPtr.Zero);
        }

        // Select item

        public static int GetListBoxSelectedItem(
            IntPtr hWnd
            ) {
            // Returns -1 when nothing is selected.
            return CWnd.SendMessage(hWnd, LB_GETCURSEL, 0, IntPtr.Zero);
        }

        public static void SetListBoxSelectedItem(
            IntPtr hWnd, int index
            ) {
            CWnd.SendMessage(hWnd, LB_SETCURSEL, index, IntPtr.Zero);
        }

        public static void SelectLastListBoxItem(
            IntPtr hWnd
        ) {
            int count = GetListBoxItemsCount(hWnd);
            // On an empty list there is no last index to select, so the call is skipped.
            if (count > 0) {
                SetListBoxSelectedItem(hWnd, count - 1);
            }
        }

        public static void SelectFirstListBoxItem(
            IntPtr hWnd
        ) {
            int count = GetListBoxItemsCount(hWnd);
            if (count > 0) {
                SetListBoxSelectedItem(hWnd, 0);
            }
        }

        // Get or Set line of text

        public static string GetListBoxItemText(
            IntPtr hWnd,
            int index
        ) {
            // The buffer holds at least 4096 characters, or the item's length plus terminator.
            int length = CWnd.SendMessage(hWnd, LB_GETTEXTLEN, index, IntPtr.Zero);
            // When the index is invalid the length query returns -1, so the buffer is simply 4096.
            StringBuilder sb = new StringBuilder(Math.Max(4096, length + 1));
            CWnd.SendMessage(hWnd, LB_GETTEXT, index, sb);
            return sb.ToString();
        }

        public static void SetListBoxItemText(
            IntPtr hWnd,
            String msg,
            int index = -1
        ) {
            // Inserts a new item at index instead of replacing the text already there; -1 appends.
            CWnd.SendMessage(hWnd, LB_INSERTSTRING, index, new StringBuilder(msg));
        }

        public static string GetListBoxSelectedItemText(
            IntPtr hWnd
        ) {
            // With no selection, index is -1 and the text comes from an invalid index.
            int index = GetListBoxSelectedItem(hWnd);
            return GetListBoxItemText(hWnd, index);
        }

        // Number of lines

        public static int GetListBoxItemsCount(
            IntPtr hWnd
        ) {
            return CWnd.SendMessage(hWnd, LB_GETCOUNT, 0, IntPtr.Zero);
        }

        // Delete text line

        public static int DeleteListBoxItem(
             IntPtr hWnd, int index = 0
        ) {
            return CWnd.SendMessage(hWnd, LB_DELETESTRING, index, 0);
        }   
       
        // Get all lines and make a string with CR/LF

        public static string GetListBoxText(
            IntPtr hWnd
        ) {
            string text = string.Empty;

            int count = GetListBoxItemsCount(hWnd);

            for (int index = 0; index < count; index++) {
                // A separator is added only once text is non-empty, so leading empty items vanish:
                // items "", "a", "b" give "a\r\nb".
                if (!String.IsNullOrEmpty(text)) {
                    text += "\r\n";
                }

                text += GetListBoxItemText(hWnd, index);
            }

            return text;
        }

        // Get all lines to a List of strings

        public static int GetListBoxLines(
            IntPtr hWnd, out List<string> lines
        ) {
            lines = new List<string>();

            int count = GetListBoxItemsCount(hWnd);

            for (int index = 0; index < count; index++) {
                lines.Add(GetListBoxItemText(hWnd, index));
            }

            // The count read before the loop is returned, which includes empty lines.
            return count;
        }

        // Get filtered lines to a List of strings

        public static int GetListBoxLines(
            IntPtr hWnd, string filter, out List<string> lines
        ) {
            lines = new List<string>();

            int count = GetListBoxItemsCount(hWnd);

            int outcount = 0;

            for (int index = 0; index < count; index++) {
                string line = GetListBoxItemText(hWnd, index);
                if (!string.IsNullOrEmpty(line)) {
                    // A line is kept only when it starts with the filter, ignoring case: "err"
                    // keeps "ERROR x" but not "An error". An empty filter keeps every non-empty
                    // line.
                    if (string.IsNullOrEmpty(filter) ||
                        line.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) == 0
                    ) {
                        lines.Add(line);
                        outcount++;
                    }
                }
            }

            // Only kept lines are counted, so the result can be smaller than the item count.
            return outcount;
        }

        // Copy full lines to clipboard

        public static string CopyListBoxTextToClipboard(
            IntPtr hWnd
        ) {
            string text = GetListBoxText(hWnd);

            if (!string.IsNullOrEmpty(text)) {
                // An empty list leaves the clipboard as it was.
                Clipboard.SetDataObject(text);
            }

            return text;
        }
    }
}
