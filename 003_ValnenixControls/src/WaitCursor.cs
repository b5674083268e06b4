using System;
using System.Windows.Forms;

namespace Valnenix.Controls
{
	/// <summary>
	/// This class provides display services for indicating the system is in a wait state.
	/// </summary>
	public class WaitCursor : IDisposable
	{
		/// <summary>
		/// Shared by all instances so that nested waits work. Only the outermost instance records
		/// the cursor, and it is restored when the count returns to zero.
		/// </summary>
		private static int ourWaitCursorCount = 0;
		private bool disposed = false;
		private static Cursor ourPreviousCursor;

		public WaitCursor()
		{
			if (ourWaitCursorCount == 0)
			{
				ourPreviousCursor = Cursor.Current;
			}
			ourWaitCursorCount += 1;

			Cursor.Current = Cursors.WaitCursor;
		}

		~WaitCursor()
		{
			Dispose(false);
		}

		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					// Only an explicit Dispose decrements the count and can restore the cursor.
					ourWaitCursorCount -= 1;
					if (0 == ourWaitCursorCount)
					{
						Cursor.Current = ourPreviousCursor;
					}
				}
				disposed = true;
			}
		}

		public void Dispose()
		{
			// Call the private dispose method
			Dispose(true);
			// Prevent the finalize from being called.
			GC.SuppressFinalize(this);
		}
	}
}
