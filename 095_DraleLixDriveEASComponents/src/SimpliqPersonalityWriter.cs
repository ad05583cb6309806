/*
 * Writes a fixed-layout XML file: a ROOT element that holds a version element followed by fifteen
 * named elements. Each named element has a Name attribute and text taken in order from the list
 * given to the constructor. Element names and Name attributes are hard-coded, so list entry i
 * always lands in the same element. Any exception, including one caused by a list with fewer than
 * fifteen entries, makes WritePersonality return false.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Text;


namespace DraleLix.Drive.EASComponents
{
    internal class SimpliqPersonalityWriter
    {
        string _path;

        List<string> _data;

        /// <summary>
        /// The list is kept by reference, so the file contains whatever the list holds when
        /// WritePersonality runs.
        /// </summary>
        public SimpliqPersonalityWriter(string path, List<string> data)
        {
            _path = path;
            _data = data;
        }

        public bool WritePersonality(string version)
        {
            try
            {
                // Encoding.Default sets the file's byte encoding, and WriteStartDocument names
                // that encoding in the XML declaration.
                XmlTextWriter writer = new XmlTextWriter(_path, Encoding.Default);

                // Indented formatting puts each element on its own line; the text content is
                // written unchanged apart from XML escaping.
                writer.Formatting = Formatting.Indented;

                writer.WriteStartDocument();
                writer.WriteStartElement("ROOT");
                	// The version string goes into a plain child element with no Name attribute,
                	// unlike every entry below it.
                	writer.WriteElementString("version", version);
                    // Element names that contain dots are valid XML names. The Name attribute
                    // either repeats the element name or gives a path under a subfolder, written
                    // with a backslash.
                    writer.WriteStartElement("version.h");
                        writer.WriteAttributeString("Name", "version.h");
                        // WriteString escapes markup characters such as '<' and '&', so the entry
                        // text is stored as character data.
                        writer.WriteString(_data[0]);
                    writer.WriteEndElement();
                    writer.WriteStartElement("Text2");
                        writer.WriteAttributeString("Name", "Text2");
                        writer.WriteString(_data[1]);
                    writer.WriteEndElement();
                    writer.WriteStartElement("Text3");
                        writer.WriteAttributeString("Name", "Text3");
                        writer.WriteString(_data[2]);
                    writer.WriteEndElement();
                    writer.WriteStartElement("MenemTab.h");
                        writer.WriteAttributeString("Name", "DspCompiler\\MenemTab.h");
                        writer.WriteString(_data[3]);
                    writer.WriteEndElement();
                    writer.WriteStartElement("OpCod.h");
                        writer.WriteAttributeString("Name", "DspCompiler\\OpCod.h");
                        writer.WriteString(_data[4]);
                    writer.WriteEndElement();
                    writer.WriteStartElement("Sys_Funcs.h");
                        writer.WriteAttributeString("Name", "DspCompiler\\Sys_Funcs.h");
                        writer.WriteString(_data[5]);
                    writer.WriteEndElement();
                    writer.WriteStartElement("Flags.h");
                        writer.WriteAttributeString("Name", "DspCompiler\\Flags.h");
                        writer.WriteString(_data[6]);
                    writer.WriteEndElement();
                    writer.WriteStartElement("Vectors.ini");
                        writer.WriteAttributeString("Name", "Vectors.ini");
                        writer.WriteString(_data[7]);
                    writer.WriteEndElement();
                    writer.WriteStartElement("CompilerSetup.ini");
                        writer.WriteAttributeString("Name", "DspCompiler\\CompilerSetup.ini");
                        writer.WriteString(_data[8]);
                    writer.WriteEndElement();
                    writer.WriteStartElement("Text_10");
                        writer.WriteAttributeString("Name", "Text_10");
                        writer.WriteString(_data[9]);
                    writer.WriteEndElement();
                    // From here on, element names use underscores while the Name attributes use a
                    // space.
                    writer.WriteStartElement("Binary_1");
                        writer.WriteAttributeString("Name", "Binary 1");
                        writer.WriteString(_data[10]);
                    writer.WriteEndElement();
                    writer.WriteStartElement("Binary_2");
                        writer.WriteAttributeString("Name", "Binary 2");
                        writer.WriteString(_data[11]);
                    writer.WriteEndElement();
                    writer.WriteStartElement("Binary_3");
                        writer.WriteAttributeString("Name", "Binary 3");
                        writer.WriteString(_data[12]);
                    writer.WriteEndElement();
                    writer.WriteStartElement("Binary_4");
                        writer.WriteAttributeString("Name", "Binary 4");
                        writer.WriteString(_data[13]);
                    writer.WriteEndElement();
                    writer.WriteStartElement("Binary_5");
                        writer.WriteAttributeString("Name", "Binary 5");
                        writer.WriteString(_data[14]);
                    writer.WriteEndElement();
                // Closes ROOT; WriteEndDocument would also close any element left open.
                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Flush();
                writer.Close();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
