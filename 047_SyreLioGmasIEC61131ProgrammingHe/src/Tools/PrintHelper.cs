using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SyreLio.GmasIEC61131Programming.Helper.Tools
{
    /// <summary>
    /// Prints what a control or a native editor window shows: its picture is taken, then printed
    /// on one page, either after a print dialog or from a print preview.
    /// </summary>
    public static class PrintHelper
    {
        public static void PrintControlWithDialog(Control control, bool fitToPage, int marginLeft, int marginTop)
        {
            PrintWithDialog(PrintWin32Document.FromControl(control, fitToPage, marginLeft, marginTop));
        }

        public static void PrintControlWithDialog(IntPtr handle, bool fitToPage, int marginLeft, int marginTop)
        {
            PrintWithDialog(PrintWin32Document.FromWindow(handle, fitToPage, marginLeft, marginTop));
        }

        public static void PrintControlWithPreview(Control control, bool fitToPage, int marginLeft, int marginTop)
        {
            PrintWithPreview(PrintWin32Document.FromControl(control, fitToPage, marginLeft, marginTop));
        }

        public static void PrintControlWithPreview(IntPtr handle, bool fitToPage, int marginLeft, int marginTop)
        {
            PrintWithPreview(PrintWin32Document.FromWindow(handle, fitToPage, marginLeft, marginTop));
        }

        private static void PrintWithDialog(PrintWin32Document document)
        {
            if (document == null)
            {
                return;
            }

            using (document)
            using (var dialog = new PrintDialog { Document = document, UseEXDialog = true })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    document.Print();
                }
            }
        }

        private static void PrintWithPreview(PrintWin32Document document)
        {
            if (document == null)
            {
                return;
            }

            using (document)
            using (var dialog = new PrintPreviewDialog { Document = document })
            {
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// A one-page document holding the picture of a window, placed at the margins (in
        /// hundredths of an inch) and, when fitToPage, shrunk to fit the page.
        /// </summary>
        public class PrintWin32Document : PrintDocument
        {
            [StructLayout(LayoutKind.Sequential)]
            private struct RECT
            {
                public int Left;
                public int Top;
                public int Right;
                public int Bottom;
            }

            [DllImport("user32.dll", EntryPoint = "IsWindowVisible")]
            [return: MarshalAs(UnmanagedType.Bool)]
            private static extern bool IsWindowVisibleNative(IntPtr hWnd);

            [DllImport("user32.dll")]
            [return: MarshalAs(UnmanagedType.Bool)]
            private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

            [DllImport("user32.dll")]
            [return: MarshalAs(UnmanagedType.Bool)]
            private static extern bool PrintWindow(IntPtr hWnd, IntPtr hdcBlt, uint flags);

            private readonly Bitmap picture;
            private readonly bool fitToPage;
            private readonly int marginLeft;
            private readonly int marginTop;

            public PrintWin32Document(Bitmap picture, bool fitToPage, int marginLeft, int marginTop)
            {
                this.picture = picture;
                this.fitToPage = fitToPage;
                this.marginLeft = marginLeft;
                this.marginTop = marginTop;
            }

            /// <summary>
            /// True when the native window exists and is shown; false where no native windows are
            /// available.
            /// </summary>
            public static bool IsWindowVisible(IntPtr handle)
            {
                if (handle == IntPtr.Zero)
                {
                    return false;
                }

                try
                {
                    return IsWindowVisibleNative(handle);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public static PrintWin32Document FromControl(Control control, bool fitToPage, int marginLeft, int marginTop)
            {
                if (control == null || control.Width <= 0 || control.Height <= 0)
                {
                    return null;
                }

                var bitmap = new Bitmap(control.Width, control.Height);
                control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
                return new PrintWin32Document(bitmap, fitToPage, marginLeft, marginTop);
            }

            public static PrintWin32Document FromWindow(IntPtr handle, bool fitToPage, int marginLeft, int marginTop)
            {
                var control = Control.FromHandle(handle);
                if (control != null)
                {
                    return FromControl(control, fitToPage, marginLeft, marginTop);
                }

                RECT rect;
                if (!IsWindowVisible(handle) || !GetWindowRect(handle, out rect))
                {
                    return null;
                }

                int width = rect.Right - rect.Left;
                int height = rect.Bottom - rect.Top;
                if (width <= 0 || height <= 0)
                {
                    return null;
                }

                var bitmap = new Bitmap(width, height);
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    var hdc = graphics.GetHdc();
                    try
                    {
                        PrintWindow(handle, hdc, 0);
                    }
                    finally
                    {
                        graphics.ReleaseHdc(hdc);
                    }
                }

                return new PrintWin32Document(bitmap, fitToPage, marginLeft, marginTop);
            }

            protected override void OnPrintPage(PrintPageEventArgs e)
            {
                base.OnPrintPage(e);

                float width = picture.Width;
                float height = picture.Height;
                if (fitToPage)
                {
                    float room = Math.Min((e.PageBounds.Width - 2f * marginLeft) / width,
                                          (e.PageBounds.Height - 2f * marginTop) / height);
                    if (room > 0 && room < 1)
                    {
                        width *= room;
                        height *= room;
                    }
                }

                e.Graphics.DrawImage(picture, marginLeft, marginTop, width, height);
                e.HasMorePages = false;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    picture.Dispose();
                }

                base.Dispose(disposing);
            }
        }
    }
}
