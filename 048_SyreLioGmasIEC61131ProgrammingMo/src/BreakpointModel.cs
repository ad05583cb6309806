using SyreLio.GmasIEC61131Programming.Wrappers;
using System;

namespace SyreLio.GmasIEC61131Programming.Model
{

    /// <summary>
    /// Summary description for BreakpointModel
    /// </summary>
    public class BreakpointModel : ProgramContainer, ICloneable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BreakpointModel"/> class.
        /// </summary>
        /// <param name="id">The breakpoint identifier.</param>
        /// <param name="program">The program the Breakpoint is in.</param>
        /// <param name="x">The Breakpoint X position in the Program.</param>
        /// <param name="y">The Breakpoint Y position in the Program.</param>
        /// <param name="type">The Breakpoint type.</param>
        /// <param name="sfcLocation">The SFC path.</param>
        /// <param name="sfcActionBlock">The SFC Block.</param>
        /// <param name="sfcLevelTwoLanguage">Program sfc type.</param>
        public BreakpointModel(uint id, ProgramModel program, uint x, uint y, BreakpointType type, string sfcLocation, string sfcActionBlock, ProgramLanguage sfcLevelTwoLanguage) : 
                base(string.Format("Breakpoint {0}", id), program)
        {
            // The base name is built from the id, e.g. id 7 gives "Breakpoint 7". Later changes to
            // BreakpointID do not update it.
            Initialize(id, x, y, type, sfcLocation, sfcActionBlock, sfcLevelTwoLanguage);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BreakpointModel"/> class.
        /// </summary>
        /// <param name="id">The breakpoint identifier.</param>
        /// <param name="type">The type.</param>
        /// <param name="location">The location.</param>
	    public BreakpointModel(uint id, BreakpointType type, BreakpointLocation location) : 
                base(string.Format("Breakpoint {0}", id), location.Program)
	    {
            // location must not be null, because location.Program is read in the base call before
            // this body runs.
            Initialize(id, location.X, location.Y, type, location.SfcLocation, location.SfcActionBlock, location.SfcLevelTwoLanguage);
	    }

        /// <summary>
        /// For all non SFC programs.
        /// SFC is managed by the SFCStepModel::Breakpoint, and the SFCTransitionModel::Breakpoint
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // This uses the full constructor, so the copy shares the same Program reference.
            // BreakpointInfo is not copied and is rebuilt on the first GetBreakpointInfo call.
            return new BreakpointModel(BreakpointID, Program, X, Y, Type, SfcLocation, SfcActionBlock, SfcLevelTwoLanguage);
        }
        /// <summary>
        /// Initializes the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="type">The type.</param>
        /// <param name="sfcLocation">The SFC path.</param>
        /// <param name="sfcActionBlock">The SFC block.</param>
        /// <param name="sfcLevelTwoLanguage">Program sfc type.</param>
        public void Initialize(uint id, uint x, uint y, BreakpointType type, string sfcLocation="", string sfcActionBlock="", ProgramLanguage sfcLevelTwoLanguage=ProgramLanguage.ST)
        {
            // BreakpointID alone drives Equals, == and GetHashCode. Reassigning it while the
            // instance sits in a hashed collection makes it unreachable there.
            BreakpointID = id;
            X = x;
            Y = y;
            Type = type;
            SfcLocation = sfcLocation;
            SfcActionBlock = sfcActionBlock;
            SfcLevelTwoLanguage = sfcLevelTwoLanguage;
        }

        /// <summary>
        /// Makes BreakpointInfo data.
        /// </summary>
        /// <returns>breakpoint info.</returns>
        public string MakeBreakpointInfo()
        {
            string sfcBreakpointInfo;

            if (IsInitialized)
            {
                // This reads Program, which is why it sits behind IsInitialized. A null Program
                // would throw here.
                switch (Program.ProgramLanguage)
                {
                    case ProgramLanguage.ST:
                    case ProgramLanguage.IL:
                        // For ST and IL only Y is shown. For example, program "Main" with Y 12
                        // gives "Main: (12): ".
                        sfcBreakpointInfo = string.Format("{0}: ({1}): ", ProgramName, Y);
                        break;
                    case ProgramLanguage.FBD:
                    case ProgramLanguage.LD:
                    // Any language not listed, including values added later, falls into the
                    // two-coordinate format. The SFC case placed after default is still matched,
                    // since case order does not matter in C#.
                    default:
                        sfcBreakpointInfo = string.Format("{0}: ({1},{2}): ", ProgramName, X, Y);
                        break;
                    case ProgramLanguage.SFC:
                        // In SFC the format follows the language of the step or action body, not
                        // the chart itself.
                        switch (SfcLevelTwoLanguage)
                        {
                            case ProgramLanguage.ST:
                            case ProgramLanguage.IL:
                                sfcBreakpointInfo = string.Format("{0}: ({1}): ", ProgramName, Y);
                                break;
                            default:
                                sfcBreakpointInfo = string.Format("{0}: ({1},{2}): ", ProgramName, X, Y);
                                break;
                        }
                        break;
                }
            }
            else
            {
                // Without a program the language is unknown, so both coordinates are always shown.
                sfcBreakpointInfo = string.Format("{0}: ({1},{2}): ", ProgramName, X, Y);
            }

            // The suffix goes after the position in every branch, so the text always starts with
            // the location.
            if (Type == BreakpointType.Tracepoint)
            {
                sfcBreakpointInfo += "<Trace Point>";
            }

            return sfcBreakpointInfo;
        }

