using System.IO;
using DraleLix.Drive.EASComponents.DriveCompiler;

namespace SyreLio.DriveProgramming.Model
{
    /// <summary>
    /// What the header of a compiled drive program image tells: for now the last address the
    /// program uses, which is its size on the drive. The header is the compiler's 48-byte table
    /// (<see cref="DriveCompiler.TOC"/>), read the way the compiler reads it.
    /// </summary>
    public class ProgramImageInfo
    {
        private const int LastAddrOffset = 0x2C;

        public uint LastAddr { get; private set; }

        /// <summary>
        /// Reads the image's header. A missing or too short image gives an all-zero info.
        /// </summary>
        public static ProgramImageInfo Load(string imagePath)
        {
            ProgramImageInfo info = new ProgramImageInfo();
            if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath))
                return info;

            using (BinaryReader reader = new BinaryReader(File.OpenRead(imagePath)))
            {
                if (reader.BaseStream.Length < LastAddrOffset + 4)
                    return info;
                reader.BaseStream.Seek(LastAddrOffset, SeekOrigin.Begin);
                DriveCompiler.TOC toc = new DriveCompiler.TOC();
                toc.intelDSP_LastAddr = reader.ReadUInt32();
                info.LastAddr = toc.LastAddr;
            }
            return info;
        }
    }
}
