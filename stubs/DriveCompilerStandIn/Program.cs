// Stand-in for the drive compiler (DamaCompiler.exe; 095 writes ConvSyn.exe from the same bytes):
// called as 095's DriveCompiler calls it, "<ASCII copy of the program>" "<compiler folder>\" [mode],
// it compiles the program and writes CompileStat.txt and, when the program compiles,
// CompileCode.img into the compiler folder. Every line of CompileStat.txt and every byte of the
// image is computed from the program text; a line that can't be read gives an error line.
// Usage: DriveCompilerStandIn.exe program [compiler folder] [Debug|Release]
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DriveCompilerStandIn
{
    public static class Program
    {
        public const string StatusFile = "CompileStat.txt";
        public const string ImageFile = "CompileCode.img";

        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: DriveCompilerStandIn.exe program [compiler folder] [Debug|Release]");
                return 2;
            }

            string folder = args.Length > 1 ? args[1].TrimEnd('\\', '/') : string.Empty;
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                folder = Directory.GetCurrentDirectory();
            }
            bool release = args.Length > 2 && string.Equals(args[2], "Release", StringComparison.OrdinalIgnoreCase);

            string imagePath = Path.Combine(folder, ImageFile);
            if (File.Exists(imagePath))
            {
                File.Delete(imagePath);
            }

            var status = new List<string>();
            byte[] source = null;
            string[] lines = null;
            try
            {
                source = File.ReadAllBytes(args[0]);
                lines = Encoding.ASCII.GetString(source).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            }
            catch (Exception ex)
            {
                status.Add(string.Format("Error 0 {0} Cannot read the program '{1}': {2}", (int)ErrorCode.File, args[0], ex.Message));
            }

            if (lines != null)
            {
                var compiler = new Compiler();
                compiler.Compile(lines);
                foreach (CompileError error in compiler.Errors)
                {
                    status.Add(string.Format("Error {0} {1} {2}", error.Line, (int)error.Code, error.Message));
                }
                if (compiler.Errors.Count == 0)
                {
                    byte[] image = ImageWriter.Write(compiler, source, !release);
                    File.WriteAllBytes(imagePath, image);
                    status.Add(string.Format("Compilation Pass, {0} lines, image size 0x{1:X4}", compiler.CodeLines, image.Length));
                }
            }

            bool failed = status.Count > 0 && !status[status.Count - 1].StartsWith("Compilation Pass", StringComparison.Ordinal);
            if (failed)
            {
                status.Add(string.Format("Compilation Fail, {0} error(s)", status.Count));
            }
            File.WriteAllText(Path.Combine(folder, StatusFile), string.Join("\r\n", status) + "\r\n", Encoding.ASCII);
            return failed ? 1 : 0;
        }
    }
}
