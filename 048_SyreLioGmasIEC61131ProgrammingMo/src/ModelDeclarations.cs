/*
 * Declares the event delegate signatures and enumerations used by the IEC61131 programming project
 * model. Each enum gets EnumTypeConverter through a TypeConverterAttribute, and each member gets
 * an EnumItem attribute with display text, a boolean flag and a description. Several enums use
 * their numeric values for meaning: cycle timing units hold microsecond ratios, program sections
 * combine bit values, and parameter attributes share bits.
 */
using System;
using System.Windows;
using System.ComponentModel;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Enums;
using SyreLio.GmasIEC61131Programming.Helper;

namespace SyreLio.GmasIEC61131Programming.Model
{
    #region EVENT HANDLERS & DELEGATES

    /// <summary>
    /// Reports the sending project together with two raw uint status words, one for communication
    /// and one for the application.
    /// </summary>
    public delegate void ProjectStatusEventHandler(ProjectModel sender, uint comStatus, uint appStatus);
    /// <summary>
    /// Carries the same two status words as ProjectStatusEventHandler, plus the current
    /// DebuggingParams.
    /// </summary>
    public delegate void ProjectEventHandler(ProjectModel sender, uint comStatus, uint appStatus, DebuggingParams dbgParams);
    public delegate void ProjectDebuggingEventHandler(DebuggingParams dbgParams);

    #endregion

    #region ENUMS

    /// <summary>
    /// Components that read TypeConverterAttribute through System.ComponentModel, such as property
    /// grids, convert this enum with EnumTypeConverter.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ProjectExecutionMode
    {
        /// <summary>
        /// No member is zero, so default(ProjectExecutionMode) is the unnamed value 0.
        /// </summary>
        [EnumItem("Run As Fast As Possible", true, "Run the Project as fast as possible.")]
        RunAsFastAsPossible = 1,

        [EnumItem("Triggered", true, "Run the Project with Cycle Timing trigger.")]
        Triggered           = 2
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ProjectConfiguration
    {
        [EnumItem("Debug", true, "Debug Project Configuration.")]
        Debug   = 0,

        [EnumItem("Release", true, "Release Project Configuration.")]
        Release = 1
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ProjectCycleTimingUnits 
    {
        /// <summary>
        /// Each value is the number of microseconds in one unit, so 5 Milliseconds corresponds to 5
        /// × 1000 = 5000 microseconds; no member is zero.
        /// </summary>
        [EnumItem("Microseconds", true, "Cycle Timing units is Microseconds.")]
        Microseconds = 1, 

        [EnumItem("Milliseconds", true, "Cycle Timing units is Milliseconds.")]
        Milliseconds = 1000
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ProjectOutputType
    {
        [EnumItem("Application", true, "The Project specified as Application.")]
        Application = 0,

        [EnumItem("Library", true, "The Project specified as Library.")]
        Library     = 1
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum RuntimeSystemType
    {
        [EnumItem("Little Endian", true, "Intel like byte ordering.")]
        LittleEndian = 0,

        [EnumItem("Big Endian", true, "Motorola like byte ordering.")]
        BigEndian    = 1
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ProjectObjectType
    {
        /// <summary>
        /// Undefined is zero, so an unassigned ProjectObjectType field reads as Undefined.
        /// </summary>
        [EnumItem("Undefined", false, "Undefined Object.")]
        Undefined = 0,

        [EnumItem("Client", true, "Database Client.")]
        DBClient = 1,

        [EnumItem("Project", true, "IEC61131 Project.")]
        Project = 2,

        [EnumItem("Program", true, "IEC61131 Program.")]
        Program = 3,

        [EnumItem("Group", true, "IEC61131 Group.")]
        Group = 4,

        [EnumItem("DataType", true, "IEC61131 Data Type (may refer to a UDFB).")]
        DataType = 5,

        [EnumItem("Variable", true, "IEC61131 Variable.")]
        Variable = 6,

        [EnumItem("External", false, "External Object (not stored).")]
        External = 7,

        [EnumItem("Folder", false, "Program Folder.")]
        Folder = 8,

        [EnumItem("File", false, "Program File.")]
        File = 9
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ProgramSection
    {
        /// <summary>
        /// BEGIN, SFC, END, CHILD and UDFB are single bits (1, 2, 4, 8, 16), so the composite
        /// members below can be tested with bitwise AND.
        /// </summary>
        [EnumItem("BEGIN", true, "Begin Section (not SFC).")]
        BEGIN = 1,

        [EnumItem("SFC", true, "SFC Section (main only).")]
        SFC = 2,

        [EnumItem("END", true, "End Section (not SFC).")]
        END = 4,

        [EnumItem("CHILD", true, "SFC Children Section (all).")]
        CHILD = 8,

        [EnumItem("UDFB", true, "UDFBs Section.")]
        UDFB = 16,

        /// <summary>
        /// 7 is BEGIN|SFC|END; CHILD is excluded, since 8 &amp; 7 = 0.
        /// </summary>
        [EnumItem("MAIN", true, "All Main Programs Section.")]
        MAIN = 7,

        /// <summary>
        /// 15 is MAIN|CHILD, which is every program section except UDFB (16 &amp; 15 = 0).
        /// </summary>
        [EnumItem("PROG", true, "All Programs Section.")]
        PROG = 15,

        /// <summary>
        /// 255 sets all low eight bits, so ANY overlaps every section, UDFB included.
        /// </summary>
        [EnumItem("ANY", false, "Any Section.")]
        ANY = 255
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ProgramParameterAttribute
    {
        /// <summary>
        /// InOut (72 = 64|8) contains the Input bit but not the Output bit: 72 &amp; 8 = 8 and 72
        /// &amp; 16 = 0, so a bit test for Input also matches InOut.
        /// </summary>
        [EnumItem("INPUT", true, "Input Parameter.")]
        Input = 8,

        [EnumItem("OUTPUT", true, "Output Parameter.")]
        Output = 16,

        [EnumItem("IN/OUT", true, "Input-Output Parameter.")]
        InOut = 72
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ProgramMovingOrder
    {
        /// <summary>
        /// The members after Down take implicit values 3 through 8, so inserting or reordering
        /// members shifts their numbers.
        /// </summary>
        [EnumItem("Up", true, "Move program up in the same section.")]
        Up = 1, 

        [EnumItem("Down", true, "Move program down in the same section.")]
        Down = 2, 

        [EnumItem("BEGIN Section", true, "Move program to BEGIN section.")]
        BeginSection, 

        [EnumItem("END Section", true, "Move program to END section.")]
        EndSection, 

        [EnumItem("SFC Section", true, "Move program to top of SFC section.")]
        SfcSection, 

        /// <summary>
        /// ChildOf, Before and After each name a target program, but that target is not part of
        /// this enum.
        /// </summary>
        [EnumItem("Child Of", true, "Move program under the specified SFC parent program.")]
        ChildOf, 

        [EnumItem("Before", true, "Move program before the specified program.")]
        Before, 

        [EnumItem("After", true, "Move program after the specified program.")]
        After
    }

    #endregion
}
