using System;
using System.Globalization;
using System.Runtime.InteropServices;
using SyreLio.GmasIEC61131Programming.Wrappers.WinAPI;

namespace SyreLio.GmasIEC61131Programming.Wrappers.W5 {
    /// <summary>
    /// Base of the hosted native editors (ST, LD, FBD, SFC, FF, TL, ACT). Each one lives in a child
    /// window of a class its own DLL registers, and is driven through that DLL's K5ExecuteCommand:
    /// argv[0] names the operation (the name of the method below) and the arguments follow as
    /// invariant text. The Int32 answer is a count, a flag (non-zero is true) or, for text
    /// results, the address of an ANSI string the editor owns, copied here at once.
    /// </summary>
    public abstract class Edit {
        /// <summary>
        /// Check modes of the graphic editors; cmSelection is the plain selection tool.
        /// </summary>
        public enum CheckMode {
            cmSelection = 0
        }

        /// <summary>
        /// The editor window; IntPtr.Zero until CreateWnd (or a Create* variant) has succeeded.
        /// </summary>
        protected IntPtr m_hWnd = IntPtr.Zero;

        public IntPtr Handle {
            get { return m_hWnd; }
        }

        protected abstract Int32 _Execute(String[] argv);
        protected abstract String _GetClassName();

        #region Command channel
        /// <summary>
        /// Sends one command to the editor window. With no window there is nothing to command
        /// and 0 comes back.
        /// </summary>
        public Int32 Execute(String command, params object[] args) {
            if (m_hWnd == IntPtr.Zero)
                return 0;
            String[] argv = new String[args.Length + 1];
            argv[0] = command;
            for (int i = 0; i < args.Length; i++)
                argv[i + 1] = ToArg(args[i]);
            return _Execute(argv);
        }

        static String ToArg(object arg) {
            if (arg == null)
                return String.Empty;
            if (arg is bool)
                return ((bool)arg) ? "1" : "0";
            if (arg is IntPtr)
                return ((IntPtr)arg).ToInt64().ToString(CultureInfo.InvariantCulture);
            if (arg is Enum)
                return Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            return Convert.ToString(arg, CultureInfo.InvariantCulture);
        }

        protected Boolean ExecuteBool(String command, params object[] args) {
            return Execute(command, args) != 0;
        }

        /// <summary>
        /// A zero address (no text) gives an empty string.
        /// </summary>
        protected String ExecuteString(String command, params object[] args) {
            Int32 ptr = Execute(command, args);
            if (ptr == 0)
                return String.Empty;
            return Marshal.PtrToStringAnsi(new IntPtr(ptr)) ?? String.Empty;
        }
        #endregion

        #region Window
        /// <summary>
        /// Creates the editor as a child of hWndParent, with the control ID passed in the hMenu
        /// slot as CreateWindowEx expects for child windows.
        /// </summary>
        public virtual Boolean CreateWnd(uint dwStyle, int x, int y, int width, int height, IntPtr hWndParent, uint iID) {
            m_hWnd = CWnd.CreateWindowEx(0, _GetClassName(), String.Empty, dwStyle, x, y, width, height,
                                         hWndParent, new IntPtr(iID), IntPtr.Zero, IntPtr.Zero);
            return (m_hWnd != IntPtr.Zero);
        }

        /// <summary>
        /// The variables dictionary; only the list editor (EditTL) has a dictionary variant, the
        /// others create their plain window.
        /// </summary>
        public virtual Boolean CreateDico(uint dwStyle, int x, int y, int width, int height, IntPtr hWndParent, uint iID) {
            return CreateWnd(dwStyle, x, y, width, height, hWndParent, iID);
        }

        public void MoveWindow(int x, int y, int width, int height) {
            if (m_hWnd != IntPtr.Zero)
                CWnd.MoveWindow(m_hWnd, x, y, width, height, true);
        }
        #endregion

        #region Files
        public virtual void Load(String path) { Execute("Load", path); }
        public virtual void Save(String path) { Execute("Save", path); }
        public virtual Boolean CanSave() { return ExecuteBool("CanSave"); }
        /// <summary>
        /// The file the editor works on; EditGra and EditVar keep their own.
        /// </summary>
        public virtual String GetProgramPath() { return ExecuteString("GetProgramPath"); }
        public void SetProjectPath(String path) { Execute("SetProjectPath", path); }
        public void SetID(uint id) { Execute("SetID", id); }
        #endregion

