/*
 * Writes a byte buffer of parameters to a file as four-digit hex words, in XML or in a tagged DAT
 * text layout chosen from the file extension. Callers set Path and call SetWriterData before
 * WriteParameters; the checksum is computed once when data is set and is written only into the XML
 * form.
 */
namespace SyreLio.Communication.Base
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;

    using SyreLio.Core.Base.Strings;

    public class ParametersWriter
    {
        private PARAMETERS_FORMAT _format;
        private string _path;
        private byte[] _data;
        private ushort _checksum;

        public string Path
        {
            get { return this._path; }

            // Matches .xml, .img, .simg and .gimg (all XML) and .dat (DAT) in all-lowercase or
            // all-uppercase only; any other extension, such as ".Xml", leaves the format from the
            // previous Path, which starts as NOT_DEFINED.
            set
            {
                this._path = value;
                string extention = System.IO.Path.GetExtension(this._path);
                if (extention == ".xml" || extention == ".XML")
                {
                    this._format = PARAMETERS_FORMAT.XML;
                }

                if ((extention == ".img") || (extention == ".IMG") ||
                    (extention == ".simg") || (extention == ".SIMG") ||
                    (extention == ".gimg") || (extention == ".GIMG"))
                {
                    this._format = PARAMETERS_FORMAT.XML;
                }

                if (extention == ".dat" || extention == ".DAT")
                {
                    this._format = PARAMETERS_FORMAT.DAT;
                }
            }
        }

        /// <summary>
        /// data must be non-null; the array is kept by reference, so changes made to it after this
        /// call are written but are not reflected in the stored checksum.
        /// </summary>
        public void SetWriterData(byte[] data)
        {
            this._data = data;
            this._checksum = DataConverter.CalcCheckSum(this._data, (uint)this._data.Length);
        }

        public ParametersWriter()
        {
            this._checksum = 0;
            this._format = PARAMETERS_FORMAT.NOT_DEFINED;
        }

        /// <summary>
        /// Returns false only when no recognised extension was ever set; otherwise it writes the
        /// file and returns true.
        /// </summary>
        public bool WriteParameters(string ver)
        {
            switch (this._format)
            {
                case PARAMETERS_FORMAT.NOT_DEFINED:
                    return false;

                case PARAMETERS_FORMAT.XML:
                    this.WriteParametersXML(ver);
                    break;

                case PARAMETERS_FORMAT.DAT:
                    this.WriteParametersDAT(ver);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Treats each byte pair as a big-endian word, so on a little-endian host bytes 12 34 give
        /// "1234". The data length must be even, since the last pass reads index i + 1.
        /// </summary>
        private string UploadMemoryToString()
        {
            int length = this._data.Length;
            int i = 0;
            byte[] localPacket = new byte[2];
            ushort currentData = 0;
            string result = string.Empty;
            for (i = 0; i < length; i += 2)
            {
                localPacket[1] = this._data[i];
                localPacket[0] = this._data[i + 1];
                currentData = BitConverter.ToUInt16(localPacket, 0);
                result += currentData.ToString("X4");
            }

            return result;
        }

        /// <summary>
        /// Output is a ROOT element with VERSION, TYPE, DATA_LENGTH in bytes, CHECKSUM and DATA,
        /// written with the system default encoding.
        /// </summary>
        private void WriteParametersXML(string ver)
        {
            XmlTextWriter textWriter = new XmlTextWriter(this.Path, Encoding.Default);
            textWriter.Formatting = Formatting.Indented;
            textWriter.WriteStartDocument();
            string type = string.Empty;
            textWriter.WriteStartElement("ROOT");
            textWriter.WriteElementString("VERSION", ver);
            type = "USER_PARAM_DATA";
            textWriter.WriteElementString("TYPE", type);
            textWriter.WriteElementString("DATA_LENGTH", StringHelper.ToString(this._data.Length));
            textWriter.WriteElementString("CHECKSUM", StringHelper.ToString(this._checksum));
            textWriter.WriteElementString("DATA", this.UploadMemoryToString());
            textWriter.WriteEndElement();
            textWriter.WriteEndDocument();
            textWriter.Flush();
            textWriter.Close();
        }

        private void WriteParametersDAT(string ver)
        {
            // FileMode.Create replaces any existing file; the DAT form holds no checksum or
            // length.
            FileStream fileStream = new FileStream(this._path, FileMode.Create, FileAccess.Write, FileShare.None);
            StreamWriter sw = new StreamWriter(fileStream);
            sw.Write("<Version>\r\n<LOAD_VERSION_STRING>" + ver + "<endLOAD_VERSION_STRING>\r\n<end_Version>");
            sw.Write("<Download>\r\n<Params>" + this.UploadMemoryToString() + "<end_Params>\r\n<end_Download>");
            sw.Flush();
            sw.Close();
        }
    }
}
