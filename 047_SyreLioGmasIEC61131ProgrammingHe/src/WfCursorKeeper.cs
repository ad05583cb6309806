/*
 * Swaps the Windows Forms cursor for an object's lifetime and restores the previous cursor on
 * Dispose, so a using block can wrap work in a busy cursor.
 */
using System;
using System.Windows.Forms;

namespace SyreLio.GmasIEC61131Programming.Helper.Tools
{
    public class WfCursorKeeper : IDisposable
    {
        #region Private Fields

        private readonly Cursor originalCursor;

        private bool isDisposed;

        #endregion Private Fields

        #region Public Constructors

        public WfCursorKeeper(Cursor newCursor)
        {
            // Captured before the swap so Dispose can restore it.
            this.originalCursor = Cursor.Current;
            Cursor.Current = newCursor;
        }

        /// <summary>
        /// Defaults to the wait cursor.
        /// </summary>
        public WfCursorKeeper()
            : this(Cursors.WaitCursor)
        {
        }

        #endregion Public Constructors

        #region Protected Methods

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so the cursor is restored only once.
            if (this.isDisposed)
            {
                return;
            }

            this.isDisposed = true;
            // A call with false only marks the object disposed and leaves the cursor unchanged.
            if (disposing)
            {
                Cursor.Current = this.originalCursor;
            }
        }

        #endregion Protected Methods

        #region Public Methods

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Public Methods
    }
}
