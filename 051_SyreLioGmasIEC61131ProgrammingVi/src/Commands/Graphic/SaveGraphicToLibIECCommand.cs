/*
 * Saves a graphic and copies its file into a named subfolder of the graphic library folder beside
 * the executing assembly, then asks the programming model to refresh the graphics tree. After the
 * save, ShowGraphicLibPathDialog places a WinForms panel with a name box and a sorted library
 * combo box in a modal WPF window owned by the main window. PrepareGraphicLibPath checks the name,
 * adds the graphic extension when needed and resolves or creates the library folder through
 * GetGraphicLibraryPath. CopyGraphic then copies the file and asks before it replaces an existing
 * one. GetGraphicLibraries, GetGraphicLibraryPath and CopyGraphic catch their own exceptions and
 * return null or empty, or print a build message.
 */
#region Using Directives

using SyreLio.Core.UI;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using Panel = System.Windows.Forms.Panel;

#endregion

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Graphic
{
    public class SaveGraphicToLibIECCommand : BaseCommandEx
    {
        #region private Properties

        /// <summary>
        /// The value is appended directly to the assembly folder's path, so it carries its own
        /// leading and trailing separators. For an assembly in C:\App the library root becomes
        /// C:\App\graphic\.
        /// </summary>
        private const string GraphicFolder = "\\graphic\\";

        #endregion

        #region Public Methods

        public override void Execute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
            {
                return;
            }

            var graphic = GetGraphicModel(parameter);
            if (graphic == null || graphic.Project == null)
            {
                return;
            }

            // The save is requested before the dialog opens and before graphic.Path is copied.
            programmingModel.FireSaveFile(graphic);

            var libraryPath = ShowGraphicLibPathDialog(programmingModel, graphic);
            // An empty path means the dialog was cancelled or the name or library was rejected;
            // nothing is copied then.
            if (string.IsNullOrEmpty(libraryPath))
            {
                return;
            }

            CopyGraphic(programmingModel, graphic, libraryPath);
            // CopyGraphic returns nothing, so the tree is refreshed even when the user declined
            // the replacement or the copy failed.
            programmingModel.FireUpdateGraphicsTree(graphic.Project);
        }

        public override bool CanExecute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
            {
                return false;
            }

            var graphic = GetGraphicModel(parameter);
            if (graphic == null || graphic.Project == null)
            {
                return false;
            }

            // Unlike the save and undo commands, this check does not consult the project's
            // ReadOnly flag. The project only has to be opened and report that it is not
            // connected.
            return graphic.Project.IsProjectOpened && graphic.Project.IsProjectNotConnected;
        }
        #endregion

        #region private Methods

        /// <summary>
        /// Returns the full target file path. It returns empty when the dialog is cancelled or when
        /// PrepareGraphicLibPath rejects the input.
        /// </summary>
        private string ShowGraphicLibPathDialog(ProgrammingModel programmingModel, GraphicModel graphic)
        {
            var panel = new Panel
            {
                Dock = DockStyle.Fill,
                Width = 220,
                Height = 70
            };

            var textBox = new TextBox
            {
                Left = 10,
                Top = 10,
                Width = 200,
                Height = 20
            };
            
            var comboBox = new ComboBox
            {
                Left = 10,
                Top = 40,
                Width = 200,
                Height = 20,
                Sorted = true
            };

            panel.Controls.Add(textBox);
            panel.Controls.Add(comboBox);

            textBox.Text = graphic.NameWithoutExtension;

            // If no libraries are found, the combo box stays empty with no selection, and the user
            // can type a library name into its editable text.
            var libraries = GetGraphicLibraries();
            if (libraries != null && libraries.Length > 0)
            {
                foreach (var item in libraries)
                {
                    comboBox.Items.Add(item);
                }

                // The combo box is sorted, so index 0 is the alphabetically first library, not the
                // first directory returned.
                comboBox.SelectedIndex = 0;
            }

            // Result is set to OK after construction. After ShowDialog, only a Cancel result
            // abandons the save; any other result goes on to PrepareGraphicLibPath. The window
            // takes the panel's 220 by 70 size and cannot be resized.
            var hostWindow = new WfControlHostWindow(panel, Resources.ShowModal_Cancel, Resources.ShowModal_OK, "", false, MessageResult.Cancel)
            {
                Title = Resources.SaveGraphicToLibIECCommand_ShowGraphicLibPathDialog_Save_to_Graphics_Lib,
                Width = panel.Width,
                Height = panel.Height,
                Result = MessageResult.OK,
                ResizeMode = ResizeMode.NoResize
            };
            
            // The WPF dialog's Win32 owner is set to the main window handle, which keeps the modal
            // window tied to the main window. The helper object is created only for this side
            // effect.
            var mainWindowHandle = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            new WindowInteropHelper(hostWindow)
            {
                Owner = mainWindowHandle
            };
            hostWindow.ShowDialog();

            // PrepareGraphicLibPath reads the text box and the combo box, so it must run before
            // the control host is disposed below.
            var path = hostWindow.Result == MessageResult.Cancel ? 
                string.Empty : PrepareGraphicLibPath(programmingModel, comboBox, textBox);
            
            hostWindow.ControlHost.Dispose();
            return path;
        }

        /// <summary>
        /// Builds the destination file path from the typed name and the chosen library. If the name
        /// is empty or does not start with a letter, a build message is printed and the method
        /// returns empty without touching any folder.
        /// </summary>
        private string PrepareGraphicLibPath(ProgrammingModel programmingModel, ComboBox comboBox, TextBox textBox)
        {
            var name = textBox.Text;
            if (string.IsNullOrEmpty(name) || !char.IsLetter(name[0]))
            {
                PrintBuildMessage(programmingModel, string.Format(Resources.SaveGraphicToLibIECCommand_PrepareGraphicLibPath_Graphic_Item_Name_is_invalid, name));
                return string.Empty;
            }

            // A name of four characters or fewer gets the extension. For a longer name, only its
            // last four characters are compared with GraphicModel.Extension, ignoring case. So
            // "Pump" gets the extension appended, while a longer name whose last four characters
            // match it is left as typed.
            if(name.Length > 4)
            {
                if (string.Compare(name.Substring(name.Length-4), GraphicModel.Extension, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    name += GraphicModel.Extension;
                }
            } 
            else
            {
                name += GraphicModel.Extension;
            }

            // If the library path lookup fails it returns empty, and empty is returned then.
            var libraryPath = GetGraphicLibraryPath(comboBox.Text);
            if (string.IsNullOrEmpty(libraryPath))
            {
                return string.Empty;
            }

            // For example, the library folder ...\graphic\Pumps and the name Valve1 produce
            // ...\graphic\Pumps\Valve1 followed by the appended extension.
            return Path.Combine(libraryPath, name);
        }

        /// <summary>
        /// Lists the names of the immediate subfolders of the graphic library root beside the
        /// executing assembly. Returns null when the assembly location is empty, when the root is
        /// missing or has no subfolders, or when any exception is thrown. Unlike
        /// GetGraphicLibraryPath, it does not create the root.
        /// </summary>
        private string[] GetGraphicLibraries()
        {
            try
            {
                var location = Assembly.GetExecutingAssembly().Location;
                if (string.IsNullOrEmpty(location))
                {
                    return null;
                }

                // The DirectoryInfo wraps the assembly's file path, so its Parent is the folder
                // that holds the assembly.
                var appDir = new DirectoryInfo(location).Parent;
                if (appDir == null)
                {
                    return null;
                }

                var libDir = appDir.FullName + GraphicFolder;
                if (!Directory.Exists(libDir))
                {
                    return null;
                }

                var libDirInfo = new DirectoryInfo(libDir);
                var libDirectories = libDirInfo.GetDirectories();
                if (libDirectories.Length == 0)
                {
                    return null;
                }

                var libNames = new string[libDirectories.Length];
                for (var i = 0; i < libDirectories.Length; i++)
                {
                    libNames[i] = libDirectories[i].Name;
                }

                return libNames;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Resolves a library name to its folder under the graphic root and creates the root or the
        /// library folder when missing. Names are matched against existing folders ignoring case,
        /// so "pumps" reuses an existing "Pumps" folder. Any exception yields empty.
        /// </summary>
        private string GetGraphicLibraryPath(string libName)
        {
            try
            {
                var location = Assembly.GetExecutingAssembly().Location;
                if (string.IsNullOrEmpty(location))
                {
                    return string.Empty;
                }

                var appDir = new DirectoryInfo(location).Parent;
                if (appDir == null)
                {
                    return string.Empty;
                }

                var libDir = appDir.FullName + GraphicFolder;
                if (!Directory.Exists(libDir))
                {
                    // A missing root is created here, whereas GetGraphicLibraries treats it as
                    // having no libraries.
                    Directory.CreateDirectory(libDir);
                }

                var libDirInfo = new DirectoryInfo(libDir);
                var libDirectories = libDirInfo.GetDirectories();

                foreach (var item in libDirectories)
                {
                    if (string.Compare(item.Name, libName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return item.FullName;
                    }
                }

                // No existing folder matched, so the typed name becomes a new library folder.
                var libSubDirInfo = libDirInfo.CreateSubdirectory(libName);
                return libSubDirInfo.FullName;

            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Copies the graphic's file to the target path. An existing file is replaced only after
        /// the user confirms; it is made writable and deleted first, because File.Copy without
        /// overwrite fails on an existing destination. Any exception is printed as a build message
        /// and does not propagate.
        /// </summary>
        private void CopyGraphic(ProgrammingModel programmingModel, GraphicModel graphic, string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    if (!MessageModelHelper.ShowQuestionMessage(
                        string.Format(Resources.SaveGraphicToLibIECCommand_CopyGraphic_File_allready_exists, path) + "\n" + 
                        Resources.SaveGraphicToLibIECCommand_CopyGraphic_Do_you_want_to_replace_it, 
                        Resources.SaveGraphicToLibIECCommand_ShowGraphicLibPathDialog_Save_to_Graphics_Lib))
                    {
                        return;
                    }

                    // File.Delete fails on a read-only file, so the attribute is cleared first.
                    FileHelper.RemoveReadOnlyAttribute(path);
                    File.Delete(path);
                }

                File.Copy(graphic.Path, path);
            }
            catch (Exception e)
            {
                PrintBuildMessage(programmingModel, string.Format(Resources.SaveGraphicToLibIECCommand_CopyGraphic_Cannot_copy_Graphic, e.Message));
            }
        }
        #endregion
    }
}
