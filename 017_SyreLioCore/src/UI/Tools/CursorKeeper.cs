using System;
using System.Windows.Forms;

namespace SyreLio.Core.UI.Tools
{
	/// <summary>
	/// CursorKeeper / Cursor owner using 'using' statements
    /// 'Cursor Current;
    /// 'Current = Cursors.WaitCursor;
    ///    Do slow stuff
    ///    Current = OriginalCursor;
    ///    Same thing in more convenient syntax`
	/// using (new CursorKeeper(Cursors.WaitCursor))
	/// {
	///     'Do slow stuff
	///     '...
	/// }
	/// </summary>
	public class CursorKeeper : IDisposable
	{
		private readonly Cursor originalCursor;

		/// <summary>
		/// Saves whatever cursor is current, so nested keepers each put back their own level as
		/// their using blocks end.
		/// </summary>
		public CursorKeeper(Cursor newCursor)
		{
			//save the current cursor
			originalCursor = Cursor.Current;

			//update the cursor
			Cursor.Current = newCursor;
		}

		public CursorKeeper() : this(Cursors.WaitCursor)
		{
		}

		private bool isDisposed;

		//Protected Implementation of Dispose pattern. 
		protected virtual void Dispose(bool disposing)
		{
			// A second Dispose returns here, so the saved cursor is put back at most once.
			if (isDisposed) return;

			isDisposed = true;

			//restore the saved cursor
			if (disposing)
				Cursor.Current = this.originalCursor;
		}

		//Public implementation of Dispose pattern callable by consumers. 
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
