using System;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelTwo
{
    /// <summary>
    /// Arguments for ChangeLevelTwoEditorQualifierEvent.
    /// </summary>
    public class ChangeLevelTwoEditorQualifierEventArgs : EventArgs
    {
        /// <summary>
        /// Instantiates a new instance of the ChangeLevelTwoEditorQualifierEventArgs class.
        /// </summary>
        /// <param name="editorParams">Editor parameters.</param>
        public ChangeLevelTwoEditorQualifierEventArgs(SfcLevelTwoEditorParams editorParams)
        {
            // Handlers can replace the params object or set Cancel to stop the qualifier change.
            // The code raising the event should read both back after it fires.
            EditorParams = editorParams;
            Cancel = false;
        }

        /// <summary>
        /// Gets or sets the editor parameters.
        /// </summary>
        public SfcLevelTwoEditorParams EditorParams { get; set; }

        /// <summary>
        /// Gets or sets a value inidcating whether to cancel the new qualifier operation.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
