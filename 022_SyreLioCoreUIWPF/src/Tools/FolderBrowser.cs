using System.IO;
using System.Windows.Forms;

// Lives in 022 under the namespace its callers use (017 holds SyreLio.Core.UI.Tools too, but
// 017 sits above this part and 022's CreateEnvironmentDialog needs the class).
namespace SyreLio.Core.UI.Tools
{
    /// <summary>
    /// Asks the user for a folder. Show returns true only when a folder was chosen; SelectedPath
    /// then holds it.
    /// </summary>
    public class FolderBrowser
    {
        public FolderBrowser()
        {
            ShowNewFolderButton = true;
        }

        public FolderBrowser(string title, string initialPath) : this()
        {
            Title = title;
            InitialPath = initialPath;
        }

        /// <summary>
        /// Text shown above the folder tree.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Folder selected when the dialog opens; ignored when it does not exist.
        /// </summary>
        public string InitialPath { get; set; }

        public bool ShowNewFolderButton { get; set; }

        /// <summary>
        /// The chosen folder, set by a confirmed Show.
        /// </summary>
        public string SelectedPath { get; private set; }

        public bool Show()
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.Description = Title ?? string.Empty;
                dialog.ShowNewFolderButton = ShowNewFolderButton;
                if (!string.IsNullOrEmpty(InitialPath) && Directory.Exists(InitialPath))
                {
                    dialog.SelectedPath = InitialPath;
                }

                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }

                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
