using SyreLio.GmasIEC61131Programming.Wrappers.Enums;

namespace SyreLio.GmasIEC61131Programming.Wrappers.K5
{
    /// <summary>
    /// Codes shared with the native engine (K5MW, K5DBSrv, K5DBOpt, K5XML), grouped by use. The
    /// status codes are those MW.GetStatus reports (see the K5MWSTAT_ codes of MW); the project
    /// properties 2, 3, 4 and 10 are the ones WrapDBSrv reads.
    /// </summary>
    public static class K5Constants
    {
        /// <summary>
        /// Result of a project operation; OK is K5MW_OK and also the 0 success code of every
        /// native call.
        /// </summary>
        public enum StraStatus : uint
        {
            OK = MW.K5MW_OK,
            NOK = MW.K5MWERR_INTERNAL,
            /// <summary>The item (breakpoint, loop) is already there.</summary>
            ALREADY = MW.K5MWERR_LOOPIDUSED
        }

        /// <summary>
        /// Communication status of the opened project (the cnx status of MW.GetStatus).
        /// </summary>
        public enum CommunicationLinkStatus : uint
        {
            CNX_UNDEFINED = 0,
            CNX_OK = MW.K5MWSTAT_CNXOK,
            CNX_DISCONNECTED = MW.K5MWSTAT_CNXINVALID,
            CNX_NOAPP = MW.K5MWSTAT_CNXNOAPP,
            CNX_OTHERAPP = MW.K5MWSTAT_CNXOTHERAPP,
            CNX_ERROR = MW.K5MWSTAT_CNXCOMMERROR
        }

        /// <summary>
        /// Application status (the app status of MW.GetStatus). A paused cycle reports
        /// K5MWSTAT_APPSTOP (16) and a breakpoint K5MWSTAT_APPSTEPPING (59); 12 is set when the
        /// download has completed. APP_MAX_BPTS is the number of breakpoints the target holds.
        /// </summary>
        public enum Application : uint
        {
            APP_UNDEFINED = 0,
            APP_LOADED = 12,
            APP_IN_RUN = MW.K5MWSTAT_APPRUN,
            APP_SUSPENDED = MW.K5MWSTAT_APPSTOP,
            APP_STOPPED = MW.K5MWSTAT_APPERROR,
            APP_NOT_LOADED = MW.K5MWSTAT_APPINVALID,
            APP_IN_BREAKPOINT = MW.K5MWSTAT_APPSTEPPING,
            APP_MAX_BPTS = 16
        }

        /// <summary>
        /// Program sections; WPP_HDR_ANY_SEC (255) selects every section, as ProgramSection.ANY.
        /// </summary>
        public enum ProgramType : uint
        {
            WPP_HDR_ANY_SEC = 255
        }

        public enum ProgramProperties : uint
        {
            ENABLEPROGRAM = ProgramProperty.Enabled
        }

        /// <summary>
        /// Properties of the project object. SETTABLE, ENABLEHOT and TIMESTAMPHOT hold the hot
        /// compiler settings, their enable flag and their stamp (WrapDBSrv.GetHotSettings);
        /// LIBRARY is present on library projects (WrapDBSrv.IsLibrary).
        /// </summary>
        public enum ProjectProperties : uint
        {
            VERSION = 1,
            SETTABLE = 2,
            ENABLEHOT = 3,
            TIMESTAMPHOT = 4,
            TABLESIZE = 5,
            LOOPCYCLE = 6,
            LIBRARY = 10,
            LIBPATH = 11
        }

        /// <summary>
        /// Properties of a variable; ARRAYSIZE holds the dimensions text.
        /// </summary>
        public enum VariableProperties : uint
        {
            ARRAYSIZE = 3
        }

        /// <summary>
        /// Rights asked for when connecting to the database server.
        /// </summary>
        public enum ProjectRights : uint
        {
            PRJ_RW = 1
        }

        /// <summary>
        /// Options of K5WrapXML.ImportProject; XMLN_SILENT imports without any dialog.
        /// </summary>
        public enum ExportImportFlags : uint
        {
            XMLN_SILENT = 4
        }

        /// <summary>
        /// Kind of definition file DBSrv.GetEqvPath looks for; EXCEPTION_ANY takes the program's
        /// own file (or the common one for program 0).
        /// </summary>
        public enum ExceptionType : uint
        {
            EXCEPTION_ANY = 0
        }

        /// <summary>
        /// Options of DBOpt.EditLibraries; LIB_RO is the read-only flag of DBOpt.
        /// </summary>
        public enum Dependencies : uint
        {
            LIB_DEPENDS = 1,
            LIB_RO = DBOpt.K5DBOPT_READONLY
        }

        /// <summary>
        /// Object numbers of attached projects (the /A,&lt;id&gt; entries); libraries are numbered
        /// from ARCHIVES on.
        /// </summary>
        public enum ObjectType
        {
            ARCHIVES = 100
        }
    }
}
