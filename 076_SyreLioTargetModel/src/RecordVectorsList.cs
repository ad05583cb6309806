using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Common.Logging;
using SyreLio.Core.Base.Strings;
using SyreLio.ErrorProcessing;

namespace SyreLio.Target.Model
{
    /// <summary>
    /// The Record vectors list (used for reading & saving the xml)
    /// </summary>
    public class RecordVectorsList
    {
        /// <summary>
        /// The recorderlist
        /// </summary>
        private readonly Dictionary<string, RecordVectors> recVectorsList;

        /// <summary>
        /// The log
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(RecordVectorsList));

        /// <summary>
        /// Gets the full path file XML.
        /// </summary>
        /// <value>The full path file XML.</value>
        public string FullPathFileXml { get; private set; }

        /// <summary>
        /// Gets the recorderlist.
        /// </summary>
        /// <value>The recorderlist.</value>
        public Dictionary<string, RecordVectors> RecVectorsList
        {
            // The live dictionary is returned, so callers that add or remove entries change what
            // Save writes.
            get { return recVectorsList; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordVectorsList" /> class.
        /// </summary>
        public RecordVectorsList()
        {
            FullPathFileXml = string.Empty;
            recVectorsList = new Dictionary<string, RecordVectors>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordVectorsList" /> class.
        /// </summary>
        /// <param name="fileXml">The file XML.</param>
        public RecordVectorsList(string fileXml)
        {
            FullPathFileXml = fileXml;
            recVectorsList = new Dictionary<string, RecordVectors>();
        }

        /// <summary>
        /// Adds the specified recorder vectors.
        /// </summary>
        /// <param name="recordVectors">The recordVectors.</param>
        public void Add(RecordVectors recordVectors)
        {
            // Adding a list whose name is already present replaces the old one; the last one added
            // wins.
            if (RecVectorsList.ContainsKey(recordVectors.Name))
                RecVectorsList.Remove(recordVectors.Name);

            RecVectorsList.Add(recordVectors.Name, recordVectors);
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        public void Save()
        {
            // Every failure, including a locked or unwritable file, is logged and passed on to the
            // caller.
            try
            {
                // The old file is removed first because a read-only attribute would block
                // overwriting it; if writing then fails, the old content is gone.
                if (File.Exists(FullPathFileXml))
                {
                    // Clear the read-only and archive attributes and delete the file.
                    File.SetAttributes(FullPathFileXml,
                        File.GetAttributes(FullPathFileXml) & ~(FileAttributes.ReadOnly | FileAttributes.Archive));
                    File.Delete(FullPathFileXml);
                }

                // The writer uses UTF-16, so the declaration written below claims the same
                // encoding that Load then reads back.
                var tw = new XmlTextWriter(FullPathFileXml, Encoding.Unicode) { Formatting = Formatting.Indented };
                var xmlDoc = new XmlDocument();
                XmlNode docNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, string.Empty, string.Empty);
                // The body is built before the declaration is appended so the declaration ends up
                // as the first node of the document.
                XmlNode child = ToXml(xmlDoc);

                xmlDoc.AppendChild(docNode);
                xmlDoc.AppendChild(child);
                xmlDoc.WriteTo(tw);
                tw.Flush();
                tw.Close();
            }
            catch (Exception exception)
            {
                // The file could not be written; report it to the caller.
                Log.Error("Exception when saving record vectors list ", exception);
                throw;
            }
        }

        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="xmldocument">The Manager.</param>
        public XmlNode ToXml(XmlDocument xmldocument)
        {
            XmlNode root = xmldocument.CreateNode(XmlNodeType.Element, "Root", string.Empty);

            foreach (RecordVectors recordVector in RecVectorsList.Values)
            {
                RecordVectors recVectors = recordVector;
                XmlNode xmlNode = recVectors.ToXml(xmldocument);
                root.AppendChild(xmlNode);
            }

            return root;
        }

        /// <summary>
        /// Loads this instance.
        /// </summary>
        public void Load(bool isMessage)
        {
            // Check if the file exists.
            // if not, show an error message
            if (!File.Exists(FullPathFileXml))
            {
                // A missing file is not an error when isMessage is false; the list simply stays as
                // it was.
                if (isMessage)
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.FileNotExists, true, "folderOpen", FullPathFileXml);
                return;
            }

            // Read the file into an xml text reader.
            var textReader = new XmlTextReader(FullPathFileXml) { XmlResolver = null };

            // Create an instance of a xmldoc
            var xmlDoc = new XmlDocument();

            // insert the the data of the xml file into the document
            xmlDoc.Load(textReader);

            // Close the textReader
            textReader.Close();

            // Select the Main Xml node with path Root
            XmlNode selectSingleNode = xmlDoc.SelectSingleNode("Root");
            // A file without a Root element loads nothing and raises no error.
            if (selectSingleNode == null)
                return;
            XmlNode nodeList = selectSingleNode;

            // Select the recordervectors node
            XmlNode xmlnode2 = nodeList.SelectSingleNode("RecorderSignal");
            // Both layouts are accepted: lists directly under Root, or nested under
            // Root/RecorderSignal.
            if (xmlnode2 != null)
                nodeList = xmlnode2;


            // Each child element becomes one list named after the element; a duplicate name throws
            // here, unlike Add which replaces.
            foreach (XmlNode childNode in nodeList.ChildNodes)
            {
                if (childNode.NodeType != XmlNodeType.Element)
                    continue;
                var item = new RecordVectors(childNode);
                RecVectorsList.Add(item.Name, item);
            }
        }

        /// <summary>
        /// Stores the recorder vectors XML.
        /// </summary>
        /// <param name="recVectors">The recordvectors.</param>
        /// <param name="nameProduct">The name product.</param>
        private void StoreRecVectorsXml(string recVectors, string nameProduct)
        {
            var recPki = new RecordVectors(nameProduct);

            // Split each line by String.
            // Each line will be introduced to the recordvectors list,
            // There it will be checked for validity and added if valid.
            // for example:
            // {0,1,32,IQ_Desired         }
            string[] lineList = recVectors.Split('\n');
            for (int line = 0; line < lineList.Length; line++)
            {
                // Only lines starting with '{' are taken; blank lines, headers and anything
                // indented are skipped.
                if (!(lineList[line].Length > 0 && lineList[line][0].Equals('{')))
                    continue;

                string recordString = lineList[line];
                // Splitting "{0,1,32,IQ_Desired         }" on '{', ',' and '}' gives "", "0", "1",
                // "32", "IQ_Desired         ", "", so index 1 is the number and index 4 the name.
                string[] vectorValues = recordString.Split('{', ',', '}');
                int number = StringHelper.ParseInt32(vectorValues[1]);
                // Entries with number zero or below are dropped, so the example line above is
                // skipped.
                if (number <= 0)
                    continue;

                int type = StringHelper.ParseInt32(vectorValues[2]);
                int size = StringHelper.ParseInt32(vectorValues[3]);
                string name = vectorValues[4].Trim();
                var rec = new RecordVector(number, type, size, name);
                // Eight parts mean the line carries two extra fields, user name then group name,
                // e.g. "{5,1,32,Pos,UserPos,Group1}".
                if (vectorValues.Length == 8)
                {
                    rec.NameUser = vectorValues[5];
                    rec.NameGroup = vectorValues[6];
                }

                recPki.Add(rec);
            }

            // The whole parsed list replaces any earlier list of the same product name.
            Add(recPki);
            return;
        }


        /// <summary>
        /// Loads the error list.
        /// </summary>
        public void LoadGmasErorList(Dictionary<Int32, string> eErrorsList)
        {
            // Check if the file exists.
            // if not, show an error message
            if (!File.Exists(FullPathFileXml))
            {
                // Unlike Load, this always shows the error message when the file is missing.
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.FileNotExists, true, "folderOpen", FullPathFileXml);
                return;
            }

            // Read the file into an xml text reader.
            var textReader = new XmlTextReader(FullPathFileXml) { XmlResolver = null };

            // Create an instance of a xmldoc
            var xmlDoc = new XmlDocument();

            // insert the the data of the xml file into the document
            try
            {
                // A parse failure is only logged; the empty document then yields no Root/Errors
                // node and the method returns with the dictionary unchanged.
                xmlDoc.Load(textReader);
            }
            catch (Exception exception)
            {
                Log.Error("Exception when throwing Load Maestro Personality ", exception);
            }
            finally
            {
                // Close the textReader
                textReader.Close();
            }

            // Select the Main Xml node with path Root/Errors
            XmlNode selectSingleNode = xmlDoc.SelectSingleNode("Root/Errors");
            if (selectSingleNode == null)
                return;

            XmlNode nodeList = selectSingleNode;

            foreach (XmlNode childNode in nodeList.ChildNodes)
            {
                var idNode = childNode.SelectSingleNode("ID");
                if (idNode == null)
                    continue;

                var textNode = childNode.SelectSingleNode("Text");
                if (textNode == null)
                    continue;

                int errorId = 0;
                string value = idNode.InnerText;
                if (null == value) continue;

                // An ID that does not parse leaves errorId at its failed-parse value, so such
                // entries all compete for the same key.
                StringHelper.TryParseInt32(value, out errorId);

                string errorText = textNode.InnerText;
                var e = childNode.SelectSingleNode("Resolution");
                if (e != null)
                {
                    // The resolution is appended behind a literal "<Resolution>" marker, so
                    // readers can split message and resolution from one string, e.g.
                    // "Overcurrent<Resolution>Check wiring".
                    const string s = "<Resolution>";
                    errorText += s + e.InnerText;
                }

                // The first entry for an ID wins; later duplicates, and IDs already in the
                // caller's dictionary, are kept unchanged.
                if (!eErrorsList.ContainsKey(errorId))
                    eErrorsList.Add(errorId, errorText);
            }
        }
    }
}
