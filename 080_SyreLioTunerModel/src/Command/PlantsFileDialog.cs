using System.IO;
using System.Windows.Forms;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Tuner.Model;

namespace SyreLio.Tuner.Command
{
    /// <summary>
    /// Asks for a plants file in the tuner's load/save folder and keeps the folder chosen for the
    /// next time.
    /// </summary>
    internal static class PlantsFileDialog
    {
        /// <summary>
        /// The chosen path, or null when the user cancels.
        /// </summary>
        public static string Ask(TunerToolModel toolModel, string extension, bool save)
        {
            using (FileDialog dialog = save ? new SaveFileDialog() : new OpenFileDialog { CheckFileExists = true })
            {
                dialog.Filter = string.Format("*{0}|*{0}", extension);
                dialog.DefaultExt = extension;

                ToolSettingsModel settings = toolModel.SettingsModel;
                if (settings != null && Directory.Exists(settings.LoadSavePath))
                {
                    dialog.InitialDirectory = settings.LoadSavePath;
                }

                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }

                if (settings != null)
                {
                    settings.LoadSavePath = Path.GetDirectoryName(dialog.FileName);
                }
                return dialog.FileName;
            }
        }
    }
}
