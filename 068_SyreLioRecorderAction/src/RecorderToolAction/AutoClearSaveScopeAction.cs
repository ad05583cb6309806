/*
 * Deletes an auto-save folder under LocalApplicationData: either the one named after the tool
 * model or, when ClearAll is set, the whole GMASAutomaticFiles root with the files of every model.
 */
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Elements;
using SyreLio.Recorder.Model;
using SyreLio.Main.Model;
using SyreLio.Tools.Model;
using System;
using System.IO;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Clear automatic recorder files saved in save folder
    /// </summary>
    public class AutoClearSaveScopeAction : IActionBaseExt<RecorderToolModel>
    {
        public bool ClearAll = false;

        public void Execute(RecorderToolModel param)
        {
            var tempFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"SyreLio\Application Studio\", @"GMASAutomaticFiles", param.Name);

            // ClearAll is reset after one use, so it widens only the next Execute call.
            if (ClearAll)
            {
                tempFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"SyreLio\Application Studio\", @"GMASAutomaticFiles");
                ClearAll = false;
            }

            // This is set before the existence check, so SaveAutoRecordingUtils.IsFirstSave is
            // true after every call, even when no folder exists.
            SaveAutoRecordingUtils.IsFirstSave = true;
            if (!Directory.Exists(tempFolder))
                return;

            Directory.Delete(tempFolder, true);
        }

        public void Execute()
        {
        }
    }
}
