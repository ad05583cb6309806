/*
 * Maps a numeric error code from the K5 project database to a fixed English message that can be
 * shown to a user. TranslateError is a stateless lookup: the codes 1 through 83 each have a
 * message, and any other value yields an empty string. Callers turn a failing database result into
 * readable text by passing its code here.
 */
using System;

namespace SyreLio.GmasIEC61131Programming.Wrappers.K5
{
    /// <summary>
    /// K5DBError proxy class
    /// </summary>
    public static class DBError
    {
        /// <summary>
        /// Pure function with no side effects. It can be called from any thread, and it returns the
        /// same text every time it gets the same code.
        /// </summary>
        public static string TranslateError(UInt32 error)
        {
            // Codes are matched exactly with no ranges, so a value with extra high bits set, such
            // as 0x80000001, falls through to the empty result and does not map to code 1.
            switch (error)
            {
                // Code 1 is a catch-all internal failure, while codes 2 to 9 cover whole-project
                // operations such as create, rename, delete and copy, along with bad client or
                // project handles.
                case 1:
                    return "Internal error";
                case 2:
                    return "Rename with same name";
                case 3:
                    return "Cannot create project";
                case 4:
                    return "Invalid client handle";
                case 5:
                    return "Invalid project handle";
                case 6:
                    return "Project is shared - cannot be deleted";
                case 7:
                    return "Cannot delete project";
                case 8:
                    return "Cannot rename project";
                case 9:
                    return "Cannot copy project";
                // Codes 10 to 18 concern programs, such as unknown names, duplicates, locking,
                // hierarchy moves and the section or language a program is given.
                case 10:
                    return "Unknown program";
                case 11:
                    return "Program name already used";
                case 12:
                    return "Invalid program name";
                case 13:
                    return "Parent program cannot be deleted";
                case 14:
                    return "Program is locked";
                case 15:
                    return "Invalid program move in hierarchy";
                case 16:
                    return "Too many programs";
                case 17:
                    return "Invalid section";
                case 18:
                    return "Invalid language";
                // Codes 19 to 46 concern variable groups and variables, such as locking, naming,
                // type, dimension, string length, attributes and initial values.
                case 19:
                    return "Unknown group";
                case 20:
                    return "Cannot delete group";
                case 21:
                    return "Group is locked";
                case 22:
                    return "Cannot delete variable in an IO group";
                case 23:
                    return "Unknown variable in group";
                case 24:
                    return "Variable is locked";
                case 25:
                    return "Cannot rename variable in an IO group";
                case 26:
                    return "Variable name already used";
                case 27:
                    return "Invalid variable name";
                case 28:
                    return "Unknow type";
                case 29:
                    return "Invalid change of IO type";
                case 30:
                    return "IO cannot have no dimension";
                case 31:
                    return "Type cannot have a dimension";
                case 32:
                    return "Invalid dimension";
                case 33:
                    return "Type cannot have a string length";
                case 34:
                    return "Invalid string length";
                case 35:
                    return "Invalid change of attribute";
                case 36:
                    return "RO attribute cannot be changed";
                case 37:
                    return "Aliases are only for IOs";
                case 38:
                    return "No init value for FB instances";
                case 39:
                    return "No init value for arrays";
                case 40:
                    return "Invalid init value";
                case 41:
                    return "FB In/Out cannot have an initial value";
                case 42:
                    return "FB in/out cannot have dimension";
                case 43:
                    return "Unknown object (in project)";
                case 44:
                    return "Invalid text language identifier";
                case 45:
                    return "No multiline comm for variables";
                case 46:
                    return "No instances in RETAIN group";
                // Codes 47 to 52 come from export and import of program source.
                case 47:
                    return "Cannot create export file";
                case 48:
                    return "Cannot open import file";
                case 49:
                    return "Invalid import file";
                case 50:
                    return "Cannot create import program";
                case 51:
                    return "Cannot hide exported source if not UDFB";
                case 52:
                    return "Cannot hide exported source if UDFB not compiled";
                case 53:
                    return "Invalid operation when Online change is enabled";
                case 54:
                    return "Invalid use of 'external' attributes";
                // Codes 55 to 60, 72 to 75 and 78 to 81 all return the same "Cannot to create
                // dialog" text, so the message alone cannot tell them apart. Keep the numeric code
                // if the exact cause matters.
                case 55:
                    return "Cannot to create dialog";
                case 56:
                    return "Cannot to create dialog";
                case 57:
                    return "Cannot to create dialog";
                case 58:
                    return "Cannot to create dialog";
                case 59:
                    return "Cannot to create dialog";
                case 60:
                    return "Cannot to create dialog";
                // Codes 61 to 66 concern folder operations, and codes 67 to 70 concern files
                // attached to the project.
                case 61:
                    return "Cannot delete non empty folder";
                case 62:
                    return "Folder name already used";
                case 63:
                    return "Cannot move child program to folder";
                case 64:
                    return "Cannot move root folder";
                case 65:
                    return "Cannot move to the same folder";
                case 66:
                    return "Cannot move to chil folder";
                case 67:
                    return "File is locked";
                case 68:
                    return "Invalid file extension";
                case 69:
                    return "File name already used";
                case 70:
                    return "Invalid file name";
                case 71:
                    return "Program is protected";
                case 72:
                    return "Cannot to create dialog";
                case 73:
                    return "Cannot to create dialog";
                case 74:
                    return "Cannot to create dialog";
                case 75:
                    return "Cannot to create dialog";
                case 76:
                    return "Invalid enumerated value(s)";
                case 77:
                    return "Type name already used";
                case 78:
                    return "Cannot to create dialog";
                case 79:
                    return "Cannot to create dialog";
                case 80:
                    return "Cannot to create dialog";
                case 81:
                    return "Cannot to create dialog";
                case 82:
                    return "Local variables only";
                case 83:
                    return "No FB instance";
            }
            // Reached for 0 and for every value above 83. An empty result therefore means the code
            // has no message here, not that the call succeeded, so callers should check for an
            // empty string before showing it.
            return string.Empty;
        }
    }
}
