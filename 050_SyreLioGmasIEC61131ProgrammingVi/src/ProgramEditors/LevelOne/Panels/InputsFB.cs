/*
 * Computes the input list text of the function block whose type is at the editor caret and inserts
 * that text back into the editor. Initialize runs once on construction: it resolves the type name
 * at the caret, looks the block up in the project and stores the block's text and the caret
 * position. CanInsertText and InsertText then work only from that saved state, so the caret may
 * move between the two calls without changing where the text goes.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Wrappers;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
    public class InputsFB
    {
        #region Constructors and destructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="project"></param>
        /// <param name="checkIsInScope"></param>
        public InputsFB(EditStEx editor, ProjectModel project, bool checkIsInScope)
        {
            Initialize(editor, project, checkIsInScope);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="project"></param>
        public InputsFB(EditStEx editor, ProjectModel project)
            : this(editor, project, false)
        {
        }

        #endregion

        #region Methods

        public void Initialize(EditStEx editor, ProjectModel project, bool checkIsInScope)
        {
            // IsInScope is cleared on every call, and every early exit below leaves Inputs empty,
            // so IsEmpty is true whenever no block text was found.
            IsInScope = false;
            if (editor == null || project == null)
            {
                Inputs = string.Empty;
                return;
            }
            var type = editor.GetTypeNameEx();
            if (string.IsNullOrEmpty(type))
            {
                Inputs = string.Empty;
                return;
            }
            // The end-of-scope check runs only when the caller asks for it. When it succeeds, the
            // instance reports IsInScope and carries no inputs, even if the type is a known block.
            if (checkIsInScope && editor.FindEndOfScope())
            {
                IsInScope = true;
                Inputs = string.Empty;
                return;
            }
            var fb = FBUtil.FindFunctionBlock(project.FunctionBlocks, type);
            if (fb == null)
            {
                Inputs = string.Empty;
                return;
            }
            // The block's text is the value later inserted. An empty result returns early and
            // leaves PosX/PosY at whatever values they already had.
            Inputs = fb.GetInfoIS();
            if (string.IsNullOrEmpty(Inputs))
            {
                return;
            }
            // The caret is captured only after block text was found, so the saved position always
            // belongs to a non-empty Inputs.
            editor.GetCaretXY(out var posX, out var posY);
            PosX = posX;
            PosY = posY;
        }

        /// <summary>
        /// CanInsertText
        /// </summary>
        /// <param name="editor"></param>
        /// <returns></returns>
        public bool CanInsertText(EditStEx editor)
        {
            // Insertion needs both a non-empty block text and an editor that is neither read-only
            // nor refusing inserts.
            if (IsEmpty)
            {
                return false;
            }
            return editor != null && !editor.IsReadOnly() && editor.CanInsertText();
        }

        /// <summary>
        /// Insert text
        /// </summary>
        /// <param name="editor"></param>
        public void InsertText(EditStEx editor)
        {
            if (editor == null)
            {
                return;
            }
            editor.InsertText((int)PosX, (int)PosY, Inputs);
            // The caret moves one column past the saved insertion point, not to the end of the
            // inserted text. For example, PosX 10 places it at column 11 on the same line.
            editor.GotoXY(PosX + 1, PosY);
        }

        #endregion

        #region Properties

        /// <summary>
        /// IsEmpty
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(Inputs);

        /// <summary>
        /// IsInScope
        /// </summary>
        public bool IsInScope { get; protected set; }

        /// <summary>
        /// Inputs
        /// </summary>
        public string Inputs { get; set; }

        /// <summary>
        /// PosX
        /// </summary>
        public uint PosX { get; set; }

        /// <summary>
        /// PosY
        /// </summary>
        public uint PosY { get; set; }

        #endregion
    }
}
