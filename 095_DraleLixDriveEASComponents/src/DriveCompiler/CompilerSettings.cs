/*
 * Collects the options for one compile run and decides whether the compiler executable in
 * CompilerFolder has to be written again. Each instance takes a sequence number from a static
 * counter when it is built. Setting PersonalityPath loads a personality model from disk, and
 * ToString dumps most of the settings for logging.
 */
using System.Diagnostics;
using DraleLix.Drive.EASComponents.Personality;
using System.Text;
using System.IO;

namespace DraleLix.Drive.EASComponents.DriveCompiler
{
    public class CompilerSettings
    {
        #region Num

        /// <summary>
        /// Shared by all instances; the constructor copies it into Num and then increments it, so
        /// the first settings object gets 0 and the second gets 1.
        /// </summary>
        private static int _num;
        public  int Num { get; private set; }

        static CompilerSettings()
        {
            _num = 0;
        }

        public CompilerSettings()
        {
            EntryPoint = "main";
            DebugMode = true;
            ApplyPersonalityInfo = false;
            ForceRecreationOfCompilerFiles = true;
            ProgramImagePath = string.Empty;
            Num = _num++;
            CreatedUseLock = false;
            Verbose = false;
        }

        #endregion

        #region Info

        public string ProgramPath { get; set; }

        /// <summary>
        /// The getter reads the path back from the loaded model and gives an empty string when none
        /// is loaded. The setter replaces Personality with a new model loaded from the given path,
        /// so assigning the same path reloads the file.
        /// </summary>
        public string PersonalityPath
        {
            get
            {
                return Personality == null ? "" : Personality.FilePath;
            }
            set
            {
                Personality = new DrivePersonalityModel();
                Personality.LoadPersonality(value);
            }
        }

        public string ProgramImagePath { get; set; }
        public bool DebugMode { get; set; }
        public string EntryPoint { get; set; }
        public string CompilerFolder { get; set; }
        public DrivePersonalityModel Personality;
        public bool ApplyPersonalityInfo { get; set; }
        public bool ForceRecreationOfCompilerFiles { get; set; }

        /// <summary>
        /// specifies unit which uses it
        /// </summary>
        public string Tag { get; set; }

        public bool Verbose { get; set; }

        public bool CreatedUseLock { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Tag, Verbose and CreatedUseLock are not included in the dump.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendFormat("=======================================\n");
            sb.AppendFormat("CompileSettings\n");
            sb.AppendFormat("\tProgramPath                    {0}\n", this.ProgramPath);
            sb.AppendFormat("\tProgramImagePath               {0}\n", this.ProgramImagePath);
            sb.AppendFormat("\tDebugMode                      {0}\n", this.DebugMode);
            sb.AppendFormat("\tEntryPoint                     {0}\n", this.EntryPoint);
            sb.AppendFormat("\tCompilerFolder                 {0}\n", this.CompilerFolder);
            sb.AppendFormat("\tPersonalityPath                {0}\n", this.PersonalityPath);
            sb.AppendFormat("\tApplayPersonalityInfo          {0}\n", this.ApplyPersonalityInfo);
            sb.AppendFormat("\tForceRecreationOfCompilerFiles {0}\n", this.ForceRecreationOfCompilerFiles);
            sb.AppendFormat("=======================================\n");

            return sb.ToString();
        }

        /// <summary>
        /// Returns true when CompilerFolder does not exist, when DamaCompiler.exe is absent from
        /// it, or when that file carries no file version. Only a present file that has a version
        /// returns false, and ForceRecreationOfCompilerFiles is not read here.
        /// </summary>
        public static bool NeedToCreateCompilerFiles(CompilerSettings settings)
        {
            var folderPath = settings.CompilerFolder;
            if (!Directory.Exists(folderPath)) return true;

            var filePath = Path.Combine(folderPath, "DamaCompiler.exe");
            if (!File.Exists(filePath)) return true;

            var infoOfCompilerFile = FileVersionInfo.GetVersionInfo(filePath);
            if (string.IsNullOrEmpty(infoOfCompilerFile.FileVersion)) return true;

            return false;
        }

        #endregion
    }
}
