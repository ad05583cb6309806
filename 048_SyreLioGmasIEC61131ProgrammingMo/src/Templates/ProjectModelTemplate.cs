/*
 * Represents a project template that is kept as a folder on disk and named after that folder's
 * last path segment. Remove deletes the folder, asking the user first unless told not to. Insert
 * lets the user pick an existing project folder and copies it beside the template, into the
 * template folder's parent directory. Exists reports whether the folder is still present.
 */
namespace SyreLio.GmasIEC61131Programming.Model.Templates
{
    using SyreLio.Core.Base.Elements;
    using SyreLio.Core.UI.Tools;
    using SyreLio.Core.WPF.ControlHost;
    using SyreLio.GmasIEC61131Programming.Helper.Tools;
    using SyreLio.GmasIEC61131Programming.Model.Properties;
    using System.IO;
    using System.Windows.Forms;

    public class ProjectModelTemplate : NamedElement
    {
        public ProjectModelTemplate(string folder, Control owner)
        {
            Folder = folder;
            // With a null or empty folder, Name and Owner are left unset; a folder path ending in
            // Basic gives the name Basic.
            if (!string.IsNullOrEmpty(folder))
            {
                base.Name = new DirectoryInfo(folder).Name;
                Owner = owner;
            }
        }

        public string Folder { get; set; }

        public Control Owner { get; set; }

        public bool Remove(bool withoutGUI = false)
        {
            try
            {
                // withoutGUI skips the confirmation question, and false is returned only when an
                // exception is caught.
                if (withoutGUI || MessageModelHelper.ShowQuestionMessage(Resources.Templates_Remove_Template, string.Format(Resources.Templates_Do_you_really_want_to_remove_Template, base.Name)))
                {
                    try
                    {
                        string path = Directory.GetParent(Folder).FullName;
                        // Moving the working directory to the parent keeps the process from
                        // holding open the folder that is being deleted.
                        Directory.SetCurrentDirectory(path);
                        Directory.Delete(Folder, true);
                    }
                    catch
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public string Insert()
        {
            string destinationPath;
            DirectoryInfo directory = Directory.GetParent(Folder);
            if (directory == null)
            {
                return string.Empty;
            }
            string path = directory.FullName;
            if (!Directory.Exists(path))
            {
                return string.Empty;
            }
            FolderBrowser folder = new FolderBrowser(Resources.Templates_Select_Existing_Project, path)
            {
                ShowNewFolderButton = false
            };
            if (!folder.Show())
            {
                return string.Empty;
            }
            string currentFolderName = new FileInfo(folder.SelectedPath).Name;
            // The copy keeps the selected folder's name, so picking a folder named Pump gives the
            // parent path plus Pump.
            destinationPath = Path.Combine(path, currentFolderName);
            if (Directory.Exists(destinationPath))
            {
                MessageModelHelper.ShowErrorMessage(string.Format(Resources.Templates_Template_cannot_be_inserted, destinationPath), Resources.Templates_Insert_Template);
                return string.Empty;
            }
            FileHelper.CopyFolder(folder.SelectedPath, destinationPath);
            // An empty string from any earlier exit means nothing was copied.
            return destinationPath;
        }

        public bool Exists()
        {
            return Directory.Exists(Folder);
        }
    }
}
