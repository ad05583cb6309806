#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using System.IO;
    using System.Windows.Forms;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;

    /// <summary>
    /// Lets the user pick a program file and opens it in an editor tab, without adding it to any
    /// project.
    /// </summary>
    public class OpenFileCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            var toolModel = parameter as DriveUPtoolModel;
            using (var openFileDialog = new OpenFileDialog
            {
                AddExtension = true,
                CheckFileExists = true,
                CheckPathExists = true
            })
            {
                openFileDialog.InitialDirectory = toolModel.SettingsModel.LoadSavePath;
                openFileDialog.DefaultExt = ".ehl";
                openFileDialog.Filter = Properties.Resources.GallerexDriveProgramFileFilter;
                openFileDialog.Title = Properties.Resources.Open_Drive_Program;
                openFileDialog.AutoUpgradeEnabled = false;
                if (openFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // Remembers the chosen folder for the next program open or save dialog.
                toolModel.SettingsModel.LoadSavePath = Path.GetDirectoryName(openFileDialog.FileName);
                toolModel.Call_AddFile(openFileDialog.FileName);
            }
        }

        public override bool CanExecute(object parameter)
        {
            return parameter is DriveUPtoolModel;
        }
    }
}
