/*
 * Copies the preset files shipped beside the executable into two matching folders under the
 * RecorderPresets tree in the user's local application data, overwriting files already there. Each
 * of the two source folders is handled on its own and skipped when absent, and each destination is
 * created when needed. Both copies share one try block, so an exception stops all remaining work
 * and is only logged.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Common.Logging;
using SyreLio.Controller.Action;

namespace SyreLio.View.Main.Actions
{
    /// <summary>
    /// This action is responsible copy presets from installation folder to users %LOCALAPPDATA% folder, note! copy are wit overwrite
    /// RecorderPresets\VelPos Verification Presets
    /// RecorderPresets\Move And Settle Presets
    /// </summary>
    public class SetDefaultPresetsFoldersAction : IActionBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (SetDefaultPresetsFoldersAction));
        public void Execute()
        {
            try
            {
                string sourceMoveAndSettle = Path.Combine(Application.StartupPath, "VelPos Verification Presets");
                string sourceMoveAndSettle2 = Path.Combine(Application.StartupPath, "Move And Settle Presets");

                if (Directory.Exists(sourceMoveAndSettle))
                {
                    string destinationMoveAndSettle = Path.Combine(Environment.GetFolderPath
                        (Environment.SpecialFolder.LocalApplicationData),
                        @"SyreLio\Application Studio\", @"RecorderPresets","VelPos Verification Presets");
                    if (!Directory.Exists(destinationMoveAndSettle))
                    {
                        Directory.CreateDirectory(destinationMoveAndSettle);
                    }
                    // Only files directly inside the source folder are copied, because GetFiles is
                    // not recursive here. Subfolders and their contents are left behind.
                    string[] files = Directory.GetFiles(sourceMoveAndSettle);
                    foreach (string file in files)
                    {
                        string fName = Path.GetFileName(file);
                        // The third argument allows overwriting, so a user's edited copy of a
                        // preset with the same name is replaced on every run. Files that exist
                        // only in the destination are kept.
                        File.Copy(file, Path.Combine(destinationMoveAndSettle, fName),true);
                    }
                }

                // This block runs only if the first block threw nothing. It repeats the same steps
                // for the Move And Settle Presets folder.
                if (Directory.Exists(sourceMoveAndSettle2))
                {
                    string destinationMoveAndSettle = Path.Combine(Environment.GetFolderPath
                        (Environment.SpecialFolder.LocalApplicationData),
                        @"SyreLio\Application Studio\", @"RecorderPresets", "Move And Settle Presets");
                    if (!Directory.Exists(destinationMoveAndSettle))
                    {
                        Directory.CreateDirectory(destinationMoveAndSettle);
                    }
                    string[] files = Directory.GetFiles(sourceMoveAndSettle2);
                    foreach (string file in files)
                    {
                        string fName = Path.GetFileName(file);
                        File.Copy(file, Path.Combine(destinationMoveAndSettle, fName), true);
                    }
                } 


            }
            catch (Exception exc)
            {
                // The log entry carries an empty message and only the exception.
                log.Error("",exc);
            }
            

        }
    }
}
