/*
 * Loads parameter values from an XML file while the object is being constructed, so every property
 * is already filled once the constructor returns. The constructor stores the path and runs a
 * single pass over all elements. Four element names are recognised, and the text that follows each
 * one becomes its value: length and checksum are parsed as numbers, and the data is converted from
 * a hex text form into bytes. An element that is absent leaves its field at the default: null
 * string, zero, or null array.
 */
using System;
using System.IO;
using System.Xml;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;

namespace DraleLix.Drive.EASComponents
{
    internal class ParametersBinReader
    {
        string _path;

        string _version;
        ushort _checksum;
        uint _length;
        byte[] _parameters;

        public ParametersBinReader(string path)
        {
            _path = path;
            _parameters = null;
            InitParamsXML();
        }
        public string Version { get { return _version; } }
        public ushort Checksum { get { return _checksum; } }
        public uint ParametersLength { get { return _length; } }
        public byte[] Parameters { get { return _parameters; } }


        /// <summary>
        /// Returns true in every case and the constructor ignores the result, so success is
        /// signalled only by the absence of an exception.
        /// </summary>
        private bool InitParamsXML()
        {
            StreamReader sr = new StreamReader(_path);

            XmlReader rd = XmlReader.Create(sr);
            rd.MoveToContent();
            
            while(rd.Read())
            {
                if (rd.NodeType == XmlNodeType.Element)
                {
                    string elemName = rd.Name;
                    switch (elemName)
                    {
                        case "VERSION":
                            // Read moves from the start tag to the node after it, which holds the
                            // element's text.
                            rd.Read();
                            _version = rd.Value;
                            break;
                        case "DATA_LENGTH":
                            rd.Read();
                            _length = StringConverter.ParseUint32(rd.Value);
                            break;
                        case "CHECKSUM":
                            rd.Read();
                            _checksum = StringConverter.ParseUint16(rd.Value);
                            break;
                        case "DATA":
                            rd.Read();
                            _parameters = DataConverter.ConvertFromHexBinFormatToByteArray(rd.Value);
                            break;
                    }
                }
            }
            sr.Close();
            rd.Close();
            return true;
        }
    }
}
