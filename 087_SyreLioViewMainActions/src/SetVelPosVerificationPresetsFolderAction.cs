/*
 * Copies the files directly inside the VelPos Verification Presets folder next to the executable
 * into the matching RecorderPresets folder in the user's local application data, overwriting files
 * of the same name. If the source folder is missing, nothing happens.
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
    /// </summary>
    public class SetVelPosVerificationPresetsFolderAction : IActionBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SetVelPosVerificationPresetsFolderAction));
        public void Execute()
        {
            try
            {
                string sourceMoveAndSettle = Path.Combine(Application.StartupPath, "VelPos Verification Presets");
                if (Directory.Exists(sourceMoveAndSettle))
                {
                    string destinationMoveAndSettle = Path.Combine(Environment.GetFolderPath
                        (Environment.SpecialFolder.LocalApplicationData),
                        @"SyreLio\Application Studio\", @"RecorderPresets", "VelPos Verification Presets");
                    // CreateDirectory also builds any missing parent folders, so the whole
                    // RecorderPresets path exists before copying starts.
                    if (!Directory.Exists(destinationMoveAndSettle))
                    {
                        Directory.CreateDirectory(destinationMoveAndSettle);
                    }
                    string[] files = Directory.GetFiles(sourceMoveAndSettle);
                    foreach (string file in files)
                    {
                        string fName = Path.GetFileName(file);
                        // Overwrite is on, so preset files edited by the user are replaced by the
                        // shipped ones. Extra files in the destination stay.
                        File.Copy(file, Path.Combine(destinationMoveAndSettle, fName), true);
                    }
                }

            }
            catch (Exception exc)
            {
                // An IO or permission error ends the copy partway, so some files may already have
                // been copied. The error is only logged.
                log.Error("", exc);
            }


        }
    }
}
