/*
 * Defines the common surface of a drive personality parser. The constructor gives one caller-owned
 * error list to both the subclass and a DriveParsingCommon helper, so problems recorded by either
 * end up in the same list. Subclasses supply every read: version, parameters, recorder signals,
 * error tables, header texts and axis, socket and bulk-set counts. The header-load flag starts
 * true and can only be cleared by a subclass.
 */
using System;
using System.Collections.Generic;
using DraleLix.Common.EASComponents.Personality;

namespace DraleLix.Drive.EASComponents.Personality
{
    public abstract class DriveParserBase
    {
        protected string filePath;
        protected readonly DriveParsingCommon _driveParsingCommon;
        /// <summary>
        /// The same list object is passed to _driveParsingCommon, so entries added here and there
        /// are all visible to the caller that created it.
        /// </summary>
        protected List<ErrorDescription> _errorsWhileLoadingPersonality;
        /// <summary>
        /// Starts true and no member of this class clears it; subclasses set it false when a header
        /// node is missing or cannot be parsed, and hFilesLoadedWell reports it.
        /// </summary>
        protected bool _hFilesLoadedWell = true;

        protected DriveParserBase(string path, List<ErrorDescription> errorsWhileLoadingPersonality)
        {
            filePath = path;
            _driveParsingCommon = new DriveParsingCommon(errorsWhileLoadingPersonality);
            _errorsWhileLoadingPersonality = errorsWhileLoadingPersonality;
        }

        /// <summary>
        /// Hands back the helper's Groups list as it is, without building or changing anything
        /// here.
        /// </summary>
        public List<string> GetGroupsDictionary()
        {
            return _driveParsingCommon.Groups;
        }

        public abstract string ReadVersion();
        public abstract Dictionary<string, ParameterBase> ReadParametersAndArrays();
        public abstract Dictionary<int, SignalMetaData> ReadRecorderSignals();
        public abstract Dictionary<int, PersonalityError> ReadErrorCodes();
        public abstract Dictionary<int, Dictionary<int, PersonalityError>> ReadExtendedErrors();
        public abstract Dictionary<UInt64, PersonalityError> ReadExceptionCodes();
        public abstract Dictionary<UInt64, PersonalityError> ReadAbortCodes();
        public abstract void CloseParserObjects();
        public abstract Dictionary<string, string> ReadComplierSetup();
        public abstract int[] ReadMenemTabArray();
        public abstract int GetIndexInMenemTabArr(string str);
        public abstract String GetFlagsH();
        public abstract String GetOpCodH();
        public abstract String GetSysFuncsH();
        public abstract String GetCompilerSetupIni();
        public abstract int ReadNumAxes();
        public abstract int ReadNumSockets();
        public abstract int ReadNumMaxBulkSets();
        public bool hFilesLoadedWell()
        {
            return _hFilesLoadedWell;
        }
    }
}