        /// <summary>
        /// Makes Level2 BreakpointInfo data.
        /// </summary>
        /// <returns>breakpoint info.</returns>
        public string MakeLevelTwoBreakpointInfo()
        {
            string sfcBreakpointInfo;

            if (IsInitialized)
            {
                switch (Program.ProgramLanguage)
                {
                    case ProgramLanguage.ST:
                    case ProgramLanguage.IL:
                        sfcBreakpointInfo = string.Format("{0}: ({1}): ", ProgramName, Y);
                        break;
                    case ProgramLanguage.FBD:
                    case ProgramLanguage.LD:
                    default:
                        sfcBreakpointInfo = string.Format("{0}: ({1},{2}): ", ProgramName, X, Y);
                        break;
                    case ProgramLanguage.SFC:
                        switch (SfcLevelTwoLanguage)
                        {
                            case ProgramLanguage.ST:
                            case ProgramLanguage.IL:
                                // The level-two form adds the step path and the action block,
                                // joined by '-', before the position.
                                sfcBreakpointInfo = string.Format("{0}: {1}-{2}({3}): ", ProgramName, SfcLocation, SfcActionBlock, Y);
                                break;
                            default:
                                sfcBreakpointInfo = string.Format("{0}: {1}-{2}({3},{4}): ", ProgramName, SfcLocation, SfcActionBlock, X, Y);
                                break;
                        }
                        break;
                }
            }
            else
            {
                sfcBreakpointInfo = string.Format("{0}: ({1},{2}): ", ProgramName, X, Y);
            }

            if (Type == BreakpointType.Tracepoint)
            {
                sfcBreakpointInfo += "<Trace Point>";
            }

            return sfcBreakpointInfo;
        }
        /// <summary>
        /// Gets Breakpoint Info data.
        /// </summary>
        /// <param name="refreshInfo">if set to <c>true</c> the breakpoint info will be re-created.</param>
        /// <returns>breakpoint info.</returns>
        public string GetBreakpointInfo(bool refreshInfo=false)
        {
            // The cached text is rebuilt only when it is null or empty or when refreshInfo is
            // true. After X, Y, Type, the SFC fields or the program change, pass true or callers
            // keep getting the old text. Only the short format from MakeBreakpointInfo is cached
            // here, never the level-two format.
            if (string.IsNullOrEmpty(BreakpointInfo) || refreshInfo)
            {
                BreakpointInfo = MakeBreakpointInfo();
            }

            return BreakpointInfo;
        }

        /// <summary>
        /// Converts this debug breakpoint to BreakpointLocation.
        /// </summary>
        /// <returns>BreakpointLocation</returns>
        public static implicit operator BreakpointLocation(BreakpointModel obj)
        {
            if (obj != null)
            {
                // A null breakpoint converts to a null location. Only position data is carried
                // over; the id and type are lost.
                return new BreakpointLocation(obj.Program, obj.SfcLocation, obj.SfcActionBlock, obj.SfcLevelTwoLanguage, obj.X, obj.Y);
            }

            return null;
        }
        #region Properties
        /// <summary>
        /// Gets or sets the breakpoint id.
        /// </summary>
        /// <value>
        /// The breakpoint id.
        /// </value>
        public uint BreakpointID { get; set; }
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public BreakpointType Type { get; set; }
        /// <summary>
        /// Gets or sets the breakpoint information.
        /// </summary>
        /// <value>
        /// The breakpoint information.
        /// </value>
        public string BreakpointInfo { get; set; }
        /// <summary>
        /// Gets or sets the X position of the breakpoint in the program.
        /// </summary>
        /// <value>
        /// The X position of the breakpoint in the program.
        /// </value>
        public uint X { get; set; }
        /// <summary>
        /// Gets or sets the Y position of the breakpoint in the program.
        /// </summary>
        /// <value>
        /// The Y position of the breakpoint in the program.
        /// </value>
        public uint Y { get; set; }
        /// <summary>
        /// Gets or sets the SFC path.
        /// </summary>
        /// <value>
        /// The SFC path.
        /// </value>
        public string SfcLocation { get; set; }

