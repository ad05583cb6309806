/*
 * Carries both the replaced and the new GmasScriptModel for a script-model change; the constructor
 * takes the old model first.
 */
using System;

namespace SyreLio.GmasScriptManager.Model
{
    public class ScriptModelChangedEventArgs : EventArgs
    {
        public GmasScriptModel OldGmasScriptModel { get; set; }
        public GmasScriptModel GmasScriptModel { get; set; }


        public ScriptModelChangedEventArgs(GmasScriptModel oldGmasScriptModel, GmasScriptModel gmasScriptModel)
        {
            OldGmasScriptModel = oldGmasScriptModel;
            GmasScriptModel = gmasScriptModel;
        }

    }
}
