/*
 * Rebuilds personality text files from an image held in memory. WritePersonality walks fifteen TOC
 * sections and copies each one's bytes out of the data array, at an offset relative to the first
 * section. One bit of the flag bytes decides, per section, whether those bytes are plain text or a
 * zip archive. The resulting text goes into a named element of an indented XML file.
 * WritePlatDrivePersonality instead treats the whole data array as a zip archive and writes its
 * first file entry straight to the same path. Both zip helpers rely on CreateAndOpenZipStream to
 * position the stream on that entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Threading;

namespace DraleLix.Drive.EASComponents
{
    internal class PersonalityWriter
    {
        /// <summary>
        /// Stores the references only. Nothing is read or written until a Write method runs.
        /// </summary>
        public PersonalityWriter(string path, byte[] data, byte[] bin5Data)
        {
            _path = path;
            _data = data;
            _bin5Data = bin5Data;
        }

        /// <summary>
        /// The XML holds a version element, then fifteen elements in fixed order, one per TOC
        /// section. Each element is written even when its section is skipped, and then its text is
        /// empty. Returns false when the written file cannot be seen on disk after the retry wait.
        /// </summary>
        public bool WritePersonality(string ver, NG_TOC toc)
        {
            _ngToc = toc;
            // BitArray numbers bits from the least significant bit of the first byte, so bit n-1
            // governs section n. With a first flag byte of 0x05, sections 1 and 3 are read as
            // plain text and section 2 as a zip archive.
            var bitArray = new BitArray(_bin5Data);
            // The writer opens the file at _path at once, replacing any existing file, and writes
            // with Encoding.Default.
            var writer = new XmlTextWriter(_path, Encoding.Default);
            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument();
            string data = string.Empty;
            writer.WriteStartElement("ROOT");
            writer.WriteElementString("version", ver);
            // A length of 0 or UInt16.MaxValue skips the section, leaving data empty for its
            // element.
            if (_ngToc.lenOFtext1 != 0 && _ngToc.lenOFtext1 != UInt16.MaxValue)
            {
                // A set bit means each stored byte becomes one character. A clear bit means the
                // bytes form a zip archive whose first file entry is extracted as text.
                if (bitArray.Get(0))
                {
                    // Offsets are relative to startOFtext1, so the first section always starts at
                    // index 0 of the data array.
                    data = UploadMemoryPartToString(_ngToc.startOFtext1 - _ngToc.startOFtext1,
                                                    _ngToc.lenOFtext1);
                }
                else
                {
                    byte[] genData = UploadMemoryPart(_ngToc.startOFtext1 - _ngToc.startOFtext1, _ngToc.lenOFtext1);
                    data = ExtractToString(genData);
                }
            }
            writer.WriteStartElement("version.h");
            writer.WriteAttributeString("Name", "version.h");
            writer.WriteString(data);
            writer.WriteEndElement();

            // Reset before each section so a skipped section does not repeat the previous
            // section's text.
            data = string.Empty;
            if (_ngToc.lenOFtext2 != 0 && _ngToc.lenOFtext2 != UInt16.MaxValue)
            {
                if (bitArray.Get(1))
                {
                    // Worked offset: if startOFtext1 is 100 and startOFtext2 is 180, section 2 is
                    // read from index 80 of the data array.
                    data = UploadMemoryPartToString(_ngToc.startOFtext2 - _ngToc.startOFtext1,
                                                    (uint) _ngToc.lenOFtext2);
                }
                else
                {
                    byte[] genData = UploadMemoryPart(_ngToc.startOFtext2 - _ngToc.startOFtext1, _ngToc.lenOFtext2);
                    data = ExtractToString(genData);
                }
            }
            writer.WriteStartElement("MenemTab.h");
            // The element name identifies the entry, while the Name attribute carries its relative
            // path, here under the DspCompiler folder.
            writer.WriteAttributeString("Name", @"DspCompiler\MenemTab.h");
            writer.WriteString(data);
            writer.WriteEndElement();

            data = string.Empty;
            if (_ngToc.lenOFtext3 != 0 && _ngToc.lenOFtext3 != UInt16.MaxValue)
            {
                if (bitArray.Get(2))
                {
                    data = UploadMemoryPartToString(_ngToc.startOFtext3 - _ngToc.startOFtext1,
                                                    (uint) _ngToc.lenOFtext3);
                }
                else
                {
                    byte[] genData = UploadMemoryPart(_ngToc.startOFtext3 - _ngToc.startOFtext1, _ngToc.lenOFtext3);
                    data = ExtractToString(genData);
                }
            }
            writer.WriteStartElement("OpCod.h");
            writer.WriteAttributeString("Name", @"DspCompiler\OpCod.h");
            writer.WriteString(data);
            writer.WriteEndElement();

            data = string.Empty;
            if (_ngToc.lenOFtext4 != 0 && _ngToc.lenOFtext4 != UInt16.MaxValue)
            {
                if (bitArray.Get(3))
                {
                    data = UploadMemoryPartToString(_ngToc.startOFtext4 - _ngToc.startOFtext1,
                                                    (uint) _ngToc.lenOFtext4);
                }
                else
                {
                    byte[] genData = UploadMemoryPart(_ngToc.startOFtext4 - _ngToc.startOFtext1, _ngToc.lenOFtext4);
                    data = ExtractToString(genData);
                }
            }
            writer.WriteStartElement("Sys_Funcs.h");
            writer.WriteAttributeString("Name", @"DspCompiler\Sys_Funcs.h");
            writer.WriteString(data);
            writer.WriteEndElement();

            data = string.Empty;
            if (_ngToc.lenOFtext5 != 0 && _ngToc.lenOFtext5 != UInt16.MaxValue)
            {
                if (bitArray.Get(4))
                {
                    data = UploadMemoryPartToString(_ngToc.startOFtext5 - _ngToc.startOFtext1,
                                                    (uint) _ngToc.lenOFtext5);
                }
                else
                {
                    byte[] genData = UploadMemoryPart(_ngToc.startOFtext5 - _ngToc.startOFtext1, _ngToc.lenOFtext5);
                    data = ExtractToString(genData);
                }
            }
            writer.WriteStartElement("Flags.h");
            writer.WriteAttributeString("Name", @"DspCompiler\Flags.h");
            writer.WriteString(data);
            writer.WriteEndElement();

            data = string.Empty;
            if (_ngToc.lenOFtext6 != 0 && _ngToc.lenOFtext6 != UInt16.MaxValue)
            {
                if (bitArray.Get(5))
                {
                    data = UploadMemoryPartToString(_ngToc.startOFtext6 - _ngToc.startOFtext1,
                                                    (uint) _ngToc.lenOFtext6);
                }
                else
                {
                    byte[] genData = UploadMemoryPart(_ngToc.startOFtext6 - _ngToc.startOFtext1,
                                                      _ngToc.lenOFtext6);
                    data = ExtractToString(genData);
                }
            }
            // This Name has no DspCompiler prefix, unlike the entries before and after it.
            writer.WriteStartElement("Vectors.ini");
            writer.WriteAttributeString("Name", @"Vectors.ini");
            writer.WriteString(data);
            writer.WriteEndElement();

            data = string.Empty;
            if (_ngToc.lenOFtext7 != 0 && _ngToc.lenOFtext7 != UInt16.MaxValue)
            {
                if (bitArray.Get(6))
                {
                    data = UploadMemoryPartToString(_ngToc.startOFtext7 - _ngToc.startOFtext1,
                                                    (uint)_ngToc.lenOFtext7);
                }
                else
                {
                    byte[] genData = UploadMemoryPart(_ngToc.startOFtext7 - _ngToc.startOFtext1, _ngToc.lenOFtext7);
                    data = ExtractToString(genData);
                }
            }
            writer.WriteStartElement("CompilerSetup.ini");
            writer.WriteAttributeString("Name", @"DspCompiler\CompilerSetup.ini");
            writer.WriteString(data);
            writer.WriteEndElement();

            data = string.Empty;
            if (_ngToc.lenOFtext8 != 0 && _ngToc.lenOFtext8 != UInt16.MaxValue)
            {
                if (bitArray.Get(7))
                {
                    data = UploadMemoryPartToString(_ngToc.startOFtext8 - _ngToc.startOFtext1,
                                                    (uint)_ngToc.lenOFtext8);
                }
                else
                {
                    byte[] genData = UploadMemoryPart(_ngToc.startOFtext8 - _ngToc.startOFtext1, _ngToc.lenOFtext8);
                    data = ExtractToString(genData);
                }
            }
            writer.WriteStartElement("Text_10");
            writer.WriteAttributeString("Name", "Text 10");
            writer.WriteString(data);
            writer.WriteEndElement();

            data = string.Empty;
            if (_ngToc.lenOFtext9 != 0 && _ngToc.lenOFtext9 != UInt16.MaxValue)
            {
                if (bitArray.Get(8))
                {
                    data = UploadMemoryPartToString(_ngToc.startOFtext9 - _ngToc.startOFtext1,
                                                    (uint)_ngToc.lenOFtext9);
                }
                else
                {
                    byte[] genData = UploadMemoryPart(_ngToc.startOFtext9 - _ngToc.startOFtext1, _ngToc.lenOFtext9);
                    data = ExtractToString(genData);
                }
            }
            writer.WriteStartElement("Text9");
            writer.WriteAttributeString("Name", "Text9");
            writer.WriteString(data);
            writer.WriteEndElement();

            data = string.Empty;
            if (_ngToc.lenOFtext10 != 0 && _ngToc.lenOFtext10 != UInt16.MaxValue)
            {
                if (bitArray.Get(9))
                {
                    data = UploadMemoryPartToString(_ngToc.startOFtext10 - _ngToc.startOFtext1,
                                                    (uint)_ngToc.lenOFtext10);
                }
                else
                {
                    byte[] genData = UploadMemoryPart(_ngToc.startOFtext10 - _ngToc.startOFtext1,
                                                      _ngToc.lenOFtext10);
                    data = ExtractToString(genData);
                }
            }
            writer.WriteStartElement("Text10");
            writer.WriteAttributeString("Name", "Text10");
            writer.WriteString(data);
            writer.WriteEndElement();

            data = string.Empty;
            if (_ngToc.lenOFtext11 != 0 && _ngToc.lenOFtext11 != UInt16.MaxValue)
            {
                if (bitArray.Get(10))
                {
                    data = UploadMemoryPartToString(_ngToc.startOFtext11 - _ngToc.startOFtext1,
                                                    (uint)_ngToc.lenOFtext11);
                }
                else
                {
                    byte[] genData = UploadMemoryPart(_ngToc.startOFtext11 - _ngToc.startOFtext1, _ngToc.lenOFtext11);
                    data = ExtractToString(genData);
                }
            }
            writer.WriteStartElement("Text11");
            writer.WriteAttributeString("Name", "Text11");
            writer.WriteString(data);
            writer.WriteEndElement();

            data = string.Empty;
            if (_ngToc.lenOFtext12 != 0 && _ngToc.lenOFtext12 != UInt16.MaxValue)
            {
                if (bitArray.Get(11))
                {
                    data = UploadMemoryPartToString(_ngToc.startOFtext12 - _ngToc.startOFtext1,
                                                    (uint)_ngToc.lenOFtext12);
                }
                else
                {
                    byte[] genData = UploadMemoryPart(_ngToc.startOFtext12 - _ngToc.startOFtext1, _ngToc.lenOFtext12);
                    data = ExtractToString(genData);
                }
            }
            writer.WriteStartElement("Text12");
            writer.WriteAttributeString("Name", "Text12");
            writer.WriteString(data);
            writer.WriteEndElement();

            data = string.Empty;
            if (_ngToc.lenOFtext13 != 0 && _ngToc.lenOFtext13 != UInt16.MaxValue)
            {
                if (bitArray.Get(12))
                {
                    data = UploadMemoryPartToString(_ngToc.startOFtext13 - _ngToc.startOFtext1,
                                                    (uint)_ngToc.lenOFtext13);
                }
                else
                {
                    byte[] genData = UploadMemoryPart(_ngToc.startOFtext13 - _ngToc.startOFtext1, _ngToc.lenOFtext13);
                    data = ExtractToString(genData);
                }
            }
            writer.WriteStartElement("Text13");
            writer.WriteAttributeString("Name", "Text13");
            writer.WriteString(data);
            writer.WriteEndElement();

            data = string.Empty;
            if (_ngToc.lenOFtext14 != 0 && _ngToc.lenOFtext14 != UInt16.MaxValue)
            {
                if (bitArray.Get(13))
                {
                    data = UploadMemoryPartToString(_ngToc.startOFtext14 - _ngToc.startOFtext1,
                                                    (uint)_ngToc.lenOFtext14);
                }
                else
                {
                    byte[] genData = UploadMemoryPart(_ngToc.startOFtext14 - _ngToc.startOFtext1, _ngToc.lenOFtext14);
                    data = ExtractToString(genData);
                }
            }
            writer.WriteStartElement("Text14");
            writer.WriteAttributeString("Name", "Text14");
            writer.WriteString(data);
            writer.WriteEndElement();

            data = string.Empty;
            if (_ngToc.lenOFtext15 != 0 && _ngToc.lenOFtext15 != UInt16.MaxValue)
            {
                if (bitArray.Get(14))
                {
                    data = UploadMemoryPartToString(_ngToc.startOFtext15 - _ngToc.startOFtext1,
                                                    (uint)_ngToc.lenOFtext15);
                }
                else
                {
                    byte[] genData = UploadMemoryPart(_ngToc.startOFtext15 - _ngToc.startOFtext1, _ngToc.lenOFtext15);
                    data = ExtractToString(genData);
                }
            }
            writer.WriteStartElement("Text15");
            writer.WriteAttributeString("Name", "Text15");
            writer.WriteString(data);
            writer.WriteEndElement();

            // Closes ROOT. Close below releases the file before its existence is checked.
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
            writer.Close();

            // Polls for the file up to three times, 50 ms apart. If it exists straight away, the
            // counter stays 0 and the method returns true. Once three waits have been spent, the
            // result is false.
            var tryCounter = 0;
            while (!File.Exists(_path) && tryCounter < 3)
            {
                tryCounter++;
                Thread.Sleep(50);
            }
            if (tryCounter >= 3)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the first file in the zip archive held in the data array to the path given at
        /// construction. Returns false when the archive has no file entry or extraction fails.
        /// </summary>
        public bool WritePlatDrivePersonality(string ver)
        {
            return ExtractToFile(_data, _path);
        }

        /// <summary>
        /// Opens content as a zip archive and returns the first file entry's bytes as a string.
        /// Each byte maps to the character with the same code, from 0 to 255. Returns an empty
        /// string when the archive has no file entry. The finally block closes both streams on
        /// every path.
        /// </summary>
        private string ExtractToString(byte[] content)
        {
            System.IO.Stream stream = null;
            ZIP.Zip.ZipInputStream zipStream = null;
            try
            {
                ZIP.Zip.ZipEntry zipEntry = null;
                var result = CreateAndOpenZipStream(content, ref stream, ref zipStream, ref zipEntry);
                if (!result)
                {
                    return string.Empty;
                }
                // The buffer is sized from the entry's declared uncompressed size, then filled by
                // a single Read call.
                var buffer = new byte[zipEntry.Size];
                zipStream.Read(buffer, 0, (int)zipEntry.Size);
                return new string(Array.ConvertAll(buffer, item => (char)item));
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
                if (zipStream != null)
                {
                    zipStream.Close();
                }
            }
        }

        /// <summary>
        /// Streams the first file entry of content to path. If anything throws, a partly written
        /// file at path is deleted and false is returned.
        /// </summary>
        private bool ExtractToFile(byte[] content, string path)
        {
            System.IO.Stream stream = null;
            ZIP.Zip.ZipInputStream zipStream = null;
            try
            {
                ZIP.Zip.ZipEntry zipEntry = null;
                var result = CreateAndOpenZipStream(content, ref stream, ref zipStream, ref zipEntry);
                if (!result)
                {
                    return false;
                }
                // FileMode.Create truncates any existing file, so the output holds only this
                // entry.
                using (var outputStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    zipStream.CopyTo(outputStream);
                }
                return true;
            }
            catch (Exception e)
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                return false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
                if (zipStream != null)
                {
                    zipStream.Close();
                }
            }
        }

        /// <summary>
        /// Wraps content in a MemoryStream and a ZipInputStream, returned to the caller through the
        /// ref parameters. On success the zip stream is positioned at the data of the first entry
        /// that is a file. When no such entry exists, both streams are closed here and false is
        /// returned.
        /// </summary>
        private static bool CreateAndOpenZipStream(byte[] content, ref System.IO.Stream stream, ref ZIP.Zip.ZipInputStream zipStream, ref ZIP.Zip.ZipEntry zipEntry)
        {
            stream = new MemoryStream(content);
            zipStream = new ZIP.Zip.ZipInputStream(stream);
            // Directory entries are skipped. The loop ends either on the first file entry or when
            // GetNextEntry returns null at the end of the archive.
            while ((zipEntry = zipStream.GetNextEntry()) != null)
            {
                if (zipEntry.IsFile)
                {
                    break;
                }
            }
            // zipEntry is null when the archive ran out of entries before any file was found.
            if (zipEntry == null || !zipEntry.IsFile)
            {
                stream.Close();
                zipStream.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Casts to uint before the bounds check, so under the default unchecked arithmetic a
        /// negative offset becomes a large value and fails that check.
        /// </summary>
        private byte[] UploadMemoryPart(int startAddr, int size)
        {
            return UploadMemoryPart((uint)startAddr, (uint) size);
        }

        private byte[] UploadMemoryPart(uint startAddr, uint size)
        {
            // Returns null when the range runs past the data. With 100 bytes of data, start 90 and
            // size 20 give 110, which exceeds 100, so the result is null.
            if (startAddr > _data.Length || (startAddr + size) > _data.Length)
            {
                return null;
            }
            var result = new byte[size];
           
            for (int i = 0; i < size; ++i)
            {
                result[i] = _data[startAddr + i];
            }
            return result;
        }

        private string UploadMemoryPartToString(int startAddr, int size)
        {
            return UploadMemoryPartToString((uint)startAddr, (uint)size);
        }

        /// <summary>
        /// Same bounds rule as UploadMemoryPart. Each byte becomes the character with the same
        /// code, with no decoding.
        /// </summary>
        private string UploadMemoryPartToString(uint startAddr, uint size)
        {
            if (startAddr > _data.Length || (startAddr + size) > _data.Length)
            {
                return null;
            }
            char[] res = new char[size];

            for (int i = 0; i < size; ++i)
            {
                res[i] = (char)(_data[startAddr + i]);
            }
            return new string(res);
        }
        
        /// <summary>
        /// Set on each WritePersonality call and read only by that method.
        /// </summary>
        private NG_TOC _ngToc;
        private string _path;
        /// <summary>
        /// Holds the whole personality image. WritePersonality slices it by TOC offsets, and
        /// WritePlatDrivePersonality treats it as one zip archive.
        /// </summary>
        private byte[] _data;
        /// <summary>
        /// Flag bits that choose plain text or zip per section.
        /// </summary>
        private byte[] _bin5Data;
    }
}