        /// <summary>
        /// Gets or sets the SFC block.
        /// </summary>
        /// <value>
        /// The SFC block.
        /// </value>
        public string SfcActionBlock { get; set; }
        /// <summary>
        /// Gets or sets the type of the sfc.
        /// </summary>
        /// <value>
        /// The type of the sfc.
        /// </value>
        public ProgramLanguage SfcLevelTwoLanguage { get; set; }

        /// <summary>
        /// Determines whether Breakpoint is initialized.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is initialized]; otherwise, <c>false</c>.
        /// </value>
	    public bool IsInitialized
	    {
	        get
	        {
	            // Only the Program reference is checked here. Coordinates and SFC strings may
	            // still be defaults.
	            return Program != null;
	        }
	    }
        /// <summary>
        /// Determines whether it is Breakpoint.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is Breakpoint]; otherwise, <c>false</c>.
        /// </value>
	    public bool IsBreakpoint
	    {
	        get
	        {
	            return Type == BreakpointType.Breakpoint;
	        }
	    }
        /// <summary>
        /// Determines whether it is Tracepoint.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is Tracepoint]; otherwise, <c>false</c>.
        /// </value>
	    public bool IsTracepoint
	    {
	        get
	        {
	            return Type == BreakpointType.Tracepoint;
	        }
	    }
        /// <summary>
        /// Determines that Breakpoint is in SFC.
        /// </summary>
        /// <value>
        /// <c>true</c> if [is SFC]; otherwise, <c>false</c>.
        /// </value>
	    public bool IsSFC
	    {
	        get
	        {
	            // This returns false rather than throwing when no program is set.
	            return Program != null && Program.ProgramLanguage == ProgramLanguage.SFC;
	        }
	    }

        #endregion Properties
        #region equals and compare

        
        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // obj as BreakpointModel yields null for other types, so the typed overload returns
            // false for them.
            return obj != null && Equals(obj as BreakpointModel);
        }

        /// <summary>
        /// Determines whether the specified <see cref="BreakpointModel" />, is equal to this instance.
        /// </summary>
        /// <param name="bkp">The <see cref="BreakpointModel" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="BreakpointModel" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(BreakpointModel bkp)
        {
            // Equality is by id only. Two breakpoints at the same spot with different ids are not
            // equal, and one id at two spots is. Use IsEqualeBreakpoint to compare by location.
            return bkp != null && bkp.BreakpointID == BreakpointID;
        }
        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // An id above int.MaxValue wraps to a negative hash in an unchecked context. That is
            // harmless because Equals also compares only the id.
            return (int)BreakpointID;
        }
        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(BreakpointModel left, BreakpointModel right)
        {
            // This also returns true when both sides are null.
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)left == null) || ((object)right == null))
            {
                return false;
            }

            // Return true if the fields match:
            return left.BreakpointID == right.BreakpointID;
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(BreakpointModel left, BreakpointModel right)
        {
            // Defined through == so that the two operators cannot disagree.
            return !(left == right);
        }

        /// <summary>
        /// Determines whether the specified <see cref="IBreakpoint"/>, is equal to this instance.
        /// </summary>
        /// <param name="programName">programName to compare</param>
        /// <param name="sfcLocation">sfcLocation to compare</param>
        /// <param name="sfcActionBlock">sfcActionBlock to compare</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>returns true if breakpoint are in the same location</returns>
        public bool IsEqualeBreakpoint(string programName, string sfcLocation, string sfcActionBlock, uint x, uint y)
        {
            // The program name is compared with case, but the SFC strings are not. String.Compare
            // treats null and "" as different, so a null SfcLocation will not match "".
            return ProgramName == programName &&
                    X == x &&
                    Y == y &&
                    String.Compare(SfcLocation, sfcLocation, StringComparison.OrdinalIgnoreCase) == 0 &&
                    String.Compare(SfcActionBlock, sfcActionBlock, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Determines whether the specified Level2 <see cref="IBreakpoint"/>, is equal to this instance.
        /// </summary>
        /// <param name="debuggingData">The debugging data.</param>
        /// <returns>
        /// returns true if breakpoint are in the same location
        /// </returns>
        public bool IsEqualeLevelTwoBreakpoint(string debuggingData)
        {
            // The whole generated text must match debuggingData, ignoring case under the invariant
            // culture. That includes the trailing ": " and, for tracepoints, the "<Trace Point>"
            // suffix. Any change to the formats in MakeLevelTwoBreakpointInfo changes what
            // matches. For example, program "Main", step "S1", block "A1", ST body and Y 12 gives
            // "Main: S1-A1(12): ".
            return String.Compare(MakeLevelTwoBreakpointInfo(),debuggingData,StringComparison.InvariantCultureIgnoreCase) == 0;
        }
        #endregion equals and compare

    }
}
