// Stand-in for the drive compiler: lays out the compiled image as the program's readers parse it
// (095 DriveCompiler's TOC and .pdb, its checksum and download readers, 023's image parser).
// 16-bit words are stored high byte first; a 32-bit value is its low word, then its high word.
// 0x00 table of contents, twelve 32-bit values:
//      section size of the checksum (here the whole image), code address and length, text backup
//      (the program source) address and length, function table, global variable table and local
//      variable table address and length, and the image length (the program size).
// 0x30 code, then the source, then the three tables; every part has an even length.
// Function table: per routine its name, entry, end (first address past it), line count, then per
// line the zero-based source line and the code address where it starts.
// Variable tables: per variable its name, context (0 global, else the number of its routine),
// array length (0 for a scalar), data address (a local's offset from the base pointer) and type
// (0 integer, 1 float). A name is its length in bytes, then its ASCII bytes padded to an even count.
using System.Collections.Generic;
using System.Text;

namespace DriveCompilerStandIn
{
    public static class ImageWriter
    {
        private const int TocLength = 48;

        /// <summary>Without debug information the three tables are empty.</summary>
        public static byte[] Write(Compiler compiler, byte[] source, bool debug)
        {
            var image = new List<byte>(new byte[TocLength]);
            var toc = new uint[12];

            toc[1] = (uint)image.Count;
            foreach (ushort word in compiler.Code)
                AddWord(image, word);
            toc[2] = (uint)image.Count - toc[1];

            toc[3] = (uint)image.Count;
            image.AddRange(source);
            if (image.Count % 2 != 0)
                image.Add(0);
            toc[4] = (uint)image.Count - toc[3];

            toc[5] = (uint)image.Count;
            if (debug)
            {
                foreach (Routine routine in compiler.Routines)
                {
                    AddName(image, routine.Name);
                    AddWord(image, routine.Entry);
                    AddWord(image, routine.End);
                    AddWord(image, routine.Lines.Count);
                    foreach (KeyValuePair<int, int> line in routine.Lines)
                    {
                        AddWord(image, line.Key);
                        AddWord(image, line.Value);
                    }
                }
            }
            toc[6] = (uint)image.Count - toc[5];

            toc[7] = (uint)image.Count;
            if (debug)
                AddVariables(image, compiler.Globals);
            toc[8] = (uint)image.Count - toc[7];

            toc[9] = (uint)image.Count;
            if (debug)
                AddVariables(image, compiler.Locals);
            toc[10] = (uint)image.Count - toc[9];

            toc[11] = (uint)image.Count;
            toc[0] = (uint)image.Count;

            byte[] result = image.ToArray();
            for (int i = 0; i < toc.Length; i++)
            {
                SetWord(result, i * 4, (int)(toc[i] & 0xFFFF));
                SetWord(result, i * 4 + 2, (int)(toc[i] >> 16));
            }
            return result;
        }

        private static void AddVariables(List<byte> image, List<Variable> variables)
        {
            foreach (Variable variable in variables)
            {
                AddName(image, variable.Name);
                AddWord(image, variable.Context);
                AddWord(image, variable.ArrLen);
                AddWord(image, variable.DataAdr);
                AddWord(image, variable.Type);
            }
        }

        private static void AddName(List<byte> image, string name)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(name);
            AddWord(image, bytes.Length);
            image.AddRange(bytes);
            if (bytes.Length % 2 != 0)
                image.Add(0);
        }

        private static void AddWord(List<byte> image, int word)
        {
            image.Add((byte)(word >> 8));
            image.Add((byte)word);
        }

        private static void SetWord(byte[] image, int offset, int word)
        {
            image[offset] = (byte)(word >> 8);
            image[offset + 1] = (byte)word;
        }
    }
}
