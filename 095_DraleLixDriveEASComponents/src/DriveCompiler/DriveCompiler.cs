/*
 * Runs an external compiler on a program file and reports every step through a callback supplied
 * by the caller. Build validates the settings. A private instance then serializes work on the
 * settings object, claims a "_use" lock file in the compiler folder, and writes the compiler
 * toolset there if needed. It makes an ASCII copy of the program and starts the compiler with a
 * command line that names that copy; Run returns an InProcess response at once, while a
 * BackgroundWorker polls the process. On exit the status file is parsed line by line, a passing
 * build has its image copied out and its 48-byte header written to a .pdb file, temporary files
 * are removed, and the lock is released.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;
using DraleLix.Common.EASComponents;
using DraleLix.Drive.EASComponents.Properties;
using DraleLix.Drive.EASComponents;
using DraleLix.Drive.EASComponents.Utils;

namespace DraleLix.Drive.EASComponents.DriveCompiler
{
    /// <summary>
    /// Each instance serves one compilation. Build creates it and Compile stores the settings. The
    /// instance fields then carry state from the synchronous start through to the completion that
    /// runs on the background thread.
    /// </summary>
    public class DriveCompiler
    {
        /// <summary>
        /// Header texts copied from the personality by CheckSettings. Because they are static,
        /// every instance shares them. They keep the values of the last check whose personality
        /// loaded, including when a later check has no personality at all.
        /// </summary>
        private static string _Flags = string.Empty;
        private static string _MenemTab = string.Empty;
        private static string _OpCode = string.Empty;
        private static string _Sys_Funcs = string.Empty;
        private static string _CompilerSetup = string.Empty;

        /// <summary>
        /// Receives every notification from a compilation, including those raised on the worker
        /// thread after the compiler exits, so a handler may run on a different thread from the one
        /// that called Build.
        /// </summary>
        public delegate void CompileResponseCallback(CompileResponse response);

        /// <summary>
        /// Holds the twelve 32-bit words at the start of a compiled image. Each field has two
        /// properties. The plain one reads and writes the field unchanged. The intelDSP_ one also
        /// reads it unchanged, but its setter exchanges the two bytes of each 16-bit half before
        /// storing.
        /// </summary>
        public class TOC
        {
            //Offset Size    Member           Description
            //0x00   4 byte ulCompilationDone	Indicates if a new image is being loaded
            private uint ulCompilationDone;

            //0x04   4 byte ulVirtMachCodeSegAddr	The base address of the application code (local and global)
            private uint ulVirtMachCodeSegAddr;

            //0x08   4 byte ulVirtMachCodeSegLeng	The data length of the application code (local and global) segment
            private uint ulVirtMachCodeSegLeng;

            //0x0C   4 byte ulTextBackupSegAddr	    The base address of the text segment
            private uint ulTextBackupSegAddr;

            //0x10   4 byte ulTextBackupSegLeng	    The data length of the text segment
            private uint ulTextBackupSegLeng;

            //0x14   4 byte ulFuncSymTabAddr	    The base address of the global function symbol table
            private uint ulFuncSymTabAddr;

            //0x18   4 byte ulFuncSymTabLeng	    The data length of the global function symbol table
            private uint ulFuncSymTabLeng;

            //0x1C   4 byte ulVarSymTabAddr	        The base address of the global variable symbol table
            private uint ulVarSymTabAddr;

            //0x20   4 byte ulVarSymTabLeng	        The data length of the global variable symbol table
            private uint ulVarSymTabLeng;

            //0x24   4 byte ulAutoFuncSymTabAddr    The base address of the local function symbol table
            private uint ulAutoFuncSymTabAddr;

            //0x28   4 byte ulAutoFuncSymTabLeng	The data length of the local function symbol table
            private uint ulAutoFuncSymTabLeng;

            //0x2C   4 byte ulLastAddr	            The base address of the application code (local and global) 
            //                                      compatible with the pre-5.4 versions
            private uint ulLastAddr;

            /// <summary>
            /// Both getters return the stored field, so only the setters differ: a value set
            /// through intelDSP_CompilationDone reads back here with its byte pairs exchanged.
            /// </summary>
            public uint CompilationDone
            {
                get { return intelDSP_CompilationDone; }
                set { ulCompilationDone = value; }
            }
            public uint intelDSP_CompilationDone
            {
                get { return ulCompilationDone; }
                set
                {
                    uint number = value;
                    // BitConverter lays the bytes out in host order, and ToUInt32 below reads them
                    // in that same order, so the position swap gives the same numeric result on
                    // little- and big-endian hosts.
                    byte[] bytes = BitConverter.GetBytes(number);
                    byte[] reversed = new byte[bytes.Length];
                    // The loop runs for i = 0 and i = 2, swapping byte 0 with byte 1 and byte 2
                    // with byte 3; with a 4-byte array, i + 1 stays in range.
                    for (int i = 0; i < bytes.Length; i += 2)
                    {
                        reversed[i] = bytes[i + 1];
                        reversed[i + 1] = bytes[i];
                    }
                    // Example: 0x11223344 is stored as 0x22114433. Applying the setter twice
                    // restores the original value.
                    ulCompilationDone = BitConverter.ToUInt32(reversed, 0);
                }
            }
            /// <summary>
            /// This pair and every pair below follow the same pattern as CompilationDone, each for
            /// its own header word.
            /// </summary>
            public uint VirtMachCodeSegAddr
            {
                get { return intelDSP_VirtMachCodeSegAddr; }
                set { ulVirtMachCodeSegAddr = value; }
            }
            public uint intelDSP_VirtMachCodeSegAddr
            {
                get { return ulVirtMachCodeSegAddr; }
                set
                {
                    uint number = value;
                    byte[] bytes = BitConverter.GetBytes(number);
                    byte[] reversed = new byte[bytes.Length];
                    for (int i = 0; i < bytes.Length; i += 2)
                    {
                        reversed[i] = bytes[i + 1];
                        reversed[i + 1] = bytes[i];
                    }
                    ulVirtMachCodeSegAddr = BitConverter.ToUInt32(reversed, 0);
                }
            }

            public uint VirtMachCodeSegLeng
            {
                get { return intelDSP_VirtMachCodeSegLeng; }
                set { ulVirtMachCodeSegLeng = value; }
            }
            public uint intelDSP_VirtMachCodeSegLeng
            {
                get { return ulVirtMachCodeSegLeng; }
                set
                {
                    uint number = value;
                    byte[] bytes = BitConverter.GetBytes(number);
                    byte[] reversed = new byte[bytes.Length];
                    for (int i = 0; i < bytes.Length; i += 2)
                    {
                        reversed[i] = bytes[i + 1];
                        reversed[i + 1] = bytes[i];
                    }
                    ulVirtMachCodeSegLeng = BitConverter.ToUInt32(reversed, 0);
                }
            }
            public uint TextBackupSegAddr
            {
                get { return intelDSP_TextBackupSegAddr; }
                set { ulTextBackupSegAddr = value; }
            }
            public uint intelDSP_TextBackupSegAddr
            {
                get { return ulTextBackupSegAddr; }
                set
                {
                    uint number = value;
                    byte[] bytes = BitConverter.GetBytes(number);
                    byte[] reversed = new byte[bytes.Length];
                    for (int i = 0; i < bytes.Length; i += 2)
                    {
                        reversed[i] = bytes[i + 1];
                        reversed[i + 1] = bytes[i];
                    }
                    ulTextBackupSegAddr = BitConverter.ToUInt32(reversed, 0);
                }
            }
            public uint TextBackupSegLeng
            {
                get { return intelDSP_TextBackupSegLeng; }
                set { ulTextBackupSegLeng = value; }
            }
            public uint intelDSP_TextBackupSegLeng
            {
                get { return ulTextBackupSegLeng; }
                set
                {
                    uint number = value;
                    byte[] bytes = BitConverter.GetBytes(number);
                    byte[] reversed = new byte[bytes.Length];
                    for (int i = 0; i < bytes.Length; i += 2)
                    {
                        reversed[i] = bytes[i + 1];
                        reversed[i + 1] = bytes[i];
                    }
                    ulTextBackupSegLeng = BitConverter.ToUInt32(reversed, 0);
                }
            }
            public uint FuncSymTabAddr
            {
                get { return intelDSP_FuncSymTabAddr; }
                set { ulFuncSymTabAddr = value; }
            }
            public uint intelDSP_FuncSymTabAddr
            {
                get { return ulFuncSymTabAddr; }
                set
                {
                    uint number = value;
                    byte[] bytes = BitConverter.GetBytes(number);
                    byte[] reversed = new byte[bytes.Length];
                    for (int i = 0; i < bytes.Length; i += 2)
                    {
                        reversed[i] = bytes[i + 1];
                        reversed[i + 1] = bytes[i];
                    }
                    ulFuncSymTabAddr = BitConverter.ToUInt32(reversed, 0);
                }
            }
            public uint FuncSymTabLeng
            {
                get { return intelDSP_FuncSymTabLeng; }
                set { ulFuncSymTabLeng = value; }
            }
            public uint intelDSP_FuncSymTabLeng
            {
                get { return ulFuncSymTabLeng; }
                set
                {
                    uint number = value;
                    byte[] bytes = BitConverter.GetBytes(number);
                    byte[] reversed = new byte[bytes.Length];
                    for (int i = 0; i < bytes.Length; i += 2)
                    {
                        reversed[i] = bytes[i + 1];
                        reversed[i + 1] = bytes[i];
                    }
                    ulFuncSymTabLeng = BitConverter.ToUInt32(reversed, 0);
                }
            }
            public uint VarSymTabAddr
            {
                get { return intelDSP_VarSymTabAddr; }
                set { ulVarSymTabAddr = value; }
            }
            public uint intelDSP_VarSymTabAddr
            {
                get { return ulVarSymTabAddr; }
                set
                {
                    uint number = value;
                    byte[] bytes = BitConverter.GetBytes(number);
                    byte[] reversed = new byte[bytes.Length];
                    for (int i = 0; i < bytes.Length; i += 2)
                    {
                        reversed[i] = bytes[i + 1];
                        reversed[i + 1] = bytes[i];
                    }
                    ulVarSymTabAddr = BitConverter.ToUInt32(reversed, 0);
                }
            }
            public uint VarSymTabLeng
            {
                get { return intelDSP_VarSymTabLeng; }
                set { ulVarSymTabLeng = value; }
            }
            public uint intelDSP_VarSymTabLeng
            {
                get { return ulVarSymTabLeng; }
                set
                {
                    uint number = value;
                    byte[] bytes = BitConverter.GetBytes(number);
                    byte[] reversed = new byte[bytes.Length];
                    for (int i = 0; i < bytes.Length; i += 2)
                    {
                        reversed[i] = bytes[i + 1];
                        reversed[i + 1] = bytes[i];
                    }
                    ulVarSymTabLeng = BitConverter.ToUInt32(reversed, 0);
                }
            }
            public uint AutoFuncSymTabAddr
            {
                get { return intelDSP_AutoFuncSymTabAddr; }
                set { ulAutoFuncSymTabAddr = value; }
            }
            public uint intelDSP_AutoFuncSymTabAddr
            {
                get { return ulAutoFuncSymTabAddr; }
                set
                {
                    uint number = value;
                    byte[] bytes = BitConverter.GetBytes(number);
                    byte[] reversed = new byte[bytes.Length];
                    for (int i = 0; i < bytes.Length; i += 2)
                    {
                        reversed[i] = bytes[i + 1];
                        reversed[i + 1] = bytes[i];
                    }
                    ulAutoFuncSymTabAddr = BitConverter.ToUInt32(reversed, 0);
                }
            }
            public uint AutoFuncSymTabLeng
            {
                get { return intelDSP_AutoFuncSymTabLeng; }
                set { ulAutoFuncSymTabLeng = value; }
            }
            public uint intelDSP_AutoFuncSymTabLeng
            {
                get { return ulAutoFuncSymTabLeng; }
                set
                {
                    uint number = value;
                    byte[] bytes = BitConverter.GetBytes(number);
                    byte[] reversed = new byte[bytes.Length];
                    for (int i = 0; i < bytes.Length; i += 2)
                    {
                        reversed[i] = bytes[i + 1];
                        reversed[i + 1] = bytes[i];
                    }
                    ulAutoFuncSymTabLeng = BitConverter.ToUInt32(reversed, 0);
                }
            }
            /// <summary>
            /// LastAddr is the twelfth word, so the header that StoreDebugInformation reads and
            /// writes spans 12 × 4 = 48 bytes.
            /// </summary>
            public uint LastAddr
            {
                get { return intelDSP_LastAddr; }
                set { ulLastAddr = value; }
            }
            public uint intelDSP_LastAddr
            {
                get { return ulLastAddr; }
                set
                {
                    uint number = value;
                    byte[] bytes = BitConverter.GetBytes(number);
                    byte[] reversed = new byte[bytes.Length];
                    for (int i = 0; i < bytes.Length; i += 2)
                    {
                        reversed[i] = bytes[i + 1];
                        reversed[i + 1] = bytes[i];
                    }
                    ulLastAddr = BitConverter.ToUInt32(reversed, 0);
                }
            }


            //Offset Size   Member 
            // 0x00  4 byte CompilationDone             Indicates if a new image is being loaded
            // 0x04  4 byte VirtMachCodeSegAddr         The base address of the application code (local and global)
            // 0x08  4 byte VirtMachCodeSegLeng         The data length of the application code (local and global) segment
            // 0x0C  4 byte TextBackupSegAddr           The base address of the text segment
            // 0x10  4 byte TextBackupSegLeng           The data length of the text segment
            // 0x14  4 byte FuncSymTabAddr              The base address of the global function symbol table
            // 0x18  4 byte FuncSymTabLeng              The data length of the global function symbol table
            // 0x1C  4 byte VarSymTabAddr               The base address of the global variable symbol table
            // 0x20  4 byte VarSymTabLeng               The data length of the global variable symbol table
            // 0x24  4 byte AutoFuncSymTabAddr          The base address of the local function symbol table
            // 0x28  4 byte AutoFuncSymTabLeng          The data length of the local function symbol table
            // 0x2C  4 byte LastAddr                    The base address of the application code (local and global) ) compatible with the pre-5.4 versions
        }

        /// <summary>
        /// The compiler process, created in Run and polled by bw_DoWork until it exits.
        /// </summary>
        private System.Diagnostics.Process _compileProc = null;

        /// <summary>
        /// Set once by the constructor; NotifayCallback and Run invoke it directly.
        /// </summary>
        private CompileResponseCallback _callback = null;

        /// <summary>
        /// Settings of the current compilation, assigned at the start of Compile. NotifayCallback
        /// reads Num, Tag and Verbose from it, so no notification can be sent before that
        /// assignment.
        /// </summary>
        private CompilerSettings _settings = null;

        /// <summary>
        /// Image destination, copied from ProgramImagePath by GenerateCommndLine and later used by
        /// MoveImage and StoreDebugInformation.
        /// </summary>
        private string _imagePath = null;

        /// <summary>
        /// Working directory of the host process before Run changed it. It is restored both when
        /// Run leaves and when the background completion ends.
        /// </summary>
        private string _savedWorkingDirectory = null;

        /// <summary>
        /// Private, so instances come only from Build, after Check has passed.
        /// </summary>
        private DriveCompiler(CompileResponseCallback callback)
        {
            _callback = callback;
        }

        /// <summary>
        /// Returns Check's error at once when validation fails. Otherwise it returns whatever
        /// Compile gives; for a compiler that started, that is an InProcess response, and the final
        /// result arrives later through the callback.
        /// </summary>
        public static CompileResponse Build(CompilerSettings settings, CompileResponseCallback callback)
        {
            // Validation here runs before any instance exists, so its errors are only returned and
            // are never sent to the callback.
            CompileResponse ret = Check(settings);

            if (ret.Response == ResponseType.Success)
            {
                DriveCompiler driveCompiler = new DriveCompiler(callback);
                ret = driveCompiler.Compile(settings);

            }
            return ret;
        }

        public static CompileResponse Check(CompilerSettings settings)
        {
            // Check
            if (string.IsNullOrEmpty(settings.CompilerFolder))
            {
                // Code 102. The folder itself need not exist yet, since IsCompilerInUse and
                // MarkInUse create it.
                return new CompileResponse(-1)
                {
                    Response = ResponseType.Error,
                    ErrorCode = 102,
                    Message = LibraryErrorDescriptions.LibraryErrorCodes_CompilerFolderNotValid
                };
            }

            // CheckSettings returns null when everything passes. As side effects it creates the
            // image directory and loads the static header texts.
            CompileResponse ret = CheckSettings(settings);
            if (ret != null)
            {
                return ret;
            }

            // Num is -1 because this response belongs to no particular compilation.
            return new CompileResponse(-1)
            {
                Response = ResponseType.Success
            };
        }

        private CompileResponse Compile(CompilerSettings settings)
        {
            CompilerSettings locker = null;
            // Stored first because every NotifayCallback, including those inside IsCompilerInUse,
            // reads _settings.
            _settings = settings;

            // Sent as Info, so the callback sees the settings text only when Verbose is on.
            NotifayCallback(ResponseType.Info, settings.ToString());

            // This placeholder survives only when IsCompilerInUse returns true, and in that case
            // it is turned into an error.
            CompileResponse ret = new CompileResponse(settings.Num)
            {
                Response = ResponseType.Info
            };

            // The in-use check also creates the lock file when it succeeds. A lock file written by
            // this call is released after the compiler exits, or when the compiler files cannot be
            // written or the command line cannot be built.
            if (IsCompilerInUse(settings))
            {
                // A lock file touched less than a minute ago blocks this compilation. The caller
                // gets CompilerInUse, and no lock is taken or released.
                ret.Response = ResponseType.Error;
                ret.Message = LibraryErrorDescriptions.CompilerInUse;
            }
            else
            {
                try
                {
                    // The monitor serializes Compile calls that share one settings object within
                    // this process, while the _use file guards the compiler folder across
                    // instances and processes. Assigning locker inside the call lets the finally
                    // block know whether Enter was reached.
                    System.Threading.Monitor.Enter(locker = settings);
                    // Checked again under the monitor. This reloads the static header texts from
                    // this settings object just before CreateCompilerFolder reads them.
                    ret = CheckSettings(settings);
                    if (ret != null)
                    {
                        return ret;
                    }

                    // Start is not Info, so it reaches the callback whatever Verbose says.
                    NotifayCallback(new CompileResponse(settings.Num)
                    {
                        Response = ResponseType.Start,
                        Path = settings.ProgramPath,
                        Message = LibraryErrorDescriptions.CompilationStarted,
                        Line = -1
                    });

                    // A null result means the toolset is in place. An error result has already
                    // been sent to the callback, and the lock has been released.
                    ret = CreateCompilerFolder();
                    if (ret != null)
                    {
                        return ret;
                    }

                    // Run returns null only when no command line could be built; otherwise it
                    // returns InProcess or an error.
                    ret = Run();

                    if (ret != null)
                    {
                        return ret;
                    }

                    // Reached only when Run returned null.
                    ret = new CompileResponse(settings.Num)
                    {
                        Response = ResponseType.Error,
                        Message = LibraryErrorDescriptions.Fail
                    };
                }
                finally
                {
                    // The monitor is released when Compile returns, which for a started compiler
                    // is before the process ends. From then on, only the lock file keeps other
                    // compilations out.
                    if (locker != null)
                    {
                        System.Threading.Monitor.Exit(locker);
                    }
                }

            }

            return ret;
        }

        /// <summary>
        /// Returns true only when a lock file younger than one minute exists. Every path that
        /// returns false first writes a fresh lock through MarkInUse, so a caller told false owns
        /// the lock.
        /// </summary>
        private bool IsCompilerInUse(CompilerSettings settings)
        {
            string useMark = InUseMarkPath(settings);

            // no compiler directory
            if (!Directory.Exists(settings.CompilerFolder))
            {
                // A missing folder cannot hold a lock, so the folder and the lock are both created
                // here.
                MarkInUse(settings);
                return false;
            }

            if (File.Exists(useMark))
            {
                // Both times are local. Example: a lock written 40 seconds ago gives TotalMinutes
                // of about 0.67, which is under 1, so the compiler counts as busy; 90 seconds
                // gives 1.5, and the lock is treated as stale.
                DateTime d = File.GetLastWriteTime(useMark);
                TimeSpan diff = DateTime.Now - d;

                if (diff.TotalMinutes < 1)
                {
                    return true;
                }
                else
                {
                    // Info notice giving the stale lock's time and its age in seconds; it is seen
                    // only with Verbose.
                    NotifayCallback(new CompileResponse(settings.Num)
                    {
                        Response = ResponseType.Info,
                        Message = String.Format(LibraryErrorDescriptions.DeltaPassed, d.ToString("hh:mm:ss.FFF"), diff.TotalSeconds)
                    });

                    // One constant serves as both the retry count and the sleep in milliseconds,
                    // so the wait lasts at most 100 × 100 ms = 10 seconds.
                    const int TIMEOUT = 100;
                    int counter = TIMEOUT;

                    // ReleaseInUse deletes the path built from _settings, which Compile set to
                    // this same settings object.
                    ReleaseInUse();

                    // Waits until the deletion is visible, then carries on even if the file is
                    // still present after the last try.
                    while (File.Exists(useMark) && counter > 0)
                    {
                        counter--;
                        System.Threading.Thread.Sleep(TIMEOUT);
                    }

                    // Writing the lock again refreshes its write time, so other compilations see
                    // it as fresh for the next minute.
                    MarkInUse(settings);
                    System.Threading.Thread.Sleep(TIMEOUT);
                    return false;
                }

            }
            else
            {
                MarkInUse(settings);
                return false;
            }
        }

        /// <summary>
        /// File.CreateText creates or truncates the empty lock file and gives it a new write time,
        /// which IsCompilerInUse later ages. CreatedUseLock records on the settings that this
        /// compilation holds the lock; compileProc_Exited checks it before releasing.
        /// </summary>
        private void MarkInUse(CompilerSettings settings)
        {
            if (!Directory.Exists(settings.CompilerFolder))
            {
                Directory.CreateDirectory(settings.CompilerFolder);
            }

            System.IO.StreamWriter file = File.CreateText(InUseMarkPath(settings));
            file.Close();
            settings.CreatedUseLock = true;
            NotifayCallback(ResponseType.Info, string.Format(LibraryErrorDescriptions.Locking, settings.CompilerFolder));
        }

        /// <summary>
        /// File.Delete raises no error for a file that is absent, so the catch reports only real
        /// failures, such as a file in use or a missing directory. The outcome is sent as Info and
        /// is seen only with Verbose.
        /// </summary>
        private void ReleaseInUse()
        {
            try
            {
                File.Delete(InUseMarkPath(_settings));
                NotifayCallback(ResponseType.Info, LibraryErrorDescriptions.ReleaseLock);
            }
            catch (Exception)
            {
                NotifayCallback(ResponseType.Info, LibraryErrorDescriptions.CanNotReleaseLock);
            }
        }

        /// <summary>
        /// With an empty CompilerFolder the result is an empty string, which File.Exists reports as
        /// not present.
        /// </summary>
        private string InUseMarkPath(CompilerSettings settings)
        {
            if (!string.IsNullOrEmpty(settings.CompilerFolder))
            {
                return Path.Combine(settings.CompilerFolder, "_use");
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns null when every check passes, or the response of the first check that fails.
        /// Each step is guarded by ret == null, so error precedence follows the order below:
        /// program path, program file, image path, then personality headers.
        /// </summary>
        private static CompileResponse CheckSettings(CompilerSettings settings)
        {
            CompileResponse ret = null;

            if (settings != null)
            {
                //Check variables are initilized
                if (ret == null)
                {
                    // Code 101 for a missing program path.
                    if (string.IsNullOrEmpty(settings.ProgramPath))
                    {
                        ret = new CompileResponse(settings.Num)
                        {
                            Response = ResponseType.Error,
                            ErrorCode = 101,
                            Message = LibraryErrorDescriptions.LibraryErrorCodes_CompileProgramNotValid
                        };
                    }
                }

                if (ret == null)
                {
                    // The program file must already exist. A relative path is resolved against the
                    // current working directory.
                    if (!File.Exists(settings.ProgramPath))
                    {
                        ret = new CompileResponse(settings.Num)
                        {
                            Response = ResponseType.Error,
                            Message = String.Format(LibraryErrorDescriptions.ProgramFileNotFound, settings.ProgramPath)
                        };
                    }
                }

                if (ret == null)
                {
                    // Code 104. This branch and the catch below return directly, with Num -1,
                    // instead of setting ret.
                    if (string.IsNullOrEmpty(settings.ProgramImagePath))
                    {
                        return new CompileResponse(-1)
                        {
                            Response = ResponseType.Error,
                            ErrorCode = 104,
                            Message = LibraryErrorDescriptions.LibraryErrorCodes_CompileImagePathNotValid
                        };
                    }
                    else
                    {
                        string directory;
                        try
                        {
                            // The image folder is created during validation, so a passing check
                            // can leave a new empty directory behind. A root path or a bare file
                            // name yields no usable directory, CreateDirectory then throws, and
                            // the catch reports code 104.
                            directory = Path.GetDirectoryName(settings.ProgramImagePath);
                            if (!Directory.Exists(directory))
                            {
                                Directory.CreateDirectory(directory);
                            }
                        }
                        catch (Exception)
                        {
                            return new CompileResponse(-1)
                            {
                                Response = ResponseType.Error,
                                ErrorCode = 104,
                                Message = LibraryErrorDescriptions.LibraryErrorCodes_CompileImagePathNotValid
                            };
                        }
                    }
                }

                //Check Personality variables are initilized
                if (ret == null && settings.Personality != null)
                {
                    // The texts are copied only when the personality reports that its header files
                    // loaded. Otherwise the error names the personality file.
                    if (settings.Personality.hFilesLoadedWell())
                    {
                        // These land in the static fields that CreateCompilerFolder uses when
                        // ApplyPersonalityInfo is set.
                        _Flags = settings.Personality.CompilerFlagsH;
                        _MenemTab = settings.Personality.CompilerMenemTabH;
                        _OpCode = settings.Personality.CompilerOpCodH;
                        _Sys_Funcs = settings.Personality.CompilerSysFuncsH;
                        _CompilerSetup = settings.Personality.CompilerSetupIni;
                    }
                    else
                    {
                        ret = new CompileResponse(settings.Num)
                        {
                            Response = ResponseType.Error,
                            Message = String.Format(LibraryErrorDescriptions.ErrorReadingPersonalityFile, settings.Personality.FilePath)
                        };
                    }
                }




            }
            else
            {
                ret = new CompileResponse(settings.Num)
                {
                    Response = ResponseType.Error,
                    Message = LibraryErrorDescriptions.InvalidSettings
                };
            }

            return ret;
        }

        /// <summary>
        /// Writes the compiler toolset into the compiler folder. Existing files are kept when the
        /// compiler executable is present and recreation is not forced. Returns null when the files
        /// are in place, and the error, also sent to the callback, when writing them fails, so
        /// compilation stops before Run.
        /// </summary>
        private CompileResponse CreateCompilerFolder()
        {
            // When no folder is set, a fallback under the user's local application data is used.
            // Writing it back into _settings makes the rest of this compilation use that folder.
            if (string.IsNullOrEmpty(_settings.CompilerFolder))
            {
                string rootFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string toolMode = "MyTest";
                _settings.CompilerFolder = Path.Combine(rootFolder, "Gallerex Motion Control\\Application Studio", toolMode + "_dspcompiler");
            }

            string compilerFile = Path.Combine(_settings.CompilerFolder, "DamaCompiler.exe");

            // An existing executable ends the method at once unless recreation is forced. In that
            // case none of the files below are rewritten, and the personality notice is not sent.
            if (File.Exists(compilerFile) && !_settings.ForceRecreationOfCompilerFiles)
            {
                return null;
            }

            // Forcing recreation on an existing folder clears it first. The result of
            // Utils.CleanFolder is only reported; the method continues either way.
            if (_settings.ForceRecreationOfCompilerFiles && Directory.Exists(_settings.CompilerFolder))
            {
                NotifayCallback(ResponseType.Info, string.Format(LibraryErrorDescriptions.DeletingFolder, _settings.CompilerFolder));

                if (Utils.CleanFolder(_settings.CompilerFolder))
                {
                    // The folder is reported as deleted only when it no longer exists afterwards.
                    if (!Directory.Exists(_settings.CompilerFolder))
                    {
                        NotifayCallback(ResponseType.Info, string.Format(LibraryErrorDescriptions.FolderWasDeleted, (_settings.CompilerFolder)));
                    }
                }
                else
                {
                    NotifayCallback(ResponseType.Info, string.Format(LibraryErrorDescriptions.FailDeleteFolder, (_settings.CompilerFolder)));
                }
            }

            // Recreates the folder when the clean removed it or when it never existed.
            if (!Directory.Exists(_settings.CompilerFolder))
            {
                NotifayCallback(ResponseType.Info, string.Format(LibraryErrorDescriptions.CreatingFolder, _settings.CompilerFolder));
                Directory.CreateDirectory(_settings.CompilerFolder);
            }
            else
            {
                NotifayCallback(ResponseType.Info, string.Format(LibraryErrorDescriptions.FolderExists, _settings.CompilerFolder));
            }


            // Personality headers are used only when ApplyPersonalityInfo is true and a non-empty
            // flags text was loaded. The other three texts are then taken without a check of their
            // own.
            bool supportPesonalityCompileBinaries = (_settings.ApplyPersonalityInfo == true && !string.IsNullOrEmpty(_Flags));

            // The embedded compiler binary is chosen by device type. Its length is compared with
            // the file on disk, so switching device type rewrites the toolset. Without a
            // personality (a simulated target) the common compiler is written.
            byte[] dammaCompiler =
                _settings.Personality != null && _settings.Personality.deviceType == DraleLix.Common.EASComponents.Personality.DeviceType.gallerexDrive ?
                DriveCompilerFiles.DamaCompilerPlatDrive : DriveCompilerFiles.DamaCompiler;

            if (!File.Exists(compilerFile) ||
            dammaCompiler.Length != new FileInfo(compilerFile).Length
            || _settings.ForceRecreationOfCompilerFiles)
            {
                NotifayCallback(ResponseType.Info, LibraryErrorDescriptions.WritingCommonCompiler);
                try
                {
                    // The two ini files and ConvSyn.exe always come from the embedded resources,
                    // whatever the personality.
                    string compilerSetup = Path.Combine(_settings.CompilerFolder, "CompilerSetup.ini");
                    File.WriteAllText(compilerSetup, DriveCompilerFiles.CompilerSetup);

                    string last_update = Path.Combine(_settings.CompilerFolder, "LastUpdate.ini");
                    File.WriteAllText(last_update, DriveCompilerFiles.LastUpdate);

                    string flags = Path.Combine(_settings.CompilerFolder, "Flags.h");
                    // Each of the four header files takes either the personality text or its
                    // embedded default, chosen by the same flag.
                    File.WriteAllText(flags, supportPesonalityCompileBinaries ? _Flags : DriveCompilerFiles.Flags);

                    string menemTab = Path.Combine(_settings.CompilerFolder, "MenemTab.h");
                    File.WriteAllText(menemTab, supportPesonalityCompileBinaries ? _MenemTab : DriveCompilerFiles.MenemTab);

                    string opCode = Path.Combine(_settings.CompilerFolder, "OpCod.h");
                    File.WriteAllText(opCode, supportPesonalityCompileBinaries ? _OpCode : DriveCompilerFiles.OpCod);

                    string sysFuncs = Path.Combine(_settings.CompilerFolder, "Sys_Funcs.h");
                    File.WriteAllText(sysFuncs, supportPesonalityCompileBinaries ? _Sys_Funcs : DriveCompilerFiles.Sys_Funcs);

                    string convSyn = Path.Combine(_settings.CompilerFolder, "ConvSyn.exe");
                    File.WriteAllBytes(convSyn, DriveCompilerFiles.ConvSyn);

                    // The executable is written last, after its supporting files.
                    File.WriteAllBytes(compilerFile, dammaCompiler);
                }
                catch
                    (Exception ex)
                {
                    // Any write failure becomes the error that Compile passes back. The lock is
                    // released here because no compiler will run to release it later.
                    CompileResponse comResponse = new CompileResponse(_settings.Num);
                    comResponse.Response = ResponseType.Error;
                    comResponse.Message = string.Format(LibraryErrorDescriptions.ErrorCreatingCompilerCommonFiles, ex);
                    NotifayCallback(ResponseType.Error, comResponse.Message);
                    ReleaseInUse();
                    return comResponse;
                }

                // If the clean above removed the folder, the lock file inside it went too; writing
                // it again restores the lock and refreshes its time stamp.
                MarkInUse(_settings);
            }

            // Sent only when personality files were chosen; being Info, it reaches the callback
            // only with Verbose.
            if (supportPesonalityCompileBinaries)
            {
                NotifayCallback(ResponseType.Info, LibraryErrorDescriptions.ApplyPersonalityCompilerFiles);
            }

            return null;
        }

        /// <summary>
        /// Starts the compiler and returns without waiting. It returns InProcess after a start
        /// attempt, an error when the folder has vanished, or null when no command line was
        /// produced.
        /// </summary>
        private CompileResponse Run()
        {
            // Saved before any change so that the finally block below and compileProc_Exited can
            // put it back.
            _savedWorkingDirectory = System.IO.Directory.GetCurrentDirectory();

            CompileResponse ret = null;
            try
            {
                string dspDammaCompilerPath = Path.Combine(_settings.CompilerFolder, "DamaCompiler.exe");

                NotifayCallback(ResponseType.Info, string.Format(LibraryErrorDescriptions.CompilerPath, dspDammaCompilerPath));

                _compileProc = new Process();

                //generate dsp_damma.exe command line 
                string params2Put = GenerateCommndLine();
                // A null or empty command line means the ASCII copy or the path handling failed;
                // GenerateCommndLine has already reported why.
                if (!string.IsNullOrEmpty(params2Put))
                {
                    NotifayCallback(ResponseType.Info, string.Format(LibraryErrorDescriptions.DammaComplilerCommandline, params2Put));

                    // With UseShellExecute false the executable is started directly, with no
                    // console window. The working directory is the compiler folder, where the
                    // toolset was written and where compileProc_Exited and MoveImage later look
                    // for CompileStat.txt and CompileCode.img.
                    _compileProc.StartInfo = new ProcessStartInfo(dspDammaCompilerPath,
                        params2Put)
                    {
                        UseShellExecute = false,
                        WorkingDirectory = (_settings.CompilerFolder),
                        CreateNoWindow = true,
                    };

                    // The worker is created before the start attempt but runs only if the process
                    // starts. Its DoWork handler runs on a thread-pool thread, so every completion
                    // notice comes from there.
                    System.ComponentModel.BackgroundWorker bw = new System.ComponentModel.BackgroundWorker();
                    bw.DoWork += new System.ComponentModel.DoWorkEventHandler(bw_DoWork);

                    try
                    {
                        // The folder is checked again just before starting. This error skips the
                        // InProcess response and goes straight back to Compile.
                        if (!Directory.Exists(_settings.CompilerFolder))
                        {
                            ret = new CompileResponse(_settings.Num)
                            {
                                Response = ResponseType.Error,
                                Path = _settings.ProgramPath,
                                Line = -1,
                                Message = LibraryErrorDescriptions.CompilerFolderNotFound
                            };
                            _callback.Invoke(ret);
                            return ret;
                        }

                        // The current directory is process-wide, so this change is visible to
                        // every thread of the host until the finally block restores it.
                        System.IO.Directory.SetCurrentDirectory(_settings.CompilerFolder);

                        NotifayCallback(ResponseType.Info, LibraryErrorDescriptions.StartCompiling);

                        // When Start reports that no new process was started, only an error notice
                        // is sent and no worker runs.
                        bool bStart = _compileProc.Start();

                        if (bStart)
                        {
                            bw.RunWorkerAsync(_compileProc);
                        }
                        else
                        {
                            NotifayCallback(ResponseType.Error, LibraryErrorDescriptions.FailToStartCompiler);
                        }

                    }
                    catch (System.IO.FileNotFoundException)
                    {
                        // Each caught failure is passed straight to the callback, so it carries no
                        // Tag and is not subject to the Verbose filter. The three typed catches
                        // all report FileNotFound.
                        ret = new CompileResponse(_settings.Num)
                        {
                            Response = ResponseType.Error,
                            Path = _settings.ProgramPath,
                            Line = -1,
                            Message = LibraryErrorDescriptions.FileNotFound
                        };
                        _callback.Invoke(ret);
                    }
                    catch (System.ObjectDisposedException)
                    {
                        ret = new CompileResponse(_settings.Num)
                        {
                            Response = ResponseType.Error,
                            Path = _settings.ProgramPath,
                            Line = -1,
                            Message = LibraryErrorDescriptions.FileNotFound
                        };
                        _callback.Invoke(ret);
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        // Start raises Win32Exception when the executable cannot be found or run.
                        ret = new CompileResponse(_settings.Num)
                        {
                            Response = ResponseType.Error,
                            Path = _settings.ProgramPath,
                            Line = -1,
                            Message = LibraryErrorDescriptions.FileNotFound
                        };
                        _callback.Invoke(ret);
                    }
                    catch (Exception e)
                    {
                        // Any other exception is reported with its full text as the message.
                        ret = new CompileResponse(_settings.Num)
                        {
                            Response = ResponseType.Error,
                            Path = _settings.ProgramPath,
                            Line = -1,
                            Message = e.ToString()
                        };
                        _callback.Invoke(ret);
                    }

                    if (_compileProc == null)
                    {
                        ret = new CompileResponse(_settings.Num)
                        {
                            Response = ResponseType.Error,
                            Path = _settings.ProgramPath,
                            Line = -1,
                            Message = LibraryErrorDescriptions.UnableToStartCompilationProcess
                        };
                        _callback.Invoke(ret);
                    }
                    else
                    {
                        // Sent to the callback and also returned to Compile, so the caller learns
                        // both ways that the compiler is running.
                        ret = new CompileResponse(_settings.Num)
                        {
                            Response = ResponseType.InProcess,
                            Path = _settings.ProgramPath,
                            Line = -1,
                            Message = LibraryErrorDescriptions.Compilation
                        };
                        _callback.Invoke(ret);
                    }
                }
                else
                {
                    // With no command line, the lock is released here and ret stays null, which
                    // Compile turns into a Fail error.
                    NotifayCallback(ResponseType.Error, LibraryErrorDescriptions.FailGenerateCompilerCommandLine);
                    ReleaseInUse();
                }
            }
            finally
            {
                // Restores the host's working directory as soon as the start attempt is over; the
                // compiler keeps its own working directory from StartInfo.
                System.IO.Directory.SetCurrentDirectory(_savedWorkingDirectory);
            }

            return ret;
        }

        /// <summary>
        /// Makes the ASCII copy of the program and builds the compiler arguments from it. Returns
        /// null when the copy fails or a path cannot be resolved; only the latter is also reported
        /// to the callback.
        /// </summary>
        private string GenerateCommndLine()
        {
            string ret = null;

            try
            {
                //generate full path for dsp_machine
                string fullPath = Path.GetFullPath(_settings.ProgramPath);

                // The copy is written next to the source file, so the source folder must be
                // writable.
                string sampleAscii = BuildAsciiPath(fullPath);

                // Set before the copy is attempted, so MoveImage and StoreDebugInformation later
                // use the image path of this compilation.
                _imagePath = _settings.ProgramImagePath;

                // create ascii file
                if (GenerateAsciiFile(fullPath, sampleAscii))
                {
                    //let's get the folder for dspcompiler
                    string dspCompilerFolder = Path.GetFullPath(_settings.CompilerFolder) + @"\";

                    // The third argument is the Debug or Release text from the resources, chosen
                    // by DebugMode.
                    string damaMode = _settings.DebugMode ? LibraryErrorDescriptions.Debug : LibraryErrorDescriptions.Release;

                    // The folder already ends in a backslash, and the format adds one more before
                    // the closing quote. Under the usual Windows argument rules, two backslashes
                    // before a quote yield one literal backslash and let the quote end the
                    // argument, so the compiler receives the folder with a single trailing
                    // backslash.
                    ret = string.Format("\"{0}\" \"{1}\\\" {2}",
                            sampleAscii,
                            dspCompilerFolder,
                            damaMode);

                    return ret;
                }
            }
            catch (Exception ex)
            {
                // A path failure is sent as an error, followed by the exception text as Info.
                NotifayCallback(ResponseType.Error, LibraryErrorDescriptions.FailCreateCompilerCommandLine);
                NotifayCallback(ResponseType.Info, ex.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Inserts "_ascii" before the extension, in the same folder: work\motion.prg becomes
        /// work\motion_ascii.prg. Cleanup rebuilds the same name to delete the copy.
        /// </summary>
        private string BuildAsciiPath(string path)
        {
            string sampleAscii = Path.GetDirectoryName(path) + "\\" +
                Path.GetFileNameWithoutExtension(path) + "_ascii" + Path.GetExtension(path);
            return sampleAscii;
        }

        /// <summary>
        /// Re-encodes the program as ASCII; characters with no ASCII code are written as '?', the
        /// replacement used by Encoding.ASCII. Any failure returns false with no message, which
        /// makes GenerateCommndLine return null.
        /// </summary>
        private bool GenerateAsciiFile(string source, string target)
        {
            try
            {
                string text = File.ReadAllText(source);
                // File.Create overwrites any copy left behind by an earlier run.
                FileStream fe = File.Create(target);
                StreamWriter stream = new StreamWriter(fe, System.Text.Encoding.ASCII);
                stream.Write(text);
                stream.Flush();
                stream.Close();
                fe.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs on the worker thread, polling HasExited every 10 ms and sending a Progress notice
        /// on each pass, so the callback gets up to about 100 Progress notices per second of
        /// compile time. Progress is not Info, so Verbose never filters it.
        /// </summary>
        private void bw_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Wait for compilation process to exit.
            while (_compileProc.HasExited == false)
            {
                System.Threading.Thread.Sleep(10);
                NotifayCallback(ResponseType.Progress, LibraryErrorDescriptions.Working);
            }
            // Completion runs on this same worker thread once the exit is seen.
            compileProc_Exited();
        }

        /// <summary>
        /// Turns the compiler's status file into notifications, finishes the output for a passing
        /// build and removes temporary files. Whatever happens, it then restores the working
        /// directory, sends Finish and releases the lock this compilation took.
        /// </summary>
        private void compileProc_Exited()
        {
            try
            {
                NotifayCallback(ResponseType.Info, LibraryErrorDescriptions.FinishCompiling);

                // Read from the compiler folder, which Run made the compiler's working directory.
                string compileStatFilename = Path.Combine(_settings.CompilerFolder, "CompileStat.txt");

                if (File.Exists(compileStatFilename))
                {
                    StreamReader stream = new StreamReader(compileStatFilename);

                    String line;
                    while ((line = stream.ReadLine()) != null)
                    {
                        // Lines that match none of the known forms come back null and are skipped
                        // without any notice.
                        CompileResponse parsedCompRetVal = ParseOutputLine(line);
                        if (parsedCompRetVal == null)
                        {
                            continue;
                        }
                        // A Success line first copies the image out, and the .pdb is written only
                        // if that copy worked. The Success notice is sent after both steps,
                        // whether or not they failed.
                        if (parsedCompRetVal.Response == ResponseType.Success)
                        {
                            if (MoveImage())
                            {
                                StoreDebugInformation();
                            }
                        }
                        // Every recognized line is sent, so warnings and errors reach the callback
                        // in file order.
                        NotifayCallback(parsedCompRetVal);
                    }

                    stream.Close();
                    stream = null;


                }
                else
                {
                    // No status file means the outcome is unknown, and it is reported as an error.
                    NotifayCallback(ResponseType.Error, LibraryErrorDescriptions.FailCompilationStatus);
                }

                // Cleanup runs only when no exception escaped the loop above.
                Cleanup();
            }
            catch (Exception ex)
            {
                // A status line that makes ParseOutputLine throw lands here, so the lines after it
                // in the file are not reported.
                NotifayCallback(ResponseType.Error, ex.ToString());
            }
            finally
            {
                // The directory was saved when Run began; this runs on the worker thread.
                System.IO.Directory.SetCurrentDirectory(_savedWorkingDirectory);

                // Finish is sent in every outcome, before the lock is released.
                NotifayCallback(ResponseType.Finish, LibraryErrorDescriptions.Finish);

                try
                {
                    // Releases the lock only when MarkInUse ran for this settings object. Errors
                    // during release are swallowed so that completion never throws on the worker
                    // thread.
                    if (_settings.CreatedUseLock)
                    {
                        ReleaseInUse();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Maps one status line to a response, or returns null for an unrecognized line. Lines
        /// beginning with Error, Warning or Info are tested first, then any line containing Pass,
        /// then any containing Fail, so a line containing both Pass and Fail counts as Success.
        /// </summary>
        private CompileResponse ParseOutputLine(string str)
        {
            // This response is returned only by the Pass and Fail branches; the level branch
            // builds its own.
            CompileResponse ret = new CompileResponse(_settings.Num);

            char sep = ' ';

            int pos0 = -1; // position 0
            int pos1 = -1; // position 1

            // Error i1 l6c s44- ParameterDecl.e_Pointer
            if (str.IndexOf("Error") == 0 || str.IndexOf("Warning") == 0 || str.IndexOf("Info") == 0)
            {
                // A level line needs at least three spaces, separating level, line, code and free
                // message text. With fewer, IndexOf gives -1 and Substring throws.
                pos0 = str.IndexOf(sep);
                string leveltype = str.Substring(0, pos0);

                pos1 = pos0 + 1;
                pos0 = str.IndexOf(sep, pos1);
                // Example: "Warning 12 305 unused variable" gives level "Warning", hands "12" and
                // "305" to StringHelper.ParseInt32 as line and code, and leaves "unused variable"
                // as the message.
                int lineNum = StringHelper.ParseInt32(str.Substring(pos1, pos0 - pos1));

                pos1 = pos0 + 1;
                pos0 = str.IndexOf(sep, pos1);
                int errNumber = StringHelper.ParseInt32(str.Substring(pos1, pos0 - pos1));

                pos1 = pos0 + 1;
                // Everything after the third space, spaces included, is the message.
                string message = str.Substring(pos1);

                // Message is only a default. Because the line starts with one of the three words,
                // one of the tests below always replaces it.
                ret = new CompileResponse(_settings.Num) { Response = ResponseType.Message };

                if (leveltype.IndexOf("Error") != -1)
                {
                    ret.Response = ResponseType.Error;
                }
                else if (leveltype.IndexOf("Warning") != -1)
                {
                    ret.Response = ResponseType.Warning;
                }
                else if (leveltype.IndexOf("Info") != -1)
                {
                    ret.Response = ResponseType.Info;
                }

                ret.Message = message;
                ret.Path = _settings.ProgramPath;
                ret.Line = lineNum;
                ret.ErrorCode = errNumber;

                return ret;
            }
            else if (str.IndexOf("Pass") != -1)
            {
                // The text after the last 'x' is read as hex; a line ending "0x1F40" hands "1F40"
                // to ParseHexInt32. With no 'x', LastIndexOf gives -1, and the whole line is
                // passed.
                string arrString = str.Substring(str.LastIndexOf('x') + 1);

                int hex = StringHelper.ParseHexInt32(arrString);

                ret.Response = ResponseType.Success;
                ret.Message = str;
                ret.Path = _settings.ProgramPath;
                ret.Line = -1;
                ret.ErrorCode = 0;
                // The parsed value reaches the callback in ExtraData.
                ret.ExtraData = hex;

                return ret;
            }
            else if (str.IndexOf("Fail") != -1)
            {
                // Fail lines become errors with code 0 and no line number, carrying the raw line
                // as the message.
                ret.Response = ResponseType.Error;
                ret.Message = str;
                ret.Path = _settings.ProgramPath;
                ret.Line = -1;
                ret.ErrorCode = 0;
                return ret;
            }

            return null;
        }

        /// <summary>
        /// Copies the first 48 bytes of the image into a .pdb file beside it, exchanging the two
        /// bytes of each 16-bit half of every word along the way.
        /// </summary>
        private void StoreDebugInformation()
        {
            try
            {
                TOC tocInfo = new TOC();

                // BinaryReader reads little-endian words. An image shorter than 48 bytes throws at
                // the short read and is reported as FailCreatePdb.
                BinaryReader reader = new BinaryReader(File.Open(_imagePath, FileMode.Open));

                //Offset Size   Member
                tocInfo.intelDSP_CompilationDone = reader.ReadUInt32();     //0x00  4 byte CompilationDone             
                tocInfo.intelDSP_VirtMachCodeSegAddr = reader.ReadUInt32(); // 0x04  4 byte VirtMachCodeSegAddr      
                tocInfo.intelDSP_VirtMachCodeSegLeng = reader.ReadUInt32(); // 0x08  4 byte VirtMachCodeSegLeng         
                tocInfo.intelDSP_TextBackupSegAddr = reader.ReadUInt32();   // 0x0C  4 byte TextBackupSegAddr           
                tocInfo.intelDSP_TextBackupSegLeng = reader.ReadUInt32();   //0x10   4 byte ulTextBackupSegLeng	    
                tocInfo.intelDSP_FuncSymTabAddr = reader.ReadUInt32();      // 0x14  4 byte FuncSymTabAddr              
                tocInfo.intelDSP_FuncSymTabLeng = reader.ReadUInt32();      // 0x18  4 byte FuncSymTabLeng              
                tocInfo.intelDSP_VarSymTabAddr = reader.ReadUInt32();       // 0x1C  4 byte VarSymTabAddr               
                tocInfo.intelDSP_VarSymTabLeng = reader.ReadUInt32();       // 0x20  4 byte VarSymTabLeng               
                tocInfo.intelDSP_AutoFuncSymTabAddr = reader.ReadUInt32();  //  0x24  4 byte AutoFuncSymTabAddr         
                tocInfo.intelDSP_AutoFuncSymTabLeng = reader.ReadUInt32();  // 0x28  4 byte AutoFuncSymTabLeng          
                tocInfo.intelDSP_LastAddr = reader.ReadUInt32();            // 0x2C  4 byte LastAddr                    
                
                reader.Close();

                // Same folder and name as the image with the extension replaced: out\app.img gives
                // out\app.pdb.
                string tocInfoPath = Path.ChangeExtension(_imagePath, ".pdb");

                // FileMode.Create overwrites any earlier .pdb. The intelDSP_ getters return the
                // swapped fields unchanged, so image bytes 01 02 03 04 become 02 01 04 03 in the
                // .pdb, word by word.
                System.IO.BinaryWriter writer = new BinaryWriter(File.Open(tocInfoPath, FileMode.Create));

                //Offset Size   Member
                writer.Write(tocInfo.intelDSP_CompilationDone);     //0x00  4 byte CompilationDone             
                writer.Write(tocInfo.intelDSP_VirtMachCodeSegAddr); // 0x04  4 byte VirtMachCodeSegAddr      
                writer.Write(tocInfo.intelDSP_VirtMachCodeSegLeng); // 0x08  4 byte VirtMachCodeSegLeng         
                writer.Write(tocInfo.intelDSP_TextBackupSegAddr);   // 0x0C  4 byte TextBackupSegAddr           
                writer.Write(tocInfo.intelDSP_TextBackupSegLeng);   //0x10   4 byte ulTextBackupSegLeng	    
                writer.Write(tocInfo.intelDSP_FuncSymTabAddr);      // 0x14  4 byte FuncSymTabAddr              
                writer.Write(tocInfo.intelDSP_FuncSymTabLeng);      // 0x18  4 byte FuncSymTabLeng              
                writer.Write(tocInfo.intelDSP_VarSymTabAddr);       // 0x1C  4 byte VarSymTabAddr               
                writer.Write(tocInfo.intelDSP_VarSymTabLeng);       // 0x20  4 byte VarSymTabLeng               
                writer.Write(tocInfo.intelDSP_AutoFuncSymTabAddr);  // 0x24  4 byte AutoFuncSymTabAddr                
                writer.Write(tocInfo.intelDSP_AutoFuncSymTabLeng);  // 0x28  4 byte AutoFuncSymTabLeng          
                writer.Write(tocInfo.intelDSP_LastAddr);            // 0x2C  4 byte LastAddr                    

                writer.Close();
            }
            catch (Exception ex)
            {
                // A failure is sent as an error, followed by the exception text as Info.
                NotifayCallback(ResponseType.Error, LibraryErrorDescriptions.FailCreatePdb);
                NotifayCallback(ResponseType.Info, ex.ToString());
            }

        }

        /// <summary>
        /// Puts the compiled image at the requested path and copies the status file into the same
        /// folder. It returns false after reporting any failure, which stops StoreDebugInformation
        /// from running.
        /// </summary>
        private bool MoveImage()
        {
            try
            {
                // If image folder not exists then create it.
                string path = Path.GetDirectoryName(_imagePath);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    System.Threading.Thread.Sleep(100);
                }

                if (File.Exists(_imagePath))
                {
                    File.Delete(_imagePath);
                    System.Threading.Thread.Sleep(100);
                }

                //Copy the compiled file to the location.
                File.Copy(Path.Combine(_settings.CompilerFolder, "CompileCode.img"), _imagePath, true);

                //Copy the status file to the location, unless it already is that file.
                string imageFolder = Path.GetDirectoryName(_imagePath);
                // Both paths are made absolute so that relative forms compare correctly, and the
                // comparison ignores case, as Windows file names do.
                string statusPath = Path.GetFullPath(Path.Combine(_settings.CompilerFolder, "CompileStat.txt"));
                string targetStatusPath = Path.GetFullPath(Path.Combine(imageFolder, "CompileStat.txt"));
                if (string.Compare(statusPath, targetStatusPath, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    File.Copy(statusPath, targetStatusPath, true);
                }

                return true;
            }
            catch (Exception ex)
            {
                // The failure is reported with the FailCreatePdb text and the exception text.
                NotifayCallback(ResponseType.Error, LibraryErrorDescriptions.FailCreatePdb);
                NotifayCallback(ResponseType.Info, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Removes the ASCII copy and its .pre sibling next to the source, for example
        /// motion_ascii.prg and motion_ascii.pre. The name is rebuilt from ProgramPath with the
        /// same BuildAsciiPath rule used when the copy was made. Failures are sent only as Info.
        /// </summary>
        private void Cleanup()
        {
            try
            {
                //generate full path for dsp_machine
                string fullPath = Path.GetFullPath(_settings.ProgramPath);

                string sampleAscii = BuildAsciiPath(fullPath);

                // delete ascii file
                if (File.Exists(sampleAscii))
                {
                    File.Delete(sampleAscii);
                }

                string pre = Path.ChangeExtension(sampleAscii, ".pre");
                if (File.Exists(pre))
                {
                    File.Delete(pre);
                }
            }
            catch (Exception ex)
            {
                NotifayCallback(ResponseType.Info, ex.ToString());
            }
        }

        /// <summary>
        /// Wraps a type and a text into a response stamped with the compilation's Num and Tag.
        /// </summary>
        private void NotifayCallback(ResponseType type, string message)
        {
            CompileResponse response = new CompileResponse(_settings.Num) { Response = type, Message = message, Tag = _settings.Tag };
            NotifayCallback(response);
        }

        /// <summary>
        /// Info is the only type filtered: it reaches the callback only when Verbose is set, while
        /// every other type, Progress and Finish included, is always passed on. Responses passed in
        /// directly keep whatever Tag they were built with.
        /// </summary>
        private void NotifayCallback(CompileResponse ret)
        {
            if (ret.Response == ResponseType.Info)
            {
                if (_settings.Verbose)
                {
                    _callback.Invoke(ret);
                }
            }
            else
            {
                _callback.Invoke(ret);
            }
        }

    }
}
