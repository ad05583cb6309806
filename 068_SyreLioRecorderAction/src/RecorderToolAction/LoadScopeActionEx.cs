/*
 * Loads a recorder file from a given path without any dialog, then marks the scope as loaded. It
 * quietly does nothing if the file or the model is missing, and exceptions from loading reach the
 * caller.
 */
using System;
using System.IO;
using SyreLio.Recorder.Model;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class LoadScopeActionEx : LoadScopeAction
    {
        /// <summary>
        /// Held weakly, so this action never keeps the model alive. The getter returns null once
        /// the model has been collected.
        /// </summary>
        private WeakReference toolModel;

        public RecorderToolModel ToolModel
        {
            get
            {
                if (toolModel == null || !toolModel.IsAlive) return null;
                return toolModel.Target as RecorderToolModel;
            }
            set { toolModel = value == null ? null : new WeakReference(value); }
        }

        public void Execute(string edvFilePath)
        {
            if (!File.Exists(edvFilePath)) return;
            if (ToolModel == null) return;
            ToolModel.RecorderFolder = Path.GetDirectoryName(edvFilePath);
            ClearDisplaySignals(ToolModel);
            LoadValues(ToolModel, edvFilePath);
            ChartsUtils.AdjustAxesWidth(ToolModel);
            ToolModel.ScopeLoaded = true;
        }
    }
}
