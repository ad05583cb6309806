// Stand-in for the maker's DraleLix.Common.EASComponents library (Personality): the base of a device
// description ("personality") loaded from the device's personality file: its parameters, its
// recorder signals and its error texts. Each device kind loads its own file format.
using System.Collections.Generic;

namespace DraleLix.Common.EASComponents.Personality
{
    public abstract class PersonalityBase
    {
        protected PersonalityBase()
        {
            ParametersDictionary = new Dictionary<string, ParameterBase>();
            ErrorsList = new Dictionary<int, ErrorItem>();
            ErrorsWhileLoadingPersonality = new List<ErrorDescription>();
        }

        /// <summary>Firmware version the loaded file describes.</summary>
        public string Version { get; set; }

        /// <summary>Parameters and arrays by name.</summary>
        public Dictionary<string, ParameterBase> ParametersDictionary { get; set; }

        /// <summary>Error texts by error code.</summary>
        public Dictionary<int, ErrorItem> ErrorsList { get; set; }

        /// <summary>Problems met while loading; the file still loads where it can.</summary>
        public List<ErrorDescription> ErrorsWhileLoadingPersonality { get; set; }

        /// <summary>Reads the personality file; false when it could not be read.</summary>
        public abstract bool LoadPersonality(string path);
    }

    /// <summary>A problem met while loading a personality file.</summary>
    public class ErrorDescription
    {
        public string error;
        public System.Exception exception;

        public ErrorDescription(string error, System.Exception exception = null)
        {
            this.error = error;
            this.exception = exception;
        }

        public static explicit operator ErrorDescription(string error)
        {
            return new ErrorDescription(error);
        }
    }

    /// <summary>One error code's texts as the personality file gives them.</summary>
    public class PersonalityError
    {
        public string CodeId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Resolution { get; set; }
        /// <summary>Drive command whose reply tells more about the error; empty when none.</summary>
        public string ErrorRefCmd { get; set; }
    }

    public class ErrorItemBase
    {
        public int ErrorNumber { get; set; }
        public string ErrorText { get; set; }
    }

    /// <summary>A device error code with its text and what to do about it.</summary>
    public class ErrorItem : ErrorItemBase
    {
        public ErrorItem(int errorNumber, string errorText, string errorResolution)
        {
            ErrorNumber = errorNumber;
            ErrorText = errorText;
            ErrorResolution = errorResolution;
        }

        public string ErrorResolution { get; set; }
    }
}