        #region Text
        public virtual String GetText() { return ExecuteString("GetText"); }
        public void SetText(String text) { Execute("SetText", text); }
        public virtual String GetSelText() { return ExecuteString("GetSelText"); }
        public String GetTextForFinding() { return ExecuteString("GetTextForFinding"); }
        public void InsertText(int line, int pos, String text) { Execute("InsertText", line, pos, text); }
        public Boolean CanInsertText() { return ExecuteBool("CanInsertText"); }
        public void InsertTextInsteadOf(int x, int y, String oldText, String newText) { Execute("InsertTextInsteadOf", x, y, oldText, newText); }
        /// <summary>
        /// Caret and positions come packed: character (or x) in the low word, line (or y) in the
        /// high word.
        /// </summary>
        public int GetCaret() { return Execute("GetCaret"); }
        public int GetCurPos() { return Execute("GetCurPos"); }
        public void GotoXY(uint x, uint y) { Execute("GotoXY", x, y); }
        public int GetSymbolPos() { return Execute("GetSymbolPos"); }
        public virtual String GetSymbolName() { return ExecuteString("GetSymbolName"); }
        public virtual String GetTypeName() { return ExecuteString("GetTypeName"); }
        public void InsertSymbol(String symbol) { Execute("InsertSymbol", symbol); }
        public Boolean CanInsertSymbol() { return ExecuteBool("CanInsertSymbol"); }
        public void AutoComplete() { Execute("AutoComplete"); }
        public int GetValueInText() { return Execute("GetValueInText"); }
        public void SetValueInText(bool valueInText) { Execute("SetValueInText", valueInText); }
        /// <summary>
        /// command is one of the W5FIND_ codes and flags a set of the W5FIND_/W5REPLACE_ bits of
        /// Const; the results are listed in the list box hwndResults when one is given. Returns
        /// the number of items found or replaced.
        /// </summary>
        public Int32 FindReplace(String find, String replace, uint command, uint flags, IntPtr hwndResults) {
            return Execute("FindReplace", find, replace, command, flags, hwndResults);
        }
        public void LocateError(String error) { Execute("LocateError", error); }
        #endregion

        #region Edition
        public Boolean HasSelection() { return ExecuteBool("HasSelection"); }
        public Boolean CanCut() { return ExecuteBool("CanCut"); }
        public void Cut() { Execute("Cut"); }
        public Boolean CanCopy() { return ExecuteBool("CanCopy"); }
        public void Copy() { Execute("Copy"); }
        public Boolean CanPaste() { return ExecuteBool("CanPaste"); }
        public void Paste() { Execute("Paste"); }
        public Boolean CanSelectAll() { return ExecuteBool("CanSelectAll"); }
        public void SelectAll() { Execute("SelectAll"); }
        public Boolean CanUndo() { return ExecuteBool("CanUndo"); }
        public virtual void Undo() { Execute("Undo"); }
        public Boolean CanRedo() { return ExecuteBool("CanRedo"); }
        public void Redo() { Execute("Redo"); }
        public Boolean IsModified() { return ExecuteBool("IsModified"); }
        public void SetModified(bool modified) { Execute("SetModified", modified); }
        public Boolean IsReadOnly() { return ExecuteBool("IsReadOnly"); }
        public void SetReadOnly(bool readOnly) { Execute("SetReadOnly", readOnly); }
        public void SetAutoEdit(uint flags) { Execute("SetAutoEdit", flags); }
        public Boolean CanInsertComment() { return ExecuteBool("CanInsertComment"); }
        public void InsertComment() { Execute("InsertComment"); }
        public Boolean CanRemoveComment() { return ExecuteBool("CanRemoveComment"); }
        public void RemoveComment() { Execute("RemoveComment"); }
        public Boolean IsEmpty() { return ExecuteBool("IsEmpty"); }
        /// <summary>
        /// Deletes the selection.
        /// </summary>
        public Boolean CanClear() { return ExecuteBool("CanClear"); }
        public void Clear() { Execute("Clear"); }
        #endregion

