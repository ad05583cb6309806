// Stand-in for Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog: picks a folder through
// System.Windows.Forms.FolderBrowserDialog, or a file through Microsoft.Win32.OpenFileDialog.
using System.IO;
using Microsoft.WindowsAPICodePack.Shell;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public class CommonOpenFileDialog
    {
        public string InitialDirectory { get; set; }

        /// <summary>True: the user picks a folder, not a file.</summary>
        public bool IsFolderPicker { get; set; }

        /// <summary>True: only an existing file or folder can be returned.</summary>
        public bool EnsurePathExists { get; set; }

        /// <summary>The file or folder picked; null until the dialog is closed with Ok.</summary>
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            string picked = IsFolderPicker ? PickFolder() : PickFile();
            if (picked == null)
                return CommonFileDialogResult.Cancel;
            if (EnsurePathExists && !File.Exists(picked) && !Directory.Exists(picked))
                return CommonFileDialogResult.Cancel;
            FileName = EnsurePathExists ? ShellObject.FromParsingName(picked).ParsingName : picked;
            return CommonFileDialogResult.Ok;
        }

        private string PickFolder()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.SelectedPath = InitialDirectory ?? string.Empty;
                dialog.ShowNewFolderButton = true;
                return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
            }
        }

        private string PickFile()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                InitialDirectory = InitialDirectory ?? string.Empty,
                CheckPathExists = EnsurePathExists,
                CheckFileExists = EnsurePathExists
            };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
