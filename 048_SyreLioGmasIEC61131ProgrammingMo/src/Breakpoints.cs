/*
 * Keeps an IDE's set of breakpoints and tracepoints for a project, keyed by a numeric ID, and
 * stores each program's share of them in a text file next to the project named after the program
 * with an ".opt" extension. LoadBreakpoints reads every program's file into a new collection
 * through ReadOptFile. SaveBreakpoints deletes each file and rewrites it through CreateOptFile
 * from the subset SelectBreakpoints returns. Entries come either from those files or from a
 * debugger info string that AddBreakpoint(id, info) parses according to the program's language. At
 * most 16 entries are held, with IDs 0 to 15 handed out by GetFirstFreeID.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SyreLio.Core.UI.DynamicProperty;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Helper.XML;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Dictionary from breakpoint ID to model, bound to one project; the ID key always equals the
    /// model's BreakpointID because entries are added only through AddBreakpoint.
    /// </summary>
    public class Breakpoints : SerializableDictionary<uint, BreakpointModel>, ICloneable
    {
        #region Constructor

        /// <summary>
        /// Project supplies the folder and program list for loading, saving and deleting, and the
        /// name lookup in AddBreakpoint(id, info); when it is null those instance methods return
        /// false, null or do nothing.
        /// </summary>
        public Breakpoints(ProjectModel project)
        {
            Project = project;
        }

        /// <summary>
        /// The copy receives the same Project reference as obj, and the entries are passed to the
        /// base dictionary's copy constructor.
        /// </summary>
        public Breakpoints(Breakpoints obj): base(obj)
        {
            Project = obj.Project;
        }

        public object Clone()
        {
            return new Breakpoints(this);
        }

        #endregion

        #region Load save

        /// <summary>
        /// Returns null, not an empty collection, when there is no project or it has no programs; a
        /// program without an .opt file contributes nothing, and a file that fails to read is
        /// skipped silently because ReadOptFile's result is ignored.
        /// </summary>
        public static Breakpoints LoadBreakpoints(ProjectModel project)
        {
            if (project == null || project.Programs == null || project.Programs.Count == 0)
            {
                return null;
            }

            string folder = project.Folder;
            Breakpoints result = new Breakpoints(project);
            // The Programs key is used as the file-name stem, e.g. key "Main" in folder F reads
            // F\Main.opt.
            foreach (KeyValuePair<string, ProgramModel> pair in project.Programs)
            {
                string optFile = Path.Combine(folder, pair.Key + ".opt");
                if (File.Exists(optFile))
                {
                    ReadOptFile(optFile, pair.Value, result);
                }
            }
            return result;
        }

        /// <summary>
        /// Rewrites one .opt file per program in the project, so programs without breakpoints end
        /// up with no file at all.
        /// </summary>
        public bool SaveBreakpoints()
        {
            if (Project == null)
            {
                return false;
            }

            bool success = true;
            string folder = Project.Folder;
            foreach (KeyValuePair<string, ProgramModel> pair in Project.Programs)
            {
                string optFile = Path.Combine(folder, pair.Key + ".opt");
                // A failed delete stops the whole save at once, leaving later programs untouched
                // and returning false.
                if (!FileHelper.DeleteFile(optFile))
                {
                    return false;
                }

                Breakpoints breakpoints = SelectBreakpoints(pair.Key);
                // A write failure only marks the result as false, and the loop carries on with the
                // remaining programs.
                if (breakpoints.Count > 0 && !CreateOptFile(optFile, breakpoints))
                {
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Saves a single program, using the folder of the program's own project and its Name as
        /// the file stem rather than this collection's Project.
        /// </summary>
        public bool SaveBreakpoints(ProgramModel program)
        {
            if (program == null || program.Project == null)
            {
                return false;
            }

            string optFile = Path.Combine(program.Project.Folder, program.Name + ".opt");
            if (!FileHelper.DeleteFile(optFile))
            {
                return false;
            }

            Breakpoints breakpoints = SelectBreakpoints(program);
            // An empty selection counts as success, since deleting the old file is then all there
            // is to do.
            return breakpoints.Count <= 0 || CreateOptFile(optFile, breakpoints);
        }

        #endregion

        #region Read and create files

        // Read a BM OPT
        public static bool ReadOptFile(string optFile, ProgramModel program, Breakpoints breakpoints)
        {
            // Parses every line starting with "BKP=" as entries separated by ';', each shaped
            // "x,y" optionally followed by "<SFC:location:block:language>" and "<Trace Point>",
            // and adds them to breakpoints with fresh IDs; other lines, such as the
            // "[BREAKPOINTS]" header, are ignored.
            bool success = true;
            StreamReader sr = null;

            try
            {
                // FileShare.ReadWrite lets the file be read while another handle has it open for
                // writing.
                sr = new StreamReader(new FileStream(optFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (string.IsNullOrEmpty(line))
                    {
                        continue;
                    }

                    // The prefix must start the line exactly and is case-sensitive; "bkp=" or "
                    // BKP=" lines are skipped.
                    if (line.IndexOf("BKP=", StringComparison.Ordinal) != 0)
                    {
                        continue;
                    }

                    line = line.Substring(4);
                    if (string.IsNullOrEmpty(line))
                    {
                        continue;
                    }

                    string[] bps = line.Split(new [] {';'});
                    foreach (string bp in bps)
                    {
                        if (string.IsNullOrEmpty(bp))
                        {
                            continue;
                        }

                        // The trace marker may appear anywhere in the entry, so its position
                        // relative to the SFC part does not matter.
                        bool isTrace = bp.IndexOf("<Trace Point>", StringComparison.Ordinal) != -1;
                        int posInfo = bp.IndexOf('<');
                        // Coordinates are the text before the first '<'; e.g. "0,12<SFC:GS2:N:1>"
                        // gives "0,12", so x=0 and y=12, while "5" or "5,a" fail to parse and the
                        // entry is dropped.
                        string name = posInfo != -1 ? bp.Substring(0, posInfo) : bp;
                        int posName = name.IndexOf(',');
                        uint x;
                        uint y;

                        if (posName == -1 || 
                            !uint.TryParse(name.Substring(0, posName), NumberStyles.Any, CultureInfo.InvariantCulture, out x) ||
                            !uint.TryParse(name.Substring(posName + 1), NumberStyles.Any, CultureInfo.InvariantCulture, out y))
                        {
                            continue;
                        }

                        string sfcLocation = string.Empty;
                        string sfcActionBlock = string.Empty;
                        ProgramLanguage sfcLevelTwoLanguage = ProgramLanguage.ANY;

                        // Without an SFC part, location and action block stay empty and the
                        // language stays ANY.
                        int posSfc = bp.IndexOf("<SFC:", StringComparison.Ordinal);
                        if (posSfc != -1)
                        {
                            posSfc += 5;
                            int end = bp.IndexOf(">", posSfc, StringComparison.Ordinal);
                            if (end == -1)
                            {
                                continue;
                            }

                            string sfcInfo = bp.Substring(posSfc, end - posSfc);
                            if (string.IsNullOrEmpty(sfcInfo))
                            {
                                continue;
                            }

                            // Fewer than three ':'-separated fields drops the entry; parts beyond
                            // the third are ignored.
                            string[] sfcInfos = sfcInfo.Split(new [] {':'});
                            if (sfcInfos.Length < 3)
                            {
                                continue;
                            }

                            sfcLocation = sfcInfos[0];
                            sfcActionBlock = sfcInfos[1];

                            int lang;
                            // If the language number does not parse, the language keeps its ANY
                            // default, and the entry is still added.
                            if (int.TryParse(sfcInfos[2], NumberStyles.Any, CultureInfo.InvariantCulture, out lang))
                            {
                                EnumHelper.SetValue(ref sfcLevelTwoLanguage, lang, EnumHelper.EnumDefaultValue.NoVal);
                            }
                        }

                        // Once 16 entries exist, AddBreakpoint rejects further ones, so extra
                        // entries in a file are dropped without failing the read.
                        breakpoints.AddBreakpoint(new BreakpointModel(
                            breakpoints.GetFirstFreeID(), program, 
                            x, y, 
                            isTrace ? BreakpointType.Tracepoint : BreakpointType.Breakpoint, 
                            sfcLocation, sfcActionBlock, sfcLevelTwoLanguage));
                    }
                }
            }
            catch
            {
                // Any exception ends the read with false, but entries added before the failure
                // remain in the collection.
                success = false;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }

            return success;
        }

        // Create a BM OPT
        public static bool CreateOptFile(string file, Breakpoints breakpoints)
        {
            // Writes "[BREAKPOINTS]" and then a single "BKP=" line joining all entries with ';',
            // in the format ReadOptFile accepts; FileMode.Create replaces any existing content.
            bool success = true;
            StreamWriter sw = null;

            try
            {
                sw = new StreamWriter(new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.ReadWrite));

                sw.WriteLine("[BREAKPOINTS]");

                string optLine = string.Empty;

                foreach (KeyValuePair<uint, BreakpointModel> pair in breakpoints)
                {
                    // The first entry gets the "BKP=" prefix and each later one a ';' separator,
                    // e.g. two entries give "BKP=3,7;0,12".
                    optLine += string.IsNullOrEmpty(optLine) ? "BKP=" : ";";
                    optLine += string.Format("{0},{1}", 
                        pair.Value.X, pair.Value.Y);

                    if (!string.IsNullOrEmpty(pair.Value.SfcLocation))
                    {
                        // Coordinates must come before any '<' segment, because the reader takes
                        // the text before the first '<' as "x,y". The language is written as its
                        // numeric value, which the reader parses back.
                        optLine += string.Format("<SFC:{0}:{1}:{2}>", 
                            pair.Value.SfcLocation,
                            pair.Value.SfcActionBlock, 
                            ((uint) pair.Value.SfcLevelTwoLanguage).ToString(CultureInfo.InvariantCulture));
                    }
                    if (pair.Value.Type == BreakpointType.Tracepoint)
                    {
                        optLine += "<Trace Point>";
                    }
                }

                // With an empty collection only the header is written, which the reader treats as
                // containing no entries.
                if (!string.IsNullOrEmpty(optLine))
                {
                    sw.WriteLine(optLine);
                }

                sw.Flush();
            }
            catch
            {
                success = false;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }

            return success;
        }

        #endregion

        #region Members

        /// <summary>
        /// Only derived classes can replace the project after construction.
        /// </summary>
        public ProjectModel Project { get; protected set; }

        #endregion

        #region Breakpoint ID

        /// <summary>
        /// Returns the lowest ID from 0 to 15 not yet used, e.g. 0 and 2 taken gives 1; when all 16
        /// are taken it returns uint.MaxValue as a "none free" value that AddBreakpoint(info)
        /// checks for.
        /// </summary>
        public uint GetFirstFreeID()
        {
            for (uint i = 0; i < 16; i++ )
            {
                if (!ContainsBreakpoint(i))
                {
                    return i;
                }
            }

            return uint.MaxValue;
        }

        #endregion

        #region Contains

        /// <summary>
        /// Matches by ID only, not by position; null gives false.
        /// </summary>
        public bool ContainsBreakpoint(BreakpointModel val)
        {
            return val != null && ContainsBreakpoint(val.BreakpointID);
        }

        public bool ContainsBreakpoint(uint id)
        {
            return ContainsKey(id);
        }

        public bool ContainsBreakpoint(BreakpointLocation location)
        {
            return ContainsBreakpoint(location.ProgramName, location.SfcLocation,
                                      location.SfcActionBlock, location.X, location.Y);
        }

        /// <summary>
        /// Positional match delegated to the model's IsEqualeBreakpoint, scanning all entries.
        /// </summary>
        public bool ContainsBreakpoint(string programName, string sfcLocation, string sfcActionBlock, uint x, uint y)
        {
            return Values.Any(breakpoint => breakpoint.IsEqualeBreakpoint(programName, sfcLocation, sfcActionBlock, x, y));
        }

        #endregion

        #region Add

        /// <summary>
        /// Rejects with null when 16 entries are already held, when val is null or not initialized,
        /// or when its ID is already used. A second entry at the same position with another ID is
        /// accepted here.
        /// </summary>
        public BreakpointModel AddBreakpoint(BreakpointModel val)
        {
            if (Count == 16)
            {
                return null;
            }

            if (val == null || !val.IsInitialized)
            {
                return null;
            }

            if (ContainsBreakpoint(val))
            {
                return null;
            }

            Add(val.BreakpointID, val);

            return val;
        }

        /// <summary>
        /// Builds a plain breakpoint model and goes through the same checks as AddBreakpoint(val).
        /// </summary>
        public BreakpointModel AddBreakpoint(uint id, ProgramModel program, uint x, uint y, 
                                             string sfcLocation, string sfcActionBlock, ProgramLanguage sfcLevelTwoLanguage)
        {
            return AddBreakpoint(new BreakpointModel(id, program, x, y, BreakpointType.Breakpoint,
                                                     sfcLocation, sfcActionBlock, sfcLevelTwoLanguage));
        }

        /// <summary>
        /// Same as the breakpoint overload but with type Tracepoint.
        /// </summary>
        public BreakpointModel AddTracepoint(uint id, ProgramModel program, uint x, uint y,
                                     string sfcLocation, string sfcActionBlock, ProgramLanguage sfcLevelTwoLanguage)
        {
            return AddBreakpoint(new BreakpointModel(id, program, x, y, BreakpointType.Tracepoint,
                                                     sfcLocation, sfcActionBlock, sfcLevelTwoLanguage));
        }

        /// <summary>
        /// Parses a debugger info string "name:..." whose text before the first ':' names a program
        /// of the project; the position is then read from the first "(...)" after that colon in a
        /// form chosen by the program's language. A null return means the project, program or
        /// format did not match, or the add was refused.
        /// </summary>
        public BreakpointModel AddBreakpoint(uint id, string info)
        {
            if (Project == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(info))
            {
                return null;
            }

            int posName = info.IndexOf(':');
            if (posName == -1)
            {
                return null;
            }

            string name = info.Substring(0, posName);

            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            ProgramModel program = Project.GetProgram(name);
            if (program == null)
            {
                return null;
            }

            uint x = 0, y = 0;
            string sfcLocation = string.Empty;
            string sfcActionBlock = string.Empty;
            ProgramLanguage sfcLanguage = ProgramLanguage.ANY;

            // ST and IL give a line in y only, e.g. "Main:(42)" yields y=42 and x=0. FBD and LD
            // need "(x,y)", e.g. "Net:(3,8)" yields x=3 and y=8. Any other language is refused.
            switch (program.ProgramLanguage)
            {
                case ProgramLanguage.ST:
                case ProgramLanguage.IL:
                    if (!ParseBreakpointPositionY(info, posName, ref y))
                    {
                        return null;
                    }
                    break;
                case ProgramLanguage.FBD:
                case ProgramLanguage.LD:
                    if (!ParseBreakpointPositionXandY(info, posName, ref x, ref y))
                    {
                        return null;
                    }
                    break;
                case ProgramLanguage.SFC:
                    if (!ParseBreakpointSfc(info, posName, ref sfcLocation, ref sfcActionBlock, ref sfcLanguage, ref x, ref y))
                    {
                        return null;
                    }
                    break;
                default:
                    return null;
            }

            // A "<Trace Point>" anywhere in info makes the entry a tracepoint.
            BreakpointModel bp = info.IndexOf("<Trace Point>", StringComparison.Ordinal) == -1
                ? AddBreakpoint(id, program, x, y, sfcLocation, sfcActionBlock, sfcLanguage)
                : AddTracepoint(id, program, x, y, sfcLocation, sfcActionBlock, sfcLanguage);
            
            if (bp != null)
            {
                // The raw info text is kept on the model only when the add succeeded.
                bp.BreakpointInfo = info;
            }

            return bp;
        }

        /// <summary>
        /// Uses the lowest free ID, and returns null without parsing when all 16 IDs are in use.
        /// </summary>
        public BreakpointModel AddBreakpoint(string info)
        {
            uint id = GetFirstFreeID();
            return id != uint.MaxValue
                       ? AddBreakpoint(id, info)
                       : null;
        }

        #endregion

        #region Remove

        public bool RemBreakpoint(BreakpointModel val)
        {
            // ContainsBreakpoint returns false for null, so the short-circuit keeps
            // val.BreakpointID from being read on a null model.
            return ContainsBreakpoint(val) && Remove(val.BreakpointID);
        }

        public bool RemBreakpoint(uint id)
        {
            return ContainsBreakpoint(id) && Remove(id);
        }

        /// <summary>
        /// Files are deleted before the in-memory entries are cleared; delete results are ignored,
        /// so memory is cleared even if a file stays on disk.
        /// </summary>
        public void RemAllBreakpoints()
        {
            RemAllBreakpointsFromDisk();
            Clear();
        }

        public void RemAllBreakpointsFromDisk()
        {
            if (Project == null)
            {
                return;
            }

            string folder = Project.Folder;

            // Deletes the .opt file of every program in the project, whether or not it had
            // breakpoints.
            foreach (KeyValuePair<string, ProgramModel> pair in Project.Programs)
            {
                FileHelper.DeleteFile(Path.Combine(folder, pair.Key + ".opt"));
            }
        }

        #endregion

        #region Select

        /// <summary>
        /// Matches on the model's Program.Name; the three-argument overload below compares
        /// ProgramName instead.
        /// </summary>
        public Breakpoints SelectBreakpoints(ProgramModel program)
        {
            return SelectBreakpoints(program.Name);
        }

        /// <summary>
        /// Returns a new collection tied to the same project that holds the same model instances
        /// under their existing IDs, and an empty collection when nothing matches.
        /// </summary>
        public Breakpoints SelectBreakpoints(string programName)
        {
            Breakpoints breakpoints = new Breakpoints(Project);
            foreach (BreakpointModel breakpoint in Values.Where(breakpoint => breakpoint.Program.Name == programName))
            {
                breakpoints.AddBreakpoint(breakpoint);
            }
            return breakpoints;
        }

        public Breakpoints SelectBreakpoints(string programName, string sfcLocation, string sfcActionBlock)
        {
            Breakpoints result = new Breakpoints(Project);
            foreach (BreakpointModel breakpoint in Values)
            {
                if (breakpoint.ProgramName != programName)
                {
                    continue;
                }

                // Program names must match exactly, while SFC location and action block are
                // compared case-insensitively; non-SFC entries with empty strings match when empty
                // strings are passed.
                if (string.Compare(breakpoint.SfcLocation, sfcLocation, StringComparison.OrdinalIgnoreCase) == 0 &&
                    string.Compare(breakpoint.SfcActionBlock, sfcActionBlock, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    result.AddBreakpoint(breakpoint);
                }
            }
            return result;
        }

        public BreakpointModel SelectBreakpoint(uint id)
        {
            // Scans the values instead of looking up the key; returns null when the ID is absent.
            return Values.FirstOrDefault(value => value.BreakpointID == id);
        }

        public BreakpointModel SelectBreakpoint(BreakpointLocation location)
        {
            return SelectBreakpoint(location.ProgramName, location.SfcLocation,
                location.SfcActionBlock, location.X, location.Y);
        }

        public BreakpointModel SelectBreakpoint(string programName, string sfcLocation, string sfcActionBlock, uint x, uint y)
        {
            return Values.FirstOrDefault(breakpoint => breakpoint.IsEqualeBreakpoint(programName, sfcLocation, sfcActionBlock, x, y));
        }

        /// <summary>
        /// Returns the first entry whose model reports a match for the given debugging data, or
        /// null.
        /// </summary>
        public BreakpointModel SelectLevelTwoBreakpoint(string debuggingData)
        {
            return Values.FirstOrDefault(breakpoint => breakpoint.IsEqualeLevelTwoBreakpoint(debuggingData));
        }

        #endregion

        #region Breakpoints information

        public string GetBreakpointInfo(uint id)
        {
            BreakpointModel breakpoint = SelectBreakpoint(id);
            // An unknown ID gives an empty string rather than null.
            return breakpoint != null ? breakpoint.GetBreakpointInfo(false) : string.Empty;
        }

        #endregion

        #region SFC

        /// <summary>
        /// Parses an SFC info string such as "Chart: GS4-N (10)": step ID 4 becomes location "GS4",
        /// "N" becomes the action block, and the bracket gives the position and language. A step ID
        /// of 0 counts as failure.
        /// </summary>
        private static bool ParseBreakpointSfc(string info, int posName, 
            ref string sfcLocation, ref string sfcActionBlock, ref ProgramLanguage sfcLanguage, ref uint x, ref uint y)
        {
            int stepId = GetLevelTwoStepID(info);
            if (stepId == 0)
            {
                return false;
            }

            sfcLocation = "GS" + stepId;
            sfcActionBlock = GetLevelTwoStepQualifier(info);

            return GetLevelTwoStepPosition(info, posName, ref sfcLanguage, ref x, ref y);
        }

        /// <summary>
        /// Reads the number between ": GS" and the next '-', e.g. "Chart: GS4-N (10)" gives 4.
        /// Returns 0 when the marker is missing or starts the string, when no '-' follows, or when
        /// the number does not parse, so 0 means "not found".
        /// </summary>
        public static int GetLevelTwoStepID(string info)
        {
            if (string.IsNullOrEmpty(info))
            {
                return 0;
            }

            int posId = info.IndexOf(": GS", StringComparison.Ordinal);
            if (posId < 1)
            {
                return 0;
            }

            posId += 4;
            int idEnd = info.IndexOf('-', posId);
            if (idEnd < 1)
            {
                return 0;
            }

            int idLen = idEnd - posId;
            if (idLen < 1)
            {
                return 0;
            }

            string idStr = info.Substring(posId, idLen);
            idStr = idStr.Trim();

            int result;
            return int.TryParse(idStr, NumberStyles.Any, CultureInfo.InvariantCulture, out result)
                       ? result
                       : 0;
        }

        /// <summary>
        /// Returns the trimmed text between the first '-' anywhere in info and the next '(' after
        /// it, e.g. "N" from "Chart: GS4-N (10)". Returns an empty string if either character is
        /// missing or nothing lies between them.
        /// </summary>
        public static string GetLevelTwoStepQualifier(string info)
        {
            if (string.IsNullOrEmpty(info))
            {
                return string.Empty;
            }

            int qualifierPos = info.IndexOf('-');
            if (qualifierPos < 1)
            {
                return string.Empty;
            }

            qualifierPos++;
            int qualifierEnd = info.IndexOf('(', qualifierPos);
            if (qualifierEnd < 1)
            {
                return string.Empty;
            }

            int qualifierLen = qualifierEnd - qualifierPos;
            if (qualifierLen < 1)
            {
                return string.Empty;
            }

            string result = info.Substring(qualifierPos, qualifierLen);
            return result.Trim();
        }

        /// <summary>
        /// A bracket without a comma, e.g. "(10)", sets language ST with x=0 and y=10. A bracket
        /// with a comma, e.g. "(3,8)", sets language FBD with x=3 and y=8. Empty parts return
        /// false.
        /// </summary>
        private static bool GetLevelTwoStepPosition(string info, int posName, 
            ref ProgramLanguage sfcLanguage, ref uint x, ref uint y)
        {
            int posBeg = info.IndexOf('(', posName);
            if (posBeg == -1)
            {
                return false;
            }

            int posEnd = info.IndexOf(')', posBeg);
            if (posEnd == -1)
            {
                return false;
            }

            // The comma is searched from '(' onward without a bound at ')', so a comma after the
            // bracket leaves a negative length, and the length check below returns false.
            int posMiddle = info.IndexOf(',', posBeg);
            if (posMiddle == -1)
            {
                if (posEnd - posBeg - 1 <= 0)
                {
                    return false;
                }
                x = 0;
                sfcLanguage = ProgramLanguage.ST;
                return uint.TryParse(info.Substring(posBeg + 1, posEnd - posBeg - 1), NumberStyles.Any, CultureInfo.InvariantCulture, out y);
            }

            sfcLanguage = ProgramLanguage.FBD;

            if (posMiddle - posBeg - 1 <= 0 || posEnd - posMiddle - 1 <= 0)
            {
                return false;
            }

            return uint.TryParse(info.Substring(posBeg + 1, posMiddle - posBeg - 1), NumberStyles.Any, CultureInfo.InvariantCulture, out x) &&
                   uint.TryParse(info.Substring(posMiddle + 1, posEnd - posMiddle - 1), NumberStyles.Any, CultureInfo.InvariantCulture, out y);
        }

        #endregion

        #region Parse

        /// <summary>
        /// Extracts "(x,y)" after the program-name colon; both numbers must be present and parse as
        /// unsigned, otherwise false is returned and x or y may already be overwritten.
        /// </summary>
        private static bool ParseBreakpointPositionXandY(string info, int posName, ref uint x, ref uint y)
        {
            int posBeg = info.IndexOf('(', posName);
            if (posBeg == -1)
            {
                return false;
            }

            int posDot = info.IndexOf(',', posBeg);
            if (posDot == -1)
            {
                return false;
            }

            int posEnd = info.IndexOf(')', posDot);
            if (posEnd == -1)
            {
                return false;
            }

            if (posDot - posBeg - 1 <= 0 || posEnd - posDot - 1 <= 0)
            {
                return false;
            }

            return uint.TryParse(info.Substring(posBeg + 1, posDot - posBeg - 1), NumberStyles.Any, CultureInfo.InvariantCulture, out x) &&
                   uint.TryParse(info.Substring(posDot + 1, posEnd - posDot - 1), NumberStyles.Any, CultureInfo.InvariantCulture, out y);
        }

        /// <summary>
        /// Extracts the single unsigned number inside the first "(...)" after the colon; "()" or a
        /// missing bracket returns false.
        /// </summary>
        private static bool ParseBreakpointPositionY(string info, int posName, ref uint y)
        {
            int posBeg = info.IndexOf('(', posName);
            if (posBeg == -1)
            {
                return false;
            }

            int posEnd = info.IndexOf(')', posBeg);
            if (posEnd == -1)
            {
                return false;
            }

            if (posEnd - posBeg - 1 <= 0)
            {
                return false;
            }

            return uint.TryParse(info.Substring(posBeg + 1, posEnd - posBeg - 1), NumberStyles.Any, CultureInfo.InvariantCulture, out y);
        }

        #endregion
    }
}
