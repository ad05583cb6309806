using System;

using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
    /// <summary>
    /// Editor for the global defines file; it keeps its panel so the project can be told when the
    /// file is saved.
    /// </summary>
    public sealed class EditDef : EditStEx
    {
        #region Properties

        public GlobalDefinesEditorPanel EditorPanel { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Global Defines Editor constructor.
        /// save a reference to the panel to notify it when program changed.
        /// </summary>
        /// <param name="panel"></param>
        public EditDef(GlobalDefinesEditorPanel panel)
        {
            // The panel may be null; Save and GetProgramPath then fall back to the base behaviour.
            EditorPanel = panel;
        }

        #endregion

        #region Overrides
        public override void Undo()
        {
            bool bWasModified = IsModified();

            base.Undo();

            if (bWasModified)
            {
                if (!CanUndo()) SetModified(false);
            }
            else
            {
                SetModified(true);
            }
        }

        public override void Save(String szPath)
        {
            // The file is written first, so listeners handling GlobalDefinesChanged see the saved
            // content.
            base.Save(szPath);

            if (EditorPanel != null && EditorPanel.ProjectModel != null)
            {
                // Without a programming model the event is dispatched directly; otherwise it goes
                // through the cross-thread dispatch with that model.
                if (EditorPanel.ProgrammingModel == null)
                    EditorPanel.ProjectModel.DispatchEventEx((UInt32)EventCode.GlobalDefinesChanged, (UInt32)0);
                else
                    EditorPanel.ProjectModel.DispatchEventCrossThread(EditorPanel.ProgrammingModel, (UInt32)EventCode.GlobalDefinesChanged, (UInt32)0);
            }
        }

        public override String GetProgramPath()
        {
            // Override the retrieving project path to return the full path of the global defines file.
            // This will fix the fault for default configuration libraries path at Project Tasks -> Tools Tasks And Options -> Function Blocks library
            // (This is a hot fix for v5.2.3. On v.5.3.0 it's to replace using Wrapper methods with specific function in the panel.)
            if (EditorPanel == null)
                return base.GetProgramPath();
            // With a panel the path of the defines file is reported instead of the base program
            // path.
            return EditorPanel.DefFilePath;
        }
        #endregion
    }
}
