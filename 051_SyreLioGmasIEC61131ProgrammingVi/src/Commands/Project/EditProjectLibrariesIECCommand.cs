/*
 * Opens the libraries editor for a project. First it looks for an open window titled exactly
 * "Libraries". If that window belongs to the same project folder, it is only brought to the front.
 * Otherwise it is sent WM_CLOSE and pending messages are processed before the editor opens for the
 * new project. LibWinHandle and LibWinProject are static, so every instance shares the found
 * window handle and the folder of the project last opened here.
 */
using System;
using System.Text;
using System.Windows.Forms;
using SyreLio.Core.UI;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public class EditProjectLibrariesIECCommand : BaseCommandEx
    {
        public override void Execute(Object parameter)
        {
            var tool = GetProgrammingModel(parameter);
            if (tool == null)
            {
                return;
            }
            var project = GetProjectModel(parameter) ?? tool.ActiveProject;
            if (project == null)
            {
                return ;
            }
            // Reset before the search, so a handle from an earlier call can't be taken for an open
            // window.
            LibWinHandle = IntPtr.Zero;
            Wrappers.WinAPI.CWnd.EnumChildWindows(IntPtr.Zero, WindowEnumProc, 0);

            if (LibWinHandle != IntPtr.Zero) // if ProjectConfigurationEditor – Libraries already opened
            {
                // The folder comparison ignores case. LibWinProject holds the folder that this
                // command last opened the editor for.
                if (String.Compare(LibWinProject, project.Folder, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    // for the same project – set ProjectConfigurationEditor – Libraries foreground only
                    Wrappers.WinAPI.CWnd.SetForegroundWindow(LibWinHandle);
                    return ;
                }
                // second property for other project – close ProjectConfigurationEditor – Libraries
                Wrappers.WinAPI.CWnd.PostMessage(LibWinHandle, Wrappers.WinAPI.Const.WM_CLOSE, 0, 0);

                // so windows to have a time to close it
                Application.DoEvents();
            }
            // if (no) Libraries windows
            LibWinProject = project.Folder;
            // Records the folder before opening, so the next call can tell whether the open window
            // belongs to this project.
            project.OpenLibrariesEditor(tool.Handle, false);
        }

        public override Boolean CanExecute(Object parameter)
        {
            var tool = GetProgrammingModel(parameter);
            if (tool == null)
            {
                return false;
            }
            var project = GetProjectModel(parameter) ?? tool.ActiveProject;
            if (project == null || project.ReadOnly)
            {
                return false;
            }
            return project.IsProjectNotConnected;
        }
        /// <summary>
        /// Enumeration callback. It reads up to 256 characters of each window's title and stops the
        /// search by returning false at the first title that equals "Libraries", with case, storing
        /// that window's handle. It returns true to continue for empty or other titles.
        /// </summary>
        protected static Boolean WindowEnumProc(IntPtr hWnd, Int32 lParam)
        {
            StringBuilder title = new StringBuilder(256);
            Wrappers.WinAPI.CWnd.GetWindowText(hWnd, title, 256);

            string sTitle = title.ToString();
            if (String.IsNullOrEmpty(sTitle))
            {
                return true;
            }
            if (String.Compare(sTitle, "Libraries", StringComparison.InvariantCulture) == 0)
            {
                LibWinHandle = hWnd;
                return false;
            }
            
            return true;
        }
        /// <summary>
        /// Static state shared by all instances; it is written by the enumeration callback and by
        /// Execute.
        /// </summary>
        protected static IntPtr LibWinHandle { get; set; }
        protected static String LibWinProject { get; set; }
    }
}