        #region Tools and modes
        public Boolean CanCheck(CheckMode mode) { return CanCheck((int)mode); }
        public Boolean CanCheck(int mode) { return ExecuteBool("CanCheck", mode); }
        public Boolean IsCheck(CheckMode mode) { return IsCheck((int)mode); }
        public Boolean IsCheck(int mode) { return ExecuteBool("IsCheck", mode); }
        public void Check(CheckMode mode) { Check((int)mode); }
        public void Check(int mode) { Execute("Check", mode); }
        public Boolean CanAlign() { return ExecuteBool("CanAlign"); }
        public void Align(int dx, int dy) { Execute("Align", dx, dy); }
        public Boolean CanResize() { return ExecuteBool("CanResize"); }
        public void Resize(bool width, bool height) { Execute("Resize", width, height); }
        public Boolean CanSetGrid() { return ExecuteBool("CanSetGrid"); }
        public void SetGrid(bool show) { Execute("SetGrid", show); }
        public String GetRules() { return ExecuteString("GetRules"); }
        public void SetRules(String rules) { Execute("SetRules", rules); }
        public Boolean CanChangeBkColor() { return ExecuteBool("CanChangeBkColor"); }
        public void ChangeBkColor() { Execute("ChangeBkColor"); }
        public Boolean CanMoveTop() { return ExecuteBool("CanMoveTop"); }
        public void MoveTop() { Execute("MoveTop"); }
        public Boolean CanMoveBottom() { return ExecuteBool("CanMoveBottom"); }
        public void MoveBottom() { Execute("MoveBottom"); }
        public Boolean CanSetZoom() { return ExecuteBool("CanSetZoom"); }
        /// <summary>
        /// direction is one of the W5ZOOM_ codes of Const; ratio is used by W5ZOOM_AT.
        /// </summary>
        public void SetZoom(int direction, int ratio) { Execute("SetZoom", direction, ratio); }
        public Boolean CanSwapItemStyle() { return ExecuteBool("CanSwapItemStyle"); }
        public void SwapItemStyle() { Execute("SwapItemStyle"); }
        public Boolean CanRenumber() { return ExecuteBool("CanRenumber"); }
        public void Renumber() { Execute("Renumber"); }
        public Boolean CanEnterSelRef() { return ExecuteBool("CanEnterSelRef"); }
        public void EnterSelRef() { Execute("EnterSelRef"); }
        public Boolean CanDisplayFBDOrder() { return ExecuteBool("CanDisplayFBDOrder"); }
        public void DisplayFBDOrder() { Execute("DisplayFBDOrder"); }
        public Boolean CanShowSpy() { return ExecuteBool("CanShowSpy"); }
        public Boolean IsSpyVisible() { return ExecuteBool("IsSpyVisible"); }
        public void ShowSpy(bool show) { Execute("ShowSpy", show); }
        public Boolean CanActivate() { return ExecuteBool("CanActivate"); }
        public Boolean GetActivation() { return ExecuteBool("GetActivation"); }
        public void SetActivation(bool active) { Execute("SetActivation", active); }
        public String GetProperties() { return ExecuteString("GetProperties"); }
        public void SetProperties(String properties) { Execute("SetProperties", properties); }
        public Boolean SetInfos(uint info, IntPtr value) { return ExecuteBool("SetInfos", info, value); }
        /// <summary>
        /// pInfos is the address of a marshalled W5TooltipInfos block, valid for this call only.
        /// </summary>
        public Boolean SetTooltipInfos(bool enable, IntPtr pInfos) { return ExecuteBool("SetTooltipInfos", enable, pInfos); }
        #endregion

        #region Ladder
        public Boolean CanInsertRung() { return ExecuteBool("CanInsertRung"); }
        public void InsertRung() { Execute("InsertRung"); }
        public Boolean CanInsertJump() { return ExecuteBool("CanInsertJump"); }
        public void InsertJump() { Execute("InsertJump"); }
        public Boolean CanInsertHorz() { return ExecuteBool("CanInsertHorz"); }
        public void InsertHorz() { Execute("InsertHorz"); }
        public Boolean CanInsertCoil() { return ExecuteBool("CanInsertCoil"); }
        public void InsertCoil() { Execute("InsertCoil"); }
        public Boolean CanAlignCoils() { return ExecuteBool("CanAlignCoils"); }
        public void AlignCoils() { Execute("AlignCoils"); }
        public Boolean CanInsertContactBefore() { return ExecuteBool("CanInsertContactBefore"); }
        public void InsertContactBefore() { Execute("InsertContactBefore"); }
        public Boolean CanInsertContactAfter() { return ExecuteBool("CanInsertContactAfter"); }
        public void InsertContactAfter() { Execute("InsertContactAfter"); }
        public Boolean CanInsertContactParallel() { return ExecuteBool("CanInsertContactParallel"); }
        public void InsertContactParallel() { Execute("InsertContactParallel"); }
        public Boolean CanInsertFBBefore() { return ExecuteBool("CanInsertFBBefore"); }
        public void InsertFBBefore() { Execute("InsertFBBefore"); }
        public Boolean CanInsertFBAfter() { return ExecuteBool("CanInsertFBAfter"); }
        public void InsertFBAfter() { Execute("InsertFBAfter"); }
        public Boolean CanInsertFBParallel() { return ExecuteBool("CanInsertFBParallel"); }
        public void InsertFBParallel() { Execute("InsertFBParallel"); }
        #endregion

