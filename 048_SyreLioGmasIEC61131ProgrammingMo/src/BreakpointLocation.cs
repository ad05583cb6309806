/*
 * Describes a spot where a breakpoint may sit: the program, X and Y coordinates and, for SFC
 * programs, an SFC location, an action block and a level-two language. IsValid is checked in
 * layers. The textual and graphical subclasses first reject out-of-range coordinates and then
 * defer to the base check. The base check needs a program, rejects blank or comment-only lines in
 * a textual editor, and requires both SFC strings for SFC programs. Breakpoint finds the matching
 * entry by handing this location to the owning project's breakpoint collection.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SyreLio.GmasIEC61131Programming.Model
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class BreakpointLocation
    {
        #region Constructors

        /// <summary>
        /// The SFC fields stay null here, so IsValid returns false for a location in an SFC program
        /// built this way.
        /// </summary>
        public BreakpointLocation(ProgramModel program, UInt32 x, UInt32 y)
        {
            Program = program;
            X = x;
            Y = y;
        }

        /// <summary>
        /// Chains to the basic constructor first, so Program, X and Y are set before the SFC
        /// fields.
        /// </summary>
        public BreakpointLocation(ProgramModel program, String sfcLocation, String sfcActionBlock,
            ProgramLanguage sfcLevelTwoLanguage, UInt32 x, UInt32 y)
            : this(program, x, y)
        {
            SfcLocation = sfcLocation;
            SfcActionBlock = sfcActionBlock;
            SfcLevelTwoLanguage = sfcLevelTwoLanguage;
        }

        #endregion

        #region Public Properties

        public String ProgramName
        {
            // Gives an empty string instead of null when no program is attached, so callers can
            // compare or display it without a null check.
            get { return Program == null ? String.Empty : Program.Name; }
        }

        /// <summary>
        /// Returns <code>true</code> if the breakpoint is defined in the place which may contain a breakpoint.
        /// For example, a breakpoint cannot be defined in a comment in ST.
        /// </summary>
        public virtual bool IsValid
        {
            get
            {
                if (Program == null)
                {
                    // No program, no breakpoint
                    return false;
                }

                // Only textual editors get the line check; a graphical editor or a missing editor
                // skips straight to the SFC test. Y is read as a 1-based line number, so Y = 0 or
                // a Y past the last line yields an empty string and fails the whitespace test
                // below.
                if (Program.EditorContext != null && Program.EditorContext.Editor != null &&
                    EditorContextHelper.IsTextualEditor(Program.EditorContext.Editor))
                {
                    // Textual editor
                    String line = EditorContextHelper.GetEditorLine(Program.EditorContext.Editor, Y);
                    if (String.IsNullOrWhiteSpace(line))
                    {
                        // Text is empty, breakpoint is not valid
                        return false;
                    }
                    line = line.Trim();
                    // Trimming first means "   // note" counts as a comment, while "x := 1; //
                    // note" does not, because "//" is not at index 0.
                    if (line.IndexOf("//", StringComparison.Ordinal) == 0)
                    {
                        // Breakpoint in a comment
                        return false;
                    }
                }

                // Both SFC strings must be non-empty; SfcLevelTwoLanguage is not checked.
                if (IsSFC)
                {
                    if (String.IsNullOrEmpty(SfcLocation) || String.IsNullOrEmpty(SfcActionBlock))
                    {
                        return false;
                    }
                }

                // This location seems to be a valid breakpoint location
                return true;
            }
        }

        public Boolean IsSFC
        {
            get { return Program != null && Program.ProgramLanguage == ProgramLanguage.SFC; }
        }

        public BreakpointModel Breakpoint
        {
            get
            {
                if (Program == null || Program.Project == null || Program.Project.Breakpoints == null)
                {
                    return null;
                }
                // The collection does the matching; the result is null when the program, its
                // project or the breakpoint list is missing.
                return Program.Project.Breakpoints.SelectBreakpoint(this);
            }
        }

        #endregion

        #region Public Members

        /// <summary>
        /// These are public mutable fields; in textual editors Y is the line number.
        /// </summary>
        public ProgramModel Program;
        public String SfcLocation;
        public String SfcActionBlock;
        public ProgramLanguage SfcLevelTwoLanguage;
        public UInt32 X;
        public UInt32 Y;

        #endregion
    }

    /// <summary>
    /// In a textual editor X is always 0 through these constructors, so only the line Y identifies
    /// the location.
    /// </summary>
    public class BreakpointLocationInTextualEditor : BreakpointLocation
    {
        #region Constructors

        public BreakpointLocationInTextualEditor(ProgramModel program, UInt32 y)
            : base(program, 0, y)
        {
        }

        public BreakpointLocationInTextualEditor(ProgramModel program, String sfcLocation, String sfcActionBlock,
            ProgramLanguage sfcLevelTwoLanguage, UInt32 y)
            : base(program, sfcLocation, sfcActionBlock, sfcLevelTwoLanguage, 0, y)
        {
        }

        #endregion

        #region Public Properties

        public override bool IsValid
        {
            get
            {
                if (Y >= 0xFFFF || Y == 0)
                {
                    // Bad breakpoint
                    return false;
                }

                return base.IsValid;
            }
        }

        #endregion
    }

    /// <summary>
    /// A graphical location keeps both coordinates as given.
    /// </summary>
    public class BreakpointLocationInGraphicalEditor : BreakpointLocation
    {
        #region Constructors

        public BreakpointLocationInGraphicalEditor(ProgramModel program, UInt32 x, UInt32 y)
            : base(program, x, y)
        {
        }

        public BreakpointLocationInGraphicalEditor(ProgramModel program, String sfcLocation, String sfcActionBlock,
            ProgramLanguage sfcLevelTwoLanguage, UInt32 x, UInt32 y)
            : base(program, sfcLocation, sfcActionBlock, sfcLevelTwoLanguage, x, y)
        {
        }

        #endregion

        #region Public Properties

        public override bool IsValid
        {
            get
            {
                // Either coordinate at 0xFFFF or above is rejected; unlike the textual case, zero
                // passes on to the base check.
                if (X >= 0xFFFF || Y >= 0xFFFF)
                {
                    // Bad breakpoint
                    return false;
                }

                return base.IsValid;
            }
        }

        #endregion
    }
}
