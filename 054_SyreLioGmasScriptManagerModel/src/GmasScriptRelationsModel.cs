/*
 * Keeps a map from Maestro target names to script file paths and stores it as XML in a given
 * directory. LoadModel reads a whole instance back from GMASScriptRelations.xml, and SaveModel
 * writes the current instance to that same file name, so both must be given the same directory for
 * the map to survive a restart. The add, remove and rename methods ignore targets whose
 * IsMaestro() is false. Before changing the map they ask one of two private helpers, which log an
 * error when the map is null or the key is in the wrong state.
 */
namespace SyreLio.GmasScriptManager.Model
{
    using System.Xml.Serialization;

    using Common.Logging;

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    using SyreLio.Core.Base.Collections;

    using SyreLio.Target.Model;

    /// <summary>
    /// XmlSerializer writes the public TargetScriptRelations property, which is why it has both a
    /// getter and a setter and why the class keeps a public parameterless constructor.
    /// </summary>
    [Serializable]
    public class GmasScriptRelationsModel
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(GmasScriptRelationsModel));

        /// <summary>
        /// The name of the serialization file;
        /// </summary>
        private const string SCRIPT_RELATIONS_FILE_NAME = "GMASScriptRelations.xml";

        /// <summary>
        /// The <see cref="XmlWriterSettings"/> for serialization of this instance
        /// </summary>
        private XmlWriterSettings settings = new XmlWriterSettings();

        /// <summary>
        /// Save the gmas scripts for each target
        /// </summary>
        private SerializableDictionary<string, string> _targetScriptRelations = new SerializableDictionary<string, string>();

        #region CTor

        /// <summary>
        /// Initializes a new instance of the <see cref="GmasScriptRelationsModel"/> class. 
        /// Constructor.
        /// </summary>
        public GmasScriptRelationsModel()
        {
            // Init the XmlWriterSettings here, as they are not serializable and thus cannot be an attribute of a serializable class!
            settings.Indent = true;
            // Entitize writes newline characters inside text as character references, so a value
            // containing a line break reads back unchanged. NewLineOnAttributes takes effect only
            // because Indent is true.
            settings.NewLineHandling = System.Xml.NewLineHandling.Entitize;
            settings.NewLineOnAttributes = true;
            settings.OmitXmlDeclaration = true;
        }

        #endregion CTor

        #region Properties

        /// <summary>
        /// Gets or sets the TargetScript relations.
        /// </summary>
        /// <value>The TargetScript relations.</value>
        [XmlElement]
        public SerializableDictionary<string, string> TargetScriptRelations
        {
            get
            {
                return _targetScriptRelations;
            }
            set
            {
                _targetScriptRelations = value;
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns the deserialized model from fileDirectory, or null when the file is absent or
        /// deserialization throws. The exception is logged and not rethrown, so callers get null in
        /// both cases.
        /// </summary>
        public static GmasScriptRelationsModel LoadModel(string fileDirectory)
        {
            string filePath = Path.Combine(
                                                fileDirectory,
                                                SCRIPT_RELATIONS_FILE_NAME);

            if (File.Exists(filePath))
            {
                using (XmlReader reader = XmlReader.Create(filePath))
                {
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(GmasScriptRelationsModel));
                        return (GmasScriptRelationsModel)serializer.Deserialize(reader);
                    }
                    catch (Exception ex)
                    {
                        log.Error(String.Format("Exception in GmasScriptRelationsModel.LoadModel({0})",
                            filePath),
                            ex);
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Adds the name-to-path pair only when the name is not yet a key, so an existing entry
        /// keeps its old path. A null map is logged and left alone.
        /// </summary>
        public void AddTargetModelToRelationShipCollection(TargetModel target, string filePath)
        {
            if (target.IsMaestro())
            {
                if (!RelationShipCollectionIsNullOrContainsTargetModel(target.Name))
                {
                    TargetScriptRelations.Add(target.Name, filePath);
                }
            }
        }

        /// <summary>
        /// Removes the entry for a Maestro target. A missing key or a null map is logged as an
        /// error and nothing changes.
        /// </summary>
        public void RemoveTargetModelFromRelationShipCollection(TargetModel target)
        {
            if (target.IsMaestro())
            {
                if (!RelationShipCollectionIsNullOrNotContainsTargetModel(target.Name))
                {
                    TargetScriptRelations.Remove(target.Name);
                }
            }
        }

        /// <summary>
        /// Renames a key but keeps its path. For example, with {"A": "p"} and a rename from "A" to
        /// a target named "B", the map becomes {"B": "p"}. The existence check uses oldTargetName,
        /// while the new key comes from target.Name.
        /// </summary>
        public void ChangeTargetNameInRelationShipCollection(string oldTargetName, TargetModel target)
        {
            if (target.IsMaestro())
            {
                if (!RelationShipCollectionIsNullOrNotContainsTargetModel(oldTargetName))
                {
                    string path = TargetScriptRelations[oldTargetName];
                    // Remove runs before Add so that renaming to the same name does not collide
                    // with the key being replaced.
                    TargetScriptRelations.Remove(oldTargetName);
                    TargetScriptRelations.Add(target.Name, path);
                }
            }
        }


        /// <summary>
        /// Serializes all the Target's parts that are able to be serialized to XML.
        /// </summary>
        /// <returns>True if serialization was successful and false otherwise.</returns>
        public bool SaveModel(string fileDirectory)
        {
            // Returns false before touching the file system.
            if (string.IsNullOrEmpty(fileDirectory))
            {
                //Do not need to save of no target name is given
                return false;
            }

            string filePath = Path.Combine(
                                                fileDirectory,
                                                SCRIPT_RELATIONS_FILE_NAME);

            XmlSerializer serializer = new XmlSerializer(typeof(GmasScriptRelationsModel));
            // XmlWriter.Create replaces any existing file at this path, so earlier relations are
            // overwritten, not merged.
            using (XmlWriter writer = XmlWriter.Create(filePath, this.settings))
            {
                try
                {
                    serializer.Serialize(writer, this);
                }
                catch (Exception ex)
                {
                    log.Error(String.Format("Exception in GmasScriptRelationsModel.SaveModel({0})",
                        filePath),
                        ex);
                    return false;
                }
                finally
                {
                    writer.Close();
                }
            }
            // Reached only when Serialize completed without throwing; a failure returns false above.
            return true;
        }

        #endregion Methods

        /// <summary>
        /// Returns true when the change must be skipped, either because the map is null or because
        /// it lacks targetName, and logs an error in both cases. Remove and rename use it because
        /// they need the key to exist.
        /// </summary>
        private bool RelationShipCollectionIsNullOrNotContainsTargetModel(string targetName)
        {
            if (TargetScriptRelations == null)
            {
                log.Error("Null value of Gmas Script Relationship collection");
                return true;
            }
            if (!TargetScriptRelations.ContainsKey(targetName))
            {
                log.Error("key " + targetName + " not exist in Gmas Script Relationship collection ");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when an add must be skipped. A null map is logged, but an already present
        /// targetName returns true without logging.
        /// </summary>
        private bool RelationShipCollectionIsNullOrContainsTargetModel(string targetName)
        {
            if (TargetScriptRelations == null)
            {
                log.Error("Null value of Gmas Script Relationship collection");
                return true;
            }
            if (TargetScriptRelations.ContainsKey(targetName))
            {
                // Key exist
                return true;
            }

            return false;
        }
    }
}
