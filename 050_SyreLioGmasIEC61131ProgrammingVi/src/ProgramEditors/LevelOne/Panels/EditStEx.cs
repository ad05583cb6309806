using System;
using System.Collections.Generic;

using SyreLio.GmasIEC61131Programming.Wrappers.W5;

using SyreLio.GmasIEC61131Programming.Model;

using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;
using SyreLio.Core.Base.Utils;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.LevelOne.Panels
{
    /// <summary>
    /// Editor panel for structured text that works in caret X/Y coordinates and scans the editor
    /// text line by line.
    /// </summary>
    public class EditStEx : EditST
    {
        #region Constants

        public const String LineDelimeter = "\r\n";

        #endregion

        #region Public Functions

        public override void Undo()
        {
            // The modified flag is read before undoing because base.Undo may change it.
            bool bWasModified = IsModified();

            base.Undo();

            // When the text was modified and nothing is left to undo, it matches the saved state
            // again; an undo on unmodified text always leaves it modified.
            if (bWasModified)
            {
                if (!CanUndo()) SetModified(false);
            }
            else
            {
                SetModified(true);
            }
        }

        public void SetCaretXY(UInt32 posX, UInt32 posY)
        {
            // A window message is sent before the caret is moved, so the caret is placed on the
            // editor window after that message is handled.
            CWnd.SendMessage(Handle, CWnd.WM_SETFOCUS, System.IntPtr.Zero, System.IntPtr.Zero);
            GotoXY(posX, posY);
        }

        public void GetCaretXY(out UInt32 charNumberX, out UInt32 lineNumberY)
        {
            int lPos = GetCaret();

            // The caret is packed into one 32-bit value: the low word is the character, the high
            // word is the line, e.g. 0x00030005 is line 3, char 5.
            charNumberX = BitHelper32.LoWord32((uint)lPos);
            lineNumberY = BitHelper32.HiWord32((uint)lPos);
        }

        public void GetCurPosXY(out UInt32 posX, out UInt32 posY)
        {
            int lPos = GetCurPos();

            posX = BitHelper32.LoWord32((uint)lPos);
            posY = BitHelper32.HiWord32((uint)lPos);
        }

        public String[] GetEditorLines()
        {
            // get all text from editor
            // ST_GetWordsXYEx using Spirit parser have some bags with CRLF

            String szText = GetText();

            // Null, not an empty array, means there is no text; callers must check for it.
            if (String.IsNullOrEmpty(szText)) return null;

            // split by lines

            return szText.Split(new string[] { LineDelimeter }, StringSplitOptions.None);
        }

        public String GetEditorLine(UInt32 lineNumber)
        {
            String[] szLines = GetEditorLines();

            // The line number is one-based, so 0 would index before the start; the check only
            // guards numbers beyond the last line.
            if (szLines == null || lineNumber > szLines.Length) return String.Empty;

            return szLines[lineNumber - 1];
        }

        public String GetEditorLine()
        {
            UInt32 charNumberX, lineNumberY;
            GetCaretXY(out charNumberX, out lineNumberY);

            // The caret line is zero-based while GetEditorLine expects a one-based number, hence
            // the +1.
            return GetEditorLine(lineNumberY + 1);
        }

        /// <summary>
        /// get symbol under caret
        /// </summary>
        /// <returns></returns>
        public override String GetSymbolName()
        {
            //  W5 SDK
            String szSymbolName = base.GetSymbolName();
            
            if (String.IsNullOrEmpty(szSymbolName))
                szSymbolName = GetSymbolName(-1);
            
            return szSymbolName;
        }

        /// <summary>
        /// get symbol under caret with offset
        /// </summary>
        /// <param name="charOffsetX"></param>
        /// <returns></returns>
        public String GetSymbolName(Int32 charOffsetX)
        {
            UInt32 charX = 0, lineY = 0;
            Int32 newCharX;

            // An offset of 0 reads at the caret and never moves it.
            if (charOffsetX != 0)
            {
                GetCaretXY(out charX, out lineY);
                // set caret to 1 char before current caret and get type 
                newCharX = (Int32)(charX + charOffsetX);

                // An offset past the line start gives an empty name, and the caret stays where it
                // was.
                if (newCharX < 0) return String.Empty;

                GotoXY((UInt32)newCharX, lineY);
            }

            //  W5 SDK
            String szSymbolName = base.GetSymbolName();

            // return caret to begin coordinate
            if (charOffsetX != 0)
                GotoXY(charX, lineY);

            return szSymbolName;
        }

        /// <summary>
        /// get symbol type under caret
        /// </summary>
        /// <returns></returns>
        public override String GetTypeName()
        {
            //  W5 SDK
            String szType = base.GetTypeName();

            if (!String.IsNullOrEmpty(szType)) 
                return szType;

            // Without a selection it retries one character to the left, e.g. when the caret is
            // just after a name; with a selection the selected text itself is returned.
            if (!HasSelection()) 
                return GetTypeName(-1);

            return GetSelText();
        }

        /// <summary>
        /// get symbol type under caret with offset
        /// </summary>
        /// <param name="charOffsetX"></param>
        /// <returns></returns>
        public String GetTypeName(Int32 charOffsetX)
        {
            UInt32 charX = 0, lineY = 0;
            Int32 newCharX;

            if (charOffsetX != 0)
            {
                GetCaretXY(out charX, out lineY);
                // set caret to 1 char before current caret and get type 
                newCharX = (Int32)(charX + charOffsetX);

                if (newCharX < 0) return String.Empty;
                
                GotoXY((UInt32)newCharX, lineY);
            }
            //  W5 SDK
            String szType = base.GetTypeName();

            // return caret to begin coordinate
            if (charOffsetX != 0)
                GotoXY(charX, lineY);

            return szType;
        }

        /// <summary>
        /// scan back from the caret to the first type
        /// </summary>
        /// <returns></returns>
        public String GetTypeNameEx()
        {
            // Variables and/or Members current position
            UInt32 charX, lineY;
            GetCaretXY(out charX, out lineY);

            // Editor lines content
            String[] szLines = GetEditorLines();
            if (szLines == null) return String.Empty;

            // check current line starting from current position
            // it's possible that variable is called dformediately 
            // for example: iiiii.VarNameIsHere.VarName|
            if (charX > 0)
            {
                // The caret line is zero-based here, used directly as an array index, unlike
                // GetEditorLine.
                String szCurrentLine = szLines[lineY].Substring(0, (int)charX);
                if (!String.IsNullOrWhiteSpace(szCurrentLine))
                {
                    String szType;
                    if (CheckLine(szCurrentLine, lineY, charX, out szType))
                    {
                        return szType;
                    }
                }
            }

            // Earlier lines are scanned bottom-up, and the first one with a '(' decides the
            // result.
            for (int i = (int)lineY - 1; i >= 0; i--)
            {
                // current line
                String szLine = szLines[i];

                // check if line exist
                if (String.IsNullOrWhiteSpace(szLine)) 
                    continue;

                String szTypeName;
                if (CheckLine(szLine, (UInt32)i, charX, out szTypeName))
                {
                    GotoXY(charX, lineY);
                    return szTypeName;
                }
            }

            return String.Empty;
        }

        private Boolean CheckLine(String line, UInt32 linePrev, UInt32 charPrev, out String value)
        {
            // Check for splitter, if found - need to determin type of symbol
            // by simpy moving to corrent char and calling Editor's GetTypeName

            Int32 index = line.LastIndexOf('(');

            // Index 0 is treated as not found, because there is no character before the bracket to
            // look up.
            if (index > 0)
            {
                line = line.Substring(index + 1);

                // Text after the last '(' means the call is already past its first argument, so
                // true is returned with an empty type and the scan stops.
                if (!String.IsNullOrWhiteSpace(line))
                {
                    value = String.Empty;
                    return true;
                }

                // The caret goes to the character just before '(' on the given line, then back to
                // the given character on that line.
                GotoXY((UInt32)(index - 1), linePrev);
                
                value = GetTypeName();

                GotoXY(charPrev, linePrev);

                return true;
            }

            value = String.Empty;
            return false;
        }

        /// <summary>
        /// Decides whether the call statement starting at the caret is already closed by its ')'
        /// and ';', using the rest of this line and all later lines.
        /// </summary>
        public Boolean FindEndOfScope()
        {
            UInt32 charX, lineY;
            GetCaretXY(out charX, out lineY);

            String[] szLines = GetEditorLines();
            if (szLines == null) return false;

            String szLine = szLines[lineY];
            if (!String.IsNullOrEmpty(szLine))
            {
                if (charX > 0) szLine = szLine.Substring((int)charX);
            }

            szLine = szLine.Trim();

            // shave next lines untill first ';' or '('
            for (Int32 i = (Int32)lineY + 1; i < szLines.Length; i++)
            {
                String szNextLine = szLines[i];

                // We need to do the find in a different way: lines chatacters before "//"
                Int32 index = szNextLine.IndexOf("//", System.StringComparison.InvariantCultureIgnoreCase);
                // Lines that start with "//" are skipped entirely; otherwise only the text before
                // "//" is appended.
                if (index != 0)
                {
                    if (index > 0) szNextLine = szNextLine.Substring(0, index);

                    szLine += szNextLine.Trim();
                }
            }

            if (String.IsNullOrWhiteSpace(szLine)) return false;

            Int32 iStart, iEnd;
            // Removes each "(* ... *)" comment, including both two-character markers, until none
            // is left or the text becomes empty.
            do 
            {
                iStart = szLine.IndexOf("(*", System.StringComparison.InvariantCultureIgnoreCase);
                if (iStart == -1) break;

                iEnd = szLine.IndexOf("*)", iStart, System.StringComparison.InvariantCultureIgnoreCase);
                if (iEnd == -1) break;

                if (iEnd - iStart < 0) break;

                szLine = szLine.Remove(iStart, (iEnd - iStart) + 2);
                szLine = szLine.Trim();
            } while (!String.IsNullOrWhiteSpace(szLine));

            int iSemicolon  = szLine.IndexOf(';');
            int iOpenBrace  = szLine.IndexOf('(');
            int iCloseBrace = szLine.IndexOf(')');

            // No ')' means the call is not closed.
            if (iCloseBrace == -1) return false; // not found
            if (iOpenBrace  == -1) return true;  // no parameters

            // A ')' before any '(' is treated as closing the current call.
            if (iCloseBrace < iOpenBrace) return true;

            if (iSemicolon != -1)
            {
                // A ';' before the first '(' ends the statement before the parameter list opens.
                if (iSemicolon < iOpenBrace) return false;
                if (iSemicolon > iCloseBrace && iOpenBrace < iCloseBrace) return false;

                return true;
            }

            return false;
        }
        #endregion
    }
}