        #region SFC
        /// <summary>
        /// The selected step or transition, 0 when none is selected.
        /// </summary>
        public int IsSelStep() { return Execute("IsSelStep"); }
        public int IsSelTrans() { return Execute("IsSelTrans"); }
        public void SetTimer() { Execute("SetTimer"); }
        /// <summary>
        /// The display filter, one of the DISPLAY_ codes of EditSFC.
        /// </summary>
        public int GetDisplay() { return Execute("GetDisplay"); }
        public void SetDisplay(int display) { Execute("SetDisplay", display); }
        public void SetSFCSettings2(int settings) { Execute("SetSFCSettings2", settings); }
        public void LockStep(bool lockStep, int step) { Execute("LockStep", lockStep, step); }
        public void LockTrans(bool lockTrans, int transition) { Execute("LockTrans", lockTrans, transition); }
        /// <summary>
        /// Level two bodies of a step: the default body, the P1, N and P0 actions and the note.
        /// The languages are the W5EDITSFCLV2_ codes of EditSFC.
        /// </summary>
        public String GetStepCode_Def(int step) { return ExecuteString("GetStepCode_Def", step); }
        public void SetStepCode_Def(int step, String code) { Execute("SetStepCode_Def", step, code); }
        public String GetStepCode_P1(int step) { return ExecuteString("GetStepCode_P1", step); }
        public void SetStepCode_P1(int step, String code) { Execute("SetStepCode_P1", step, code); }
        public String GetStepCode_N(int step) { return ExecuteString("GetStepCode_N", step); }
        public void SetStepCode_N(int step, String code) { Execute("SetStepCode_N", step, code); }
        public String GetStepCode_P0(int step) { return ExecuteString("GetStepCode_P0", step); }
        public void SetStepCode_P0(int step, String code) { Execute("SetStepCode_P0", step, code); }
        public String GetStepNote(int step) { return ExecuteString("GetStepNote", step); }
        public void SetStepNote(int step, String note) { Execute("SetStepNote", step, note); }
        public int GetStepLanguageP1(int step) { return Execute("GetStepLanguageP1", step); }
        public int GetStepLanguageN(int step) { return Execute("GetStepLanguageN", step); }
        public int GetStepLanguageP0(int step) { return Execute("GetStepLanguageP0", step); }
        public String GetTransCode(int transition) { return ExecuteString("GetTransCode", transition); }
        public void SetTransCode(int transition, String code) { Execute("SetTransCode", transition, code); }
        public String GetTransNote(int transition) { return ExecuteString("GetTransNote", transition); }
        public void SetTransNote(int transition, String note) { Execute("SetTransNote", transition, note); }
        public int GetTransLanguage(int transition) { return Execute("GetTransLanguage", transition); }
        #endregion

        #region Function blocks and instances
        public Boolean CanInsertFB() { return ExecuteBool("CanInsertFB"); }
        public void InsertFB(String name) { Execute("InsertFB", name); }
        public void SetFB(String name, uint id, int nbIn, int nbOut, bool isFunctionBlock, bool isDBObject) {
            Execute("SetFB", name, id, nbIn, nbOut, isFunctionBlock, isDBObject);
        }
        public void InsertVarAfterInsertFB(bool insert) { Execute("InsertVarAfterInsertFB", insert); }
        public void AutoDeclareInst(bool auto) { Execute("AutoDeclareInst", auto); }
        public void PromptInstance(bool prompt) { Execute("PromptInstance", prompt); }
        public String GetInstance() { return ExecuteString("GetInstance"); }
        public void SetInstance(String instance) { Execute("SetInstance", instance); }
        public String GetParent() { return ExecuteString("GetParent"); }
        public void SetParent(String parent) { Execute("SetParent", parent); }
        #endregion

        #region Debug
        public Boolean IsDebug() { return ExecuteBool("IsDebug"); }
        public void SetDebug(bool debug) { Execute("SetDebug", debug); }
        /// <summary>
        /// The breakpoints as the editor lists them, one breakpoint description after another.
        /// </summary>
        public String GetBkpList() { return ExecuteString("GetBkpList"); }
        public void SetBkpEx(String location, uint state) { Execute("SetBkpEx", location, state); }
        public void RemoveAllBkp() { Execute("RemoveAllBkp"); }
        public Boolean HasBreakpoint() { return ExecuteBool("HasBreakpoint"); }
        public Boolean HasTracepoint() { return ExecuteBool("HasTracepoint"); }
        public void SetStepPos(String location) { Execute("SetStepPos", location); }
        public void ResetStepPos() { Execute("ResetStepPos"); }
        #endregion
    }
}
