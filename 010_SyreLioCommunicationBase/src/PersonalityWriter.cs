/*
 * Turns a raw personality image, laid out by the start and length fields of an NG_TOC, into a
 * project file on disk. The file is either an XML document or a tagged HPD text file, chosen by
 * the extension assigned to Path. The caller builds the writer with the NG_TOC, assigns Path,
 * passes the image through SetWriterData and then calls WritePersonality; without a recognised
 * extension or data nothing is written. For XML, a bitmap block decides for each block whether its
 * bytes are copied as text or unpacked from an embedded zip. After a successful XML write, the
 * Flags.h, MenemTab.h, OpCod.h and Sys_Funcs.h elements are written out as headers next to copies
 * of the dspcompiler support files, and the static UpdateCompilerFiles does the same from any XML
 * personality into a folder the caller chooses.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml;
using DraleLix.Drive.EASComponents;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

using Common.Logging;

namespace SyreLio.Communication.Base
{
    /// <summary>
    /// Helper class to write personality project into project file.
    /// </summary>
    public class PersonalityWriter
    {
        /// <summary>
        /// Shared logger, used only by the completion check at the end of WriteXMLPersonality.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(PersonalityWriter));

        /// <summary>
        /// Format of the personality project file.
        /// </summary>
        private PERSONALITY_FORMAT _format = PERSONALITY_FORMAT.NOT_DEFINED;

        private string _path;
        /// <summary>
        /// Path to the personality project file.
        /// </summary>
        public string Path
        {
            get { return _path; }
            set
            {
                _path = value;
                // Matching is exact and case-sensitive, so only all-lower or all-upper spellings
                // are recognised. A name ending in .Xml, or a path with any other extension,
                // leaves whatever format an earlier assignment set.
                string extension = System.IO.Path.GetExtension(_path);
                if (extension == ".xml" || extension == ".XML")
                    _format = PERSONALITY_FORMAT.XML;
                if (extension == ".hpd" || extension == ".HPD")
                    _format = PERSONALITY_FORMAT.HPD;
            }
        }

        /// <summary>
        /// Raw personality image. Index 0 corresponds to the NG_TOC's startOFtext1, because every
        /// read subtracts that start before indexing. It must be set before WritePersonality, which
        /// returns false while it is null.
        /// </summary>
        private byte[] _data;

        /// <summary>
        /// Original personality data.
        /// </summary>
        /// <param name="data"></param>
        public void SetWriterData(byte[] data)
        {
            // The array is kept by reference, so changes the caller makes before writing show up
            // in the output.
            _data = data;
        }

        /// <summary>
        /// Block start addresses and lengths. A length of 0 or 0xFFFF marks a block as absent, and
        /// that block is written empty in both formats.
        /// </summary>
        private NG_TOC _toc;

        /// <summary>
        /// Helper class to write personality project into project file.
        /// </summary>
        /// <param name="toc"></param>
        public PersonalityWriter(NG_TOC toc)
        {
            _toc = toc;
            // The format only becomes usable once Path is assigned a recognised extension.
            _format = PERSONALITY_FORMAT.NOT_DEFINED;
        }

        /// <summary>
        /// Writing personality regarding to selected format.
        /// </summary>
        /// <param name="ver"></param>
        public bool WritePersonality(string ver)
        {
            // Both preconditions are checked before any file is created, so a false result here
            // means nothing on disk changed.
            if (_format == PERSONALITY_FORMAT.NOT_DEFINED || _data == null)
                return false;
            if (_format == PERSONALITY_FORMAT.XML)
            {
                // The compiler headers are refreshed from the file just written, so the update
                // runs only after WriteXMLPersonality reports that the file exists; otherwise the
                // method returns false and the headers are left alone.
                if (WriteXMLPersonality(ver)) this.UpdateCompilerFiles();
                else return false;
            }
            else if (_format == PERSONALITY_FORMAT.HPD)
                WriteHPDPersonality(ver);

            return true;
        }

        /// <summary>
        /// Reads an XML personality as produced by WriteXMLPersonality and writes its four header
        /// element texts into compilerDirectotry, then copies the other compiler support files
        /// there. It returns quietly when ROOT or ROOT/version is missing, or when no non-empty
        /// dspcompiler folder is found.
        /// </summary>
        public static void UpdateCompilerFiles(string personality, string compilerDirectotry)
        {
            XmlTextReader textReader = new XmlTextReader(File.OpenRead(personality));
            // Clearing the resolver stops the reader from fetching external entities or DTDs while
            // the document loads.
            textReader.XmlResolver = null;
            var xml = new XmlDocument();
            xml.Load(textReader);
            textReader.Close();

            // A bare name selects a child of the document node, so the document element itself
            // must be named ROOT.
            var root = xml.SelectSingleNode("ROOT");
            if (root == null)
                return;

            // The version element only gates the update here; its text is not used.
            var versionNode = root.SelectSingleNode("version");
            if (versionNode == null)
                return;

            // The primary source of support files is LocalApplicationData\SyreLio\Application
            // Studio\dspcompiler\.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (path == null)
                return;

            var appData = string.Empty;
            var di = new DirectoryInfo(path);
            if (di != null)
            {
                // The trailing separator lets the later Combine with dspcompiler\ produce
                // ...\Application Studio\dspcompiler\.
                appData = System.IO.Path.Combine(di.FullName, "SyreLio\\Application Studio\\");
            }

            if (string.IsNullOrEmpty(appData))
                return;

            var compilerPath = System.IO.Path.Combine(appData, "dspcompiler\\");
            // A missing or empty folder triggers the fallback to a dspcompiler folder beside the
            // executing assembly.
            if (compilerPath == string.Empty || !Directory.Exists(compilerPath) || !Directory.EnumerateFiles(compilerPath).Any())
            {
                //lets try to get it from assembly
                appData = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                if (string.IsNullOrEmpty(appData))
                    return;

                compilerPath = System.IO.Path.Combine(appData, "dspcompiler\\");
                // If the folder beside the assembly is also missing or empty, nothing is written
                // at all, not even the headers.
                if (compilerPath == string.Empty || !Directory.Exists(compilerPath) || !Directory.EnumerateFiles(compilerPath).Any())
                    return;
            }

            // The target directory is used as given and not created here, so the File.Open calls
            // below throw if it does not exist.
            var writeDir = compilerDirectotry;

            // The file list is captured once. It drives both the attribute reset below and the
            // copy loop at the end.
            var files = Directory.GetFiles(compilerPath);
            int i;
            for (i = 0; i < files.Length; i++)
                File.SetAttributes(files[i], FileAttributes.Normal); // make file read/writeable

            //Flags.h
            XmlNode flagsNode = root.SelectSingleNode("Flags.h");
            FileStream fs = null;
            // FileMode.Create truncates any existing file, so each header is fully replaced by the
            // element's text. The element is looked up by its element name; WriteXMLPersonality
            // always writes it, though it may be empty.
            fs = File.Open(System.IO.Path.Combine(writeDir, "Flags.h"), FileMode.Create, FileAccess.ReadWrite);
            if (fs == null)
                return;

            // Each char is narrowed to its low byte, which reverses the (char) cast used when the
            // text was read from the image. For example, 'A' (65) becomes byte 65, while U+0141
            // keeps only 0x41.
            var content = flagsNode.InnerText.ToCharArray();
            byte[] buffer = new byte[content.Length];
            for (i = 0; i < content.Length; i++)
                buffer[i] = (byte)content[i];

            // The whole buffer goes out in one call and the stream is closed before fs is reused
            // for the next header.
            fs.Write(buffer, 0, buffer.Length);
            fs.Flush();
            fs.Close();

            //MenemTab.h
            XmlNode menemTabNode = root.SelectSingleNode("MenemTab.h");
            // Same steps as Flags.h, into MenemTab.h.
            fs = File.Open(System.IO.Path.Combine(writeDir, "MenemTab.h"), FileMode.Create, FileAccess.ReadWrite);
            if (fs == null)
                return;

            content = menemTabNode.InnerText.ToCharArray();
            buffer = new byte[content.Length];
            for (i = 0; i < content.Length; i++)
                buffer[i] = (byte)content[i];

            fs.Write(buffer, 0, buffer.Length);
            fs.Flush();
            fs.Close();

            //OpCod.h
            XmlNode opCodNode = root.SelectSingleNode("OpCod.h");
            // Same steps, into OpCod.h.
            fs = File.Open(System.IO.Path.Combine(writeDir, "OpCod.h"), FileMode.Create, FileAccess.ReadWrite);
            if (fs == null)
                return;

            content = opCodNode.InnerText.ToCharArray();
            buffer = new byte[content.Length];
            for (i = 0; i < content.Length; i++)
                buffer[i] = (byte)content[i];

            fs.Write(buffer, 0, buffer.Length);
            fs.Flush();
            fs.Close();

            //Sys_Funcs.h
            XmlNode sysFuncsNode = root.SelectSingleNode("Sys_Funcs.h");
            // Same steps, into Sys_Funcs.h, the last of the four headers.
            fs = File.Open(System.IO.Path.Combine(writeDir, "Sys_Funcs.h"), FileMode.Create, FileAccess.ReadWrite);
            if (fs == null)
                return;

            content = sysFuncsNode.InnerText.ToCharArray();
            buffer = new byte[content.Length];
            for (i = 0; i < content.Length; i++)
                buffer[i] = (byte)content[i];

            fs.Write(buffer, 0, buffer.Length);
            fs.Flush();
            fs.Close();

            // Copies each support file into the target, overwriting, except .h files already
            // there, so the four headers just written are not replaced by the folder's copies. A
            // non-header file already present is first set to Normal so that a read-only copy can
            // be overwritten. A failure on one file is swallowed and the loop continues.
            for (i = 0; i < files.Length; i++)
            {
                try
                {
                    if (File.Exists(System.IO.Path.Combine(writeDir, System.IO.Path.GetFileName(files[i]))))
                    {
                        // The extension test is case-sensitive, so only a lower-case .h is
                        // skipped.
                        if (System.IO.Path.GetExtension(System.IO.Path.Combine(writeDir, System.IO.Path.GetFileName(files[i]))) == ".h")
                            continue;
                        File.SetAttributes(System.IO.Path.Combine(writeDir, System.IO.Path.GetFileName(files[i])), FileAttributes.Normal);
                    }
                    File.Copy(files[i], System.IO.Path.Combine(writeDir, System.IO.Path.GetFileName(files[i])), true);
                }
                catch { }
            }

        }

        /// <summary>
        /// Instance variant of the update. It reads the file at Path and writes into a folder named
        /// after that file without its extension inside the Application Studio directory. For
        /// example, a Path of D:\proj\Alpha.xml targets ...\SyreLio\Application Studio\Alpha\.
        /// </summary>
        private void UpdateCompilerFiles()
        {
            // Loads the file WriteXMLPersonality has just closed. Any I/O or XML error here
            // propagates to the caller of WritePersonality.
            XmlTextReader textReader = new XmlTextReader(File.OpenRead(Path));
            textReader.XmlResolver = null;
            var xml = new XmlDocument();
            xml.Load(textReader);
            textReader.Close();

            var root = xml.SelectSingleNode("ROOT");
            if (root == null)
                return;

            // Same ROOT/version gate as the static method; a file written by WriteXMLPersonality
            // always has both.
            var versionNode = root.SelectSingleNode("version");
            if (versionNode == null)
                return;

            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (path == null)
                return;

            var appData = string.Empty;
            var di = new DirectoryInfo(path);
            if (di != null)
            {
                appData = System.IO.Path.Combine(di.FullName, "SyreLio\\Application Studio\\");
            }

            // Unlike the static method there is no fallback beside the assembly, and a missing
            // Application Studio directory ends the update.
            if (appData == string.Empty || !Directory.Exists(appData))
            {
                return;
            }

            var personalityName = System.IO.Path.GetFileNameWithoutExtension(Path);
            var compilerPath = System.IO.Path.Combine(appData, personalityName);
            try
            {
                // Creation errors are swallowed. If the folder still does not exist, the first
                // header File.Open below throws.
                Directory.CreateDirectory(compilerPath);
            }
            catch { }

            // The support files are always taken from the dspcompiler folder under
            // LocalApplicationData; without that folder nothing is written, as in the static
            // version.
            if (!Directory.Exists(System.IO.Path.Combine(appData, "dspcompiler")))
                return;
            // Captured before the headers are written; the same list drives the attribute reset
            // and the final copy.
            var files = Directory.GetFiles(System.IO.Path.Combine(appData, "dspcompiler"));
            int i;
            for (i = 0; i < files.Length; i++)
                File.SetAttributes(files[i], FileAttributes.Normal); // make file read/writeable

            //Flags.h
            XmlNode flagsNode = root.SelectSingleNode("Flags.h");
            FileStream fs = null;
            // Header writing matches the static method: truncate, narrow each char to a byte,
            // write, flush, close.
            fs = File.Open(System.IO.Path.Combine(compilerPath, "Flags.h"), FileMode.Create, FileAccess.ReadWrite);
            if (fs == null)
                return;

            var content = flagsNode.InnerText.ToCharArray();
            byte[] buffer = new byte[content.Length];
            for (i = 0; i < content.Length; i++)
                buffer[i] = (byte)content[i];

            fs.Write(buffer, 0, buffer.Length);
            fs.Flush();
            fs.Close();

            //MenemTab.h
            XmlNode menemTabNode = root.SelectSingleNode("MenemTab.h");
            // Same steps, into MenemTab.h in the personality folder.
            fs = File.Open(System.IO.Path.Combine(compilerPath, "MenemTab.h"), FileMode.Create, FileAccess.ReadWrite);
            if (fs == null)
                return;

            content = menemTabNode.InnerText.ToCharArray();
            buffer = new byte[content.Length];
            for (i = 0; i < content.Length; i++)
                buffer[i] = (byte)content[i];

            fs.Write(buffer, 0, buffer.Length);
            fs.Flush();
            fs.Close();

            //OpCod.h
            XmlNode opCodNode = root.SelectSingleNode("OpCod.h");
            // Same steps, into OpCod.h.
            fs = File.Open(System.IO.Path.Combine(compilerPath, "OpCod.h"), FileMode.Create, FileAccess.ReadWrite);
            if (fs == null)
                return;

            content = opCodNode.InnerText.ToCharArray();
            buffer = new byte[content.Length];
            for (i = 0; i < content.Length; i++)
                buffer[i] = (byte)content[i];

            fs.Write(buffer, 0, buffer.Length);
            fs.Flush();
            fs.Close();

            //Sys_Funcs.h
            XmlNode sysFuncsNode = root.SelectSingleNode("Sys_Funcs.h");
            // Same steps, into Sys_Funcs.h.
            fs = File.Open(System.IO.Path.Combine(compilerPath, "Sys_Funcs.h"), FileMode.Create, FileAccess.ReadWrite);
            if (fs == null)
                return;

            content = sysFuncsNode.InnerText.ToCharArray();
            buffer = new byte[content.Length];
            for (i = 0; i < content.Length; i++)
                buffer[i] = (byte)content[i];

            fs.Write(buffer, 0, buffer.Length);
            fs.Flush();
            fs.Close();

            // The final copy keeps the freshly written headers. Existing .h targets are skipped,
            // other existing targets are made writable and overwritten, and per-file errors are
            // ignored.
            for (i = 0; i < files.Length; i++)
            {
                try
                {
                    if (File.Exists(System.IO.Path.Combine(compilerPath, System.IO.Path.GetFileName(files[i]))))
                    {
                        if (System.IO.Path.GetExtension(System.IO.Path.Combine(compilerPath, System.IO.Path.GetFileName(files[i]))) == ".h")
                            continue;
                        File.SetAttributes(System.IO.Path.Combine(compilerPath, System.IO.Path.GetFileName(files[i])), FileAttributes.Normal);
                    }
                    File.Copy(files[i], System.IO.Path.Combine(compilerPath, System.IO.Path.GetFileName(files[i])), true);
                }
                catch { }
            }
        }

        /// <summary>
        /// Builds the XML project from _data as a version element followed by 25 block elements (15
        /// text, then 10 binary), each with a Name attribute. It then waits briefly for the file to
        /// appear and returns false only when the file is still missing; exceptions from reading or
        /// writing propagate.
        /// </summary>
        private bool WriteXMLPersonality(string ver)
        {
            byte[] fileData;
            // Binary5 holds the storage bitmap, with one bit per block in the order written below
            // (bit 0 version.h through bit 24 Binary10). A set bit means the block is plain text,
            // and a clear bit means it is a zip archive to unpack.
            if (_toc.lenBinar5 != 0 && _toc.lenBinar5 != 0xFFFF)
            {
                fileData = UploadMemoryPart(_toc.startBinar5 - _toc.startOFtext1, _toc.lenBinar5);
            }
            else
            {
                // Without a Binary5 block, four 0xFF bytes set all 32 bits, so every block is
                // copied as plain text.
                fileData = new byte[4];
                for (var x = 0; x < fileData.Length; x++)
                    fileData[x] = 0xFF;
            }
            // BitArray numbers bits from the least significant bit of the first byte. A first byte
            // of 0xFE gives bit 0 false, so version.h is unzipped, and bits 1 to 7 true; the
            // second byte covers bits 8 to 15. Get throws for an index past the bitmap's length,
            // so reading bit 24 needs at least four bytes.
            BitArray containsInZip = new BitArray(fileData);

            // Creates or truncates the file at Path.
            XmlTextWriter xtw = new XmlTextWriter(Path, System.Text.Encoding.Default);
            xtw.Formatting = Formatting.Indented;

            xtw.WriteStartDocument();
            string str = string.Empty;

            xtw.WriteStartElement("ROOT");
            xtw.WriteElementString("version", ver); //write milestone version

            byte[] bufer;

            // Block 1 is the reference point, so its offset is always 0; every other block is
            // addressed relative to startOFtext1.
            if (_toc.lenOFtext1 != 0 && _toc.lenOFtext1 != 0xFFFF)//version
            {
                if (containsInZip.Get(0))
                    str = UploadMemoryPartToString(_toc.startOFtext1 - _toc.startOFtext1,
                                                   (UInt32)_toc.lenOFtext1);
                else
                {
                    bufer = UploadMemoryPart(_toc.startOFtext1 - _toc.startOFtext1, (UInt32)_toc.lenOFtext1);
                    // Zipped blocks go through a temporary Content.zip in Path's folder. If
                    // extraction fails, str stays empty and an empty element is written.
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            xtw.WriteStartElement("version.h");
            xtw.WriteAttributeString("Name", "version.h");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            // str is reset before each block so that an absent block yields an empty element
            // instead of the previous block's text.
            str = string.Empty;
            if (_toc.lenOFtext2 != 0 && _toc.lenOFtext2 != 0xFFFF)
            {
                if (containsInZip.Get(1))
                    str = UploadMemoryPartToString(_toc.startOFtext2 - _toc.startOFtext1,
                                                   (UInt32)_toc.lenOFtext2);
                else
                {
                    bufer = UploadMemoryPart(_toc.startOFtext2 - _toc.startOFtext1, (UInt32)_toc.lenOFtext2);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            xtw.WriteStartElement("MenemTab.h");
            // The Name attribute carries the DspCompiler\ prefix, but UpdateCompilerFiles finds
            // the element by its element name, MenemTab.h.
            xtw.WriteAttributeString("Name", "DspCompiler\\MenemTab.h");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = string.Empty;
            if (_toc.lenOFtext3 != 0 && _toc.lenOFtext3 != 0xFFFF)
            {
                if (containsInZip.Get(2))
                    str = UploadMemoryPartToString(_toc.startOFtext3 - _toc.startOFtext1,
                                                   (UInt32)_toc.lenOFtext3);
                else
                {
                    bufer = UploadMemoryPart(_toc.startOFtext3 - _toc.startOFtext1, (UInt32)_toc.lenOFtext3);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            xtw.WriteStartElement("OpCod.h");
            xtw.WriteAttributeString("Name", "DspCompiler\\OpCod.h");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = string.Empty;
            if (_toc.lenOFtext4 != 0 && _toc.lenOFtext4 != 0xFFFF)
            {
                if (containsInZip.Get(3))
                    str = UploadMemoryPartToString(_toc.startOFtext4 - _toc.startOFtext1,
                                                   (UInt32)_toc.lenOFtext4);
                else
                {
                    bufer = UploadMemoryPart(_toc.startOFtext4 - _toc.startOFtext1, (UInt32)_toc.lenOFtext4);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            xtw.WriteStartElement("Sys_Funcs.h");
            xtw.WriteAttributeString("Name", "DspCompiler\\Sys_Funcs.h");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = string.Empty;
            if (_toc.lenOFtext5 != 0 && _toc.lenOFtext5 != 0xFFFF)
            {
                if (containsInZip.Get(4))
                    str = UploadMemoryPartToString(_toc.startOFtext5 - _toc.startOFtext1,
                                                   (UInt32)_toc.lenOFtext5);
                else
                {
                    bufer = UploadMemoryPart(_toc.startOFtext5 - _toc.startOFtext1, (UInt32)_toc.lenOFtext5);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            // Block 5 (bit 4) becomes the Flags.h element that UpdateCompilerFiles turns into the
            // Flags.h header.
            xtw.WriteStartElement("Flags.h");
            xtw.WriteAttributeString("Name", "DspCompiler\\Flags.h");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = string.Empty;
            if (_toc.lenOFtext6 != 0 && _toc.lenOFtext6 != 0xFFFF)
            {
                if (containsInZip.Get(5))
                    str = UploadMemoryPartToString(_toc.startOFtext6 - _toc.startOFtext1,
                                                   (UInt32)_toc.lenOFtext6);
                else
                {
                    bufer = UploadMemoryPart(_toc.startOFtext6 - _toc.startOFtext1, (UInt32)_toc.lenOFtext6);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            // Block 6 (bit 5) is written as Vectors.ini.
            xtw.WriteStartElement("Vectors.ini");
            xtw.WriteAttributeString("Name", "Vectors.ini");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = string.Empty;
            if (_toc.lenOFtext7 != 0 && _toc.lenOFtext7 != 0xFFFF)
            {
                if (containsInZip.Get(6))
                    str = UploadMemoryPartToString(_toc.startOFtext7 - _toc.startOFtext1,
                                                   (UInt32)_toc.lenOFtext7);
                else
                {
                    bufer = UploadMemoryPart(_toc.startOFtext7 - _toc.startOFtext1, (UInt32)_toc.lenOFtext7);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            // Block 7 (bit 6) is written as CompilerSetup.ini.
            xtw.WriteStartElement("CompilerSetup.ini");
            xtw.WriteAttributeString("Name", "DspCompiler\\CompilerSetup.ini");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = string.Empty;
            if (_toc.lenOFtext8 != 0 && _toc.lenOFtext8 != 0xFFFF)
            {
                if (containsInZip.Get(7))
                    str = UploadMemoryPartToString(_toc.startOFtext8 - _toc.startOFtext1,
                                                   (UInt32)_toc.lenOFtext8);
                else
                {
                    bufer = UploadMemoryPart(_toc.startOFtext8 - _toc.startOFtext1, (UInt32)_toc.lenOFtext8);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            // Block 8 (bit 7) is written as element Text_10 with Name "Text 10". Readers must use
            // these names, not the block number.
            xtw.WriteStartElement("Text_10");
            xtw.WriteAttributeString("Name", "Text 10");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = string.Empty;
            if (_toc.lenOFtext9 != 0 && _toc.lenOFtext9 != 0xFFFF)
            {
                if (containsInZip.Get(8))
                    str = UploadMemoryPartToString(_toc.startOFtext9 - _toc.startOFtext1,
                                                   (UInt32)_toc.lenOFtext9);
                else
                {
                    bufer = UploadMemoryPart(_toc.startOFtext9 - _toc.startOFtext1, (UInt32)_toc.lenOFtext9);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            // Blocks 9 to 15 use bits 8 to 14 and are named after their block number.
            xtw.WriteStartElement("Text9");
            xtw.WriteAttributeString("Name", "Text9");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = string.Empty;
            if (_toc.lenOFtext10 != 0 && _toc.lenOFtext10 != 0xFFFF)
            {
                if (containsInZip.Get(9))
                    str = UploadMemoryPartToString(_toc.startOFtext10 - _toc.startOFtext1,
                                                   (UInt32)_toc.lenOFtext10);
                else
                {
                    bufer = UploadMemoryPart(_toc.startOFtext10 - _toc.startOFtext1, (UInt32)_toc.lenOFtext10);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            xtw.WriteStartElement("Text10");
            xtw.WriteAttributeString("Name", "Text10");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = string.Empty;
            if (_toc.lenOFtext11 != 0 && _toc.lenOFtext11 != 0xFFFF)
            {
                if (containsInZip.Get(10))
                    str = UploadMemoryPartToString(_toc.startOFtext11 - _toc.startOFtext1,
                                                   _toc.lenOFtext11);
                else
                {
                    bufer = UploadMemoryPart(_toc.startOFtext11 - _toc.startOFtext1, _toc.lenOFtext11);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            xtw.WriteStartElement("Text11");
            xtw.WriteAttributeString("Name", "Text11");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = string.Empty;
            if (_toc.lenOFtext12 != 0 && _toc.lenOFtext12 != 0xFFFF)
            {
                if (containsInZip.Get(11))
                    str = UploadMemoryPartToString(_toc.startOFtext12 - _toc.startOFtext1,
                                                   _toc.lenOFtext12);
                else
                {
                    bufer = UploadMemoryPart(_toc.startOFtext12 - _toc.startOFtext1, _toc.lenOFtext12);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            xtw.WriteStartElement("Text12");
            xtw.WriteAttributeString("Name", "Text12");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = string.Empty;
            if (_toc.lenOFtext13 != 0 && _toc.lenOFtext13 != 0xFFFF)
            {
                if (containsInZip.Get(12))
                    str = UploadMemoryPartToString(_toc.startOFtext13 - _toc.startOFtext1,
                                                   _toc.lenOFtext13);
                else
                {
                    bufer = UploadMemoryPart(_toc.startOFtext13 - _toc.startOFtext1, _toc.lenOFtext13);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            xtw.WriteStartElement("Text13");
            xtw.WriteAttributeString("Name", "Text13");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = string.Empty;
            if (_toc.lenOFtext14 != 0 && _toc.lenOFtext14 != 0xFFFF)
            {
                if (containsInZip.Get(13))
                    str = UploadMemoryPartToString(_toc.startOFtext14 - _toc.startOFtext1,
                                                   _toc.lenOFtext14);
                else
                {
                    bufer = UploadMemoryPart(_toc.startOFtext14 - _toc.startOFtext1, _toc.lenOFtext14);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            xtw.WriteStartElement("Text14");
            xtw.WriteAttributeString("Name", "Text14");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = string.Empty;
            if (_toc.lenOFtext15 != 0 && _toc.lenOFtext15 != 0xFFFF)
            {
                if (containsInZip.Get(14))
                    str = UploadMemoryPartToString(_toc.startOFtext15 - _toc.startOFtext1,
                                                   _toc.lenOFtext15);
                else
                {
                    bufer = UploadMemoryPart(_toc.startOFtext15 - _toc.startOFtext1, _toc.lenOFtext15);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            xtw.WriteStartElement("Text15");
            xtw.WriteAttributeString("Name", "Text15");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = string.Empty;
            // Binary blocks use bits 15 to 24 and are still turned into strings one char per byte,
            // so any byte value from 0 to 255 ends up as a char in the XML text.
            if (_toc.lenBinar1 != 0 && _toc.lenBinar1 != 0xFFFF)
            {
                if (containsInZip.Get(15))
                    str = UploadMemoryPartToString(_toc.startBinar1 - _toc.startOFtext1,
                                                   _toc.lenBinar1);
                else
                {
                    bufer = UploadMemoryPart(_toc.startBinar1 - _toc.startOFtext1, _toc.lenBinar1);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            xtw.WriteStartElement("Binary_1");
            xtw.WriteAttributeString("Name", "Binary 1");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = string.Empty;
            if (_toc.lenBinar2 != 0 && _toc.lenBinar2 != 0xFFFF)
            {
                if (containsInZip.Get(16))
                    str = UploadMemoryPartToString(_toc.startBinar2 - _toc.startOFtext1,
                                                   _toc.lenBinar2);
                else
                {
                    bufer = UploadMemoryPart(_toc.startBinar2 - _toc.startOFtext1, _toc.lenBinar2);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            xtw.WriteStartElement("Binary_2");
            xtw.WriteAttributeString("Name", "Binary 2");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = string.Empty;
            if (_toc.lenBinar3 != 0 && _toc.lenBinar3 != 0xFFFF)
            {
                if (containsInZip.Get(17))
                    str = UploadMemoryPartToString(_toc.startBinar3 - _toc.startOFtext1,
                                                   _toc.lenBinar3);
                else
                {
                    bufer = UploadMemoryPart(_toc.startBinar3 - _toc.startOFtext1, _toc.lenBinar3);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            xtw.WriteStartElement("Binary_3");
            xtw.WriteAttributeString("Name", "Binary 3");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = string.Empty;
            if (_toc.lenBinar4 != 0 && _toc.lenBinar4 != 0xFFFF)
            {
                if (containsInZip.Get(18))
                    str = UploadMemoryPartToString(_toc.startBinar4 - _toc.startOFtext1,
                                                   _toc.lenBinar4);
                else
                {
                    bufer = UploadMemoryPart(_toc.startBinar4 - _toc.startOFtext1, _toc.lenBinar4);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            xtw.WriteStartElement("Binary_4");
            xtw.WriteAttributeString("Name", "Binary 4");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = "";
            if (_toc.lenBinar5 != 0 && _toc.lenBinar5 != 0xFFFF)
            {
                // This is the bitmap block read above; with bit 19 set it is copied as text like
                // the others.
                if (containsInZip.Get(19))
                    str = UploadMemoryPartToString(_toc.startBinar5 - _toc.startOFtext1,
                                                   _toc.lenBinar5);
                else
                {
                    bufer = UploadMemoryPart(_toc.startBinar5 - _toc.startOFtext1, _toc.lenBinar5);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }
            xtw.WriteStartElement("Binary5");
            xtw.WriteAttributeString("Name", "Binary5");
            // Non-empty Binary5 text gets the literal suffix UNZIPPED appended; empty text is
            // written as is.
            if (String.IsNullOrEmpty(str))
                xtw.WriteString(str);
            else
                xtw.WriteString(str + "UNZIPPED");
            xtw.WriteEndElement();

            str = "";
            if (_toc.lenBinar6 != 0 && _toc.lenBinar6 != 0xFFFF)
            {
                if (containsInZip.Get(20))
                    str = UploadMemoryPartToString(_toc.startBinar6 - _toc.startOFtext1,
                                                   _toc.lenBinar6);
                else
                {
                    bufer = UploadMemoryPart(_toc.startBinar6 - _toc.startOFtext1, _toc.lenBinar6);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }

            // Binary6 to Binary10 follow the usual pattern, using bits 20 to 24.
            xtw.WriteStartElement("Binary6");
            xtw.WriteAttributeString("Name", "Binary6");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = "";
            if (_toc.lenBinar7 != 0 && _toc.lenBinar7 != 0xFFFF)
            {
                if (containsInZip.Get(21))
                    str = UploadMemoryPartToString(_toc.startBinar7 - _toc.startOFtext1,
                                                   _toc.lenBinar7);
                else
                {
                    bufer = UploadMemoryPart(_toc.startBinar7 - _toc.startOFtext1, _toc.lenBinar7);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }

            }

            xtw.WriteStartElement("Binary7");
            xtw.WriteAttributeString("Name", "Binary7");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = "";
            if (_toc.lenBinar8 != 0 && _toc.lenBinar8 != 0xFFFF)
            {
                if (containsInZip.Get(22))
                    str = UploadMemoryPartToString(_toc.startBinar8 - _toc.startOFtext1,
                                                   _toc.lenBinar8);
                else
                {
                    bufer = UploadMemoryPart(_toc.startBinar8 - _toc.startOFtext1, _toc.lenBinar8);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }

            xtw.WriteStartElement("Binary8");
            xtw.WriteAttributeString("Name", "Binary8");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = "";
            if (_toc.lenBinar9 != 0 && _toc.lenBinar9 != 0xFFFF)
            {
                if (containsInZip.Get(23))
                    str = UploadMemoryPartToString(_toc.startBinar9 - _toc.startOFtext1,
                                                   _toc.lenBinar9);
                else
                {
                    bufer = UploadMemoryPart(_toc.startBinar9 - _toc.startOFtext1, _toc.lenBinar9);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }

            xtw.WriteStartElement("Binary9");
            xtw.WriteAttributeString("Name", "Binary9");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            str = "";
            if (_toc.lenBinar10 != 0 && _toc.lenBinar10 != 0xFFFF)
            {
                if (containsInZip.Get(24))
                    str = UploadMemoryPartToString(_toc.startBinar10 - _toc.startOFtext1,
                                                   _toc.lenBinar10);
                else
                {
                    bufer = UploadMemoryPart(_toc.startBinar10 - _toc.startOFtext1, _toc.lenBinar10);
                    ProceedZipContent(System.IO.Path.GetDirectoryName(Path), bufer, out str);
                }
            }

            xtw.WriteStartElement("Binary10");
            xtw.WriteAttributeString("Name", "Binary10");
            xtw.WriteString(str);
            xtw.WriteEndElement();

            // Closes ROOT and then the document. Close releases the file before the existence
            // check and before UpdateCompilerFiles reopens it.
            xtw.WriteEndElement();
            xtw.WriteEndDocument();
            xtw.Flush();
            xtw.Close();

            // Polls for the file up to three times, 50 ms apart, logging each miss. If the file is
            // there at once, count stays 0 and the method returns true; after three misses count
            // reaches 3, the error is logged and the method returns false.
            int count = 0;
            while (!File.Exists(Path))
            {
                if (count >= 3)
                    break;
                log.Error(count + ". Writing not finished yet " + Path);
                ++count;
                System.Threading.Thread.Sleep(50);
            }
            if (count >= 3)
            {
                log.Error("Writing has not been completed " + Path);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the archive bytes to dir\Content.zip, extracts its first file entry as text into
        /// result, and deletes the archive in both outcomes. It returns false if extraction threw,
        /// with result left empty.
        /// </summary>
        private bool ProceedZipContent(string dir, byte[] content, out string result)
        {
            result = string.Empty;
            string path = System.IO.Path.Combine(dir, "Content.zip");
            // OpenOrCreate does not truncate. Deleting the file at the end of each call is what
            // keeps a shorter archive from being followed by leftover bytes of an earlier one.
            var fs = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            fs.Write(content, 0, content.Length);
            fs.Flush();
            fs.Close();
            try
            {
                // Any exception from the zip library or the file steps lands in the catch below.
                ExtractToString(path, out result);
            }
            catch
            {
                File.Delete(path);
                return false;
            }

            File.Delete(path);
            return true;
        }

        /// <summary>
        /// Unpacks only the first file entry of the archive, skipping directory entries, to a file
        /// beside it. It reads that file back one char per byte and deletes it. An archive with no
        /// file entry leaves content empty.
        /// </summary>
        private void ExtractToString(string path, out string content)
        {
            content = string.Empty;
            ZipInputStream zis = new ZipInputStream(File.OpenRead(path));

            ZipEntry entry;
            while ((entry = zis.GetNextEntry()) != null)
            {
                // GetNextEntry positions the stream at the entry's data, so breaking here leaves
                // zis ready to copy that entry.
                if (entry.IsFile)
                    break;
            }
            if (entry == null)
                return;

            var directory = System.IO.Path.GetDirectoryName(path);
            // Only the entry's file name is kept, so folder parts inside the archive are dropped
            // and the output lands in the archive's own directory.
            var p = System.IO.Path.Combine(directory, System.IO.Path.GetFileName(entry.Name));

            FileStream streamWriter;
            var fi = new FileInfo(p);
            try
            {
                //Create the file if it does not exist
                if (!fi.Exists)

                    streamWriter = fi.Create();
                else
                    streamWriter = fi.OpenWrite();
            }
            catch (Exception e)
            {
                // A create or open failure ends extraction with content still empty.
                return;
            }

            //Read the entry from zip and write it to the extracted file
            byte[] buff = new byte[4096];
            // Copies the decompressed entry through a 4 KB buffer until the entry ends.
            StreamUtils.Copy(zis, streamWriter, buff);

            zis.CloseEntry();
            zis.Close();
            streamWriter.Close();

            //Reload file for reading
            streamWriter = fi.OpenRead();

            //Get file data into a newly-allocated buffer
            var data = new byte[streamWriter.Length];
            // Read returns the number of bytes actually read, and only that many are turned into
            // chars below.
            var chars = streamWriter.Read(data, 0, data.Length);

            //For each byte in `data', turn it into a char to form a new
            //array of chars in `str'
            char[] str = new char[chars];
            // Each byte maps to the char with the same code; for example, 0xE9 becomes U+00E9.
            for (int n = 0; n < chars; ++n)
                str[n] = (char)data[n];

            //Turn char buffer into a string
            content = new string(str);

            //Clean up and delete the extracted file
            streamWriter.Close();
            // Removes the extracted file; ProceedZipContent deletes Content.zip itself.
            fi.Delete();
        }

        /// <summary>
        /// Copies size bytes from _data starting at startAddr, or returns null when the range runs
        /// past the end. With a 100-byte image, start 90 and size 10 ends exactly at 100 and is
        /// accepted, while size 11 is rejected. A size of 0 gives an empty array.
        /// </summary>
        private byte[] UploadMemoryPart(UInt32 startAddr, UInt32 size)
        {
            if (startAddr > _data.Length || (startAddr + size) > _data.Length)
                return null;
            var data = new byte[size];
            for (var i = 0; i < size; i++)
                data[i] = _data[startAddr + i];

            return data;
        }

        /// <summary>
        /// Same range rule as UploadMemoryPart, but each byte becomes the char with the same code.
        /// For example, bytes 0x41 0x42 give "AB".
        /// </summary>
        private string UploadMemoryPartToString(UInt32 startAddr, UInt32 size)
        {
            if (startAddr > _data.Length || (startAddr + size) > _data.Length)
                return null;
            var data = new char[size];
            for (var i = 0; i < size; i++)
                data[i] = (char)_data[startAddr + i];

            return new string(data);

        }

        /// <summary>
        /// Writes the HPD text format, framed by &lt;Harmonica Partition&gt; and its end tag, with
        /// each block between an opening tag and an &lt;end_...&gt; tag in the same block order as
        /// the XML writer. Blocks are copied as raw chars and the zip bitmap is not consulted. A
        /// StreamWriter without an encoding writes UTF-8, so bytes 128 to 255 from the image take
        /// two bytes each in the file.
        /// </summary>
        private void WriteHPDPersonality(string ver)
        {
            // FileMode.Create truncates an existing file. FileShare.None keeps other openers out
            // until Close.
            FileStream sw = new FileStream(_path, FileMode.Create, FileAccess.Write, FileShare.None);
            StreamWriter fp = new StreamWriter(sw);
            string str = "";
            fp.Write("<Harmonica Partition>\r\n");
            // The version string supplied by the caller sits on its own line between <version> and
            // <end_version>.
            fp.Write("<version>\r\n" + ver + "\r\n<end_version>\r\n"); //write milestone version

            fp.Write("<version.h>\n");
            // An absent block (length 0 or 0xFFFF) still gets its opening and end tags with
            // nothing between. str is written only inside the if, so no earlier block's text can
            // leak in.
            if (_toc.lenOFtext1 != 0 && _toc.lenOFtext1 != 0xFFFF)//version
            {
                str = UploadMemoryPartToString(_toc.startOFtext1 - _toc.startOFtext1,
                                               (UInt32)_toc.lenOFtext1);
                fp.Write(str);
            }
            fp.Write("<end_version.h>\r\n");

            fp.Write("<DspCompiler\\MenemTab.h>\\r\\n");
            if (_toc.lenOFtext2 != 0 && _toc.lenOFtext2 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startOFtext2 - _toc.startOFtext1,
                                               (UInt32)_toc.lenOFtext2);
                fp.Write(str);
            }
            fp.Write("<end_DspCompiler\\MenemTab.h>\\r\\n");

            fp.Write("<DspCompiler\\OpCod.h>\\r\\n");
            if (_toc.lenOFtext3 != 0 && _toc.lenOFtext3 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startOFtext3 - _toc.startOFtext1,
                                               (UInt32)_toc.lenOFtext3);
                fp.Write(str);
            }
            fp.Write("<end_DspCompiler\\OpCod.h>\\r\\n");

            fp.Write("<DspCompiler\\Sys_Funcs.h>\\r\\n");
            if (_toc.lenOFtext4 != 0 && _toc.lenOFtext4 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startOFtext4 - _toc.startOFtext1,
                                               (UInt32)_toc.lenOFtext4);
                fp.Write(str);
            }
            fp.Write("<end_DspCompiler\\Sys_Funcs.h>\\r\\n");

            fp.Write("<DspCompiler\\Flags.h>\\r\\n");
            if (_toc.lenOFtext5 != 0 && _toc.lenOFtext5 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startOFtext5 - _toc.startOFtext1,
                                               (UInt32)_toc.lenOFtext5);
                fp.Write(str);
            }
            fp.Write("<end_DspCompiler\\Flags.h>\\r\\n");

            // Block 6 is tagged RecVectors.ini in this format.
            fp.Write("<RecVectors.ini>");
            if (_toc.lenOFtext6 != 0 && _toc.lenOFtext6 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startOFtext6 - _toc.startOFtext1,
                                               (UInt32)_toc.lenOFtext6);
                fp.Write(str);
            }
            fp.Write("<end_RecVectors.ini>\r\n");

            fp.Write("<DspCompiler\\CompilerSetup.ini>\\r\\n");
            if (_toc.lenOFtext7 != 0 && _toc.lenOFtext7 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startOFtext7 - _toc.startOFtext1,
                                               (UInt32)_toc.lenOFtext7);
                fp.Write(str);
            }
            fp.Write("<end_DspCompiler\\CompilerSetup.ini>\\r\\n");

            // Block 8 is tagged ErrorCodes.h in this format.
            fp.Write("<ErrorCodes.h>\r\n");
            if (_toc.lenOFtext8 != 0 && _toc.lenOFtext8 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startOFtext8 - _toc.startOFtext1,
                                               (UInt32)_toc.lenOFtext8);
                fp.Write(str);
            }
            fp.Write("<end_ErrorCodes.h>\r\n");

            fp.Write("<Text9>\r\n");
            if (_toc.lenOFtext9 != 0 && _toc.lenOFtext9 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startOFtext9 - _toc.startOFtext1,
                                               (UInt32)_toc.lenOFtext9);
                fp.Write(str);
            }
            fp.Write("<end_Text9>\r\n");

            fp.Write("<Text10>\r\n");
            if (_toc.lenOFtext10 != 0 && _toc.lenOFtext10 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startOFtext10 - _toc.startOFtext1,
                                               (UInt32)_toc.lenOFtext10);
                fp.Write(str);
            }
            fp.Write("<end_Text10>\r\n");

            fp.Write("<Text11>\r\n");
            if (_toc.lenOFtext11 != 0 && _toc.lenOFtext11 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startOFtext11 - _toc.startOFtext1,
                                               _toc.lenOFtext11);
                fp.Write(str);
            }
            fp.Write("<end_Text11>\r\n");
            fp.Write("<Text12>\r\n");
            if (_toc.lenOFtext12 != 0 && _toc.lenOFtext12 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startOFtext12 - _toc.startOFtext1,
                                               _toc.lenOFtext12);
                fp.Write(str);
            }
            fp.Write("<end_Text12>\r\n");

            fp.Write("<Text13>\r\n");
            if (_toc.lenOFtext13 != 0 && _toc.lenOFtext13 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startOFtext13 - _toc.startOFtext1,
                                               _toc.lenOFtext13);
                fp.Write(str);
            }
            fp.Write("<end_Text13>\r\n");

            fp.Write("<Text14>\r\n");
            if (_toc.lenOFtext14 != 0 && _toc.lenOFtext14 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startOFtext14 - _toc.startOFtext1,
                                               _toc.lenOFtext14);
                fp.Write(str);
            }
            fp.Write("<end_Text14>\r\n");

            fp.Write("<Text15>\r\n");
            if (_toc.lenOFtext15 != 0 && _toc.lenOFtext15 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startOFtext15 - _toc.startOFtext1,
                                               _toc.lenOFtext15);
                fp.Write(str);
            }
            fp.Write("<end_Text15>\r\n");

            // Binary blocks 1 to 4 have a space in their tag name (Binary 1), while blocks 5 to 10
            // do not (Binary5).
            fp.Write("<Binary 1>\r\n");
            if (_toc.lenBinar1 != 0 && _toc.lenBinar1 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startBinar1 - _toc.startOFtext1,
                                               _toc.lenBinar1);
                fp.Write(str);
            }
            fp.Write("<end_Binary 1>\r\n");
            fp.Write("<Binary 2>\r\n");
            if (_toc.lenBinar2 != 0 && _toc.lenBinar2 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startBinar2 - _toc.startOFtext1,
                                               _toc.lenBinar2);
                fp.Write(str);
            }
            fp.Write("<end_Binary 2>\r\n");

            fp.Write("<Binary 3>\r\n");
            if (_toc.lenBinar3 != 0 && _toc.lenBinar3 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startBinar3 - _toc.startOFtext1,
                                               _toc.lenBinar3);
                fp.Write(str);
            }
            fp.Write("<end_Binary 3>\r\n");

            fp.Write("<Binary 4>\r\n");
            if (_toc.lenBinar4 != 0 && _toc.lenBinar4 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startBinar4 - _toc.startOFtext1,
                                               _toc.lenBinar4);
                fp.Write(str);
            }
            fp.Write("<end_Binary 4>\r\n");

            // Unlike the XML writer, Binary5 gets no UNZIPPED suffix here.
            fp.Write("<Binary5>\r\n");
            if (_toc.lenBinar5 != 0 && _toc.lenBinar5 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startBinar5 - _toc.startOFtext1,
                                               _toc.lenBinar5);
                fp.Write(str);
            }
            fp.Write("<end_Binary5>\r\n");

            fp.Write("<Binary6>\r\n");
            if (_toc.lenBinar6 != 0 && _toc.lenBinar6 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startBinar6 - _toc.startOFtext1,
                                               _toc.lenBinar6);
                fp.Write(str);
            }
            fp.Write("<end_Binary6>\r\n");

            fp.Write("<Binary7>\r\n");
            if (_toc.lenBinar7 != 0 && _toc.lenBinar7 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startBinar7 - _toc.startOFtext1,
                                               _toc.lenBinar7);
                fp.Write(str);
            }
            fp.Write("<end_Binary7>\r\n");

            fp.Write("<Binary8>\r\n");
            if (_toc.lenBinar8 != 0 && _toc.lenBinar8 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startBinar8 - _toc.startOFtext1,
                                               _toc.lenBinar8);
                fp.Write(str);
            }
            fp.Write("<end_Binary8>\r\n");

            fp.Write("<Binary9>\r\n");
            if (_toc.lenBinar9 != 0 && _toc.lenBinar9 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startBinar9 - _toc.startOFtext1,
                                               _toc.lenBinar9);
                fp.Write(str);
            }
            fp.Write("<end_Binary9>\r\n");

            fp.Write("<Binary10>\r\n");
            if (_toc.lenBinar10 != 0 && _toc.lenBinar10 != 0xFFFF)
            {
                str = UploadMemoryPartToString(_toc.startBinar10 - _toc.startOFtext1,
                                               _toc.lenBinar10);
                fp.Write(str);
            }
            fp.Write("<end_Binary10>\r\n");

            fp.Write("<end_Harmonica Partition>\r\n");
            fp.Flush();
            // Closing the StreamWriter flushes it and also closes the underlying FileStream sw.
            fp.Close();
        }

    }
}
