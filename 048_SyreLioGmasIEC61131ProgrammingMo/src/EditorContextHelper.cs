/*
 * Extension helpers on the editor for creating an editor context, reading the caret position and
 * getting lines of text. Only EditST is treated as textual; other editors give zero coordinates,
 * null lines or empty strings.
 */
using System;
using SyreLio.Core.Base.Utils;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public static class EditorContextHelper
    {
        public static IEditorContext CreateEditorContext(this Edit editor)
        {
            return editor == null ? null : new EditorContext(editor);
        }

        public static Boolean GetCaretXY(this Edit editor, out UInt32 charNumberX, out UInt32 lineNumberY)
        {
            if (!(editor is EditST))
            {
                charNumberX = 0;
                lineNumberY = 0;
                return false;
            }

            Int32 caret = editor.GetCaret();
            // The caret packs the column into the low word and the line into the high word. For
            // example, 0x00030005 gives X = 5 and Y = 3, with Y counted from zero.
            charNumberX = BitHelper32.LoWord32((uint)caret);
            lineNumberY = BitHelper32.HiWord32((uint)caret);
            return true;
        }

        public static String GetEditorLine(this Edit editor)
        {
            UInt32 charNumberX;
            UInt32 lineNumberY;
            // Adds 1 because the caret line is 0-based and GetEditorLine takes a 1-based number.
            return GetCaretXY(editor, out charNumberX, out lineNumberY)
                ? GetEditorLine(editor, lineNumberY + 1)
                : String.Empty;
        }

        public static String GetEditorLine(this Edit editor, UInt32 lineNumber)
        {
            String[] lines = GetEditorLines(editor);
            // The line number is 1-based; 0, a number past the last line, or a null line array all
            // give an empty string.
            return lines == null || lineNumber == 0 || lineNumber > lines.Length ? String.Empty : lines[lineNumber - 1];
        }

        public static String[] GetEditorLines(this Edit editor)
        {
            if (!(editor is EditST))
            {
                return null;
            }

            String text = editor.GetText();

            // Splits only on "\r\n", so a bare "\n" stays inside a line; empty or null text gives
            // null.
            return String.IsNullOrEmpty(text) ? null : text.Split(new[] { "\r\n" }, StringSplitOptions.None);
        }

        public static Boolean IsTextualEditor(this Edit editor)
        {
            return editor is EditST;
        }
    }
}
