/*
 * Walks the WPF visual tree to find an ancestor of a given type or to collect every descendant of
 * a type. It also attaches dialogs to an owner window and picks their startup position. The WPF
 * centering methods first set the window's owner handle and then call CenterMessageInWindow. That
 * helper chooses between centering on the owner and centering on the screen, based on whether the
 * main window is maximized. WinForms forms are given a WPF owner through the Win32 SetWindowLong
 * call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace SyreLio.Core.UI
{
    /// <summary>
    /// WPF logical tree helper methods
    /// </summary>
    public class VisualHelper
    {
        /// <summary>
        /// SetOwner passes index -8, which Win32 defines as GWL_HWNDPARENT, to set a top-level
        /// window's owner.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        static extern int SetWindowLong(HandleRef hWnd, int nIndex, int dwNewLong);
        /// <summary>
        /// Looks for a parent object given a child UI element (using the visual tree) 
        /// </summary>
        /// <typeparam name="T">Parent type to match</typeparam>
        /// <param name="dependencyObject">Child element to start looking from</param>
        /// <returns></returns>
        public static T FindVisualParent<T>(DependencyObject dependencyObject) where T : UIElement
        {
            // The search starts with the element itself, so it is returned when it already matches
            // T.
            for (DependencyObject parent = dependencyObject; parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                T result = parent as T;
                if (result != null)
                    return result;
            }

            return null;

        }

        public static List<T> GetChildOfType<T>(DependencyObject depObj) where T : DependencyObject
        {
            List<T> result = new List<T>();
            // This null return only occurs for a null top-level argument, because the recursive
            // calls below pass non-null children.
            if (depObj == null) return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                if (child != null)
                {
                    if (child is T)
                        result.Add(child as T);

                    // The search is depth-first, so each match is listed before the matches found
                    // beneath it.
                    List<T> partResult = GetChildOfType<T>(child);

                    if( partResult.Count > 0 )
                        result.AddRange( partResult );
                }
            }
            return result;
        }

        /// <summary>
        /// Look for a lst of child controls (using the visual tree) 
        ///  for given type
        ///  </summary>
        ///  <typeparam name="T">Child type to match</typeparam>
        ///  <param name="parent">Using visual tree look for child  of this parent</param>
        ///  <returns>The find child controls of given type</returns>
        ///  
        public static List<T> GetVisualChildCollection<T>(object parent) where T : Visual
        {
            var visualCollection = new List<T>();
            // A parent that is not a DependencyObject reaches the overload below as null.
            GetVisualChildCollection<T>(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

        /// <summary>
        /// Matches are appended in depth-first pre-order to the caller's list, which is never
        /// cleared. Reusing a list across calls therefore accumulates duplicates.
        /// </summary>
        public static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : Visual
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }

                if (child != null)
                {
                    GetVisualChildCollection(child, visualCollection);
                }
            }
        }

        /// <summary>
        /// Center the Window owned by the Main Window
        /// </summary>
        /// <param name="wpfWin">Window which will be centered</param>
        public static void CenterInMainWindow(Window wpfWin)
        {
            var mainWindowPtr = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            var wih = new WindowInteropHelper(wpfWin);

            // The owner is the active WPF window when there is one and the main window otherwise,
            // so a dialog opened from another dialog stays above that dialog.
            var active = GetActiveWindow();
            if (active != null)
                mainWindowPtr = new WindowInteropHelper(active).Handle;

            // Owner and WindowStartupLocation only take effect if they are set before the window
            // is shown.
            wih.Owner = mainWindowPtr;
            CenterMessageInWindow(wpfWin);
        }

        public static void SetOwner(System.Windows.Forms.Form form, Window owner)
        {
            var wihT = new WindowInteropHelper(owner);
            // Reading Form.Handle creates the form's native window if it does not exist yet.
            SetWindowLong(new HandleRef(form, form.Handle), (-8), wihT.Handle.ToInt32());
        }

        public static void CenterInMainWindowMainOwner(Window wpfWin)
        {
            var wih = new WindowInteropHelper(wpfWin);
            wih.Owner = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            CenterMessageInWindow(wpfWin);
        }

        /// <summary>
        /// Unlike the WPF overload, this one only sets the owner and leaves the form's start
        /// position unchanged.
        /// </summary>
        public static void CenterInMainWindowMainOwner(System.Windows.Forms.Form form)
        {
            SetOwner(form, MainWindowHolder.Instance.MainWindow);
        }

        private static void CenterMessageInWindow(Window wpfWin)
        {
            // The main window's state decides the placement even when a different window was made
            // the owner.
            if (MainWindowHolder.Instance.MainWindow.WindowState == WindowState.Maximized)
            {
                wpfWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                return;
            }

            wpfWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public static Window GetActiveWindow()
        {
            // This returns null when no window is active, and SingleOrDefault throws if more than
            // one window reports IsActive.
            return Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
        }
    }
}
