/*
 * Saves two integer settings, ER2 and ER3, to an XML file and loads them back; subclasses add
 * fields by overriding InitDefaults and the reader-based DeserializeParams. Saving serializes the
 * runtime type, so a subclass writes its own root element and properties. Loading from a path
 * falls back to InitDefaults when no file exists. Read failures are logged, reported through
 * ErrorDispatchingService, and cause the file to be deleted, and no exception reaches the caller.
 */
namespace SyreLio.Tuner.Model.Velocity_Position
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using Common.Logging;
    using SyreLio.ErrorProcessing;

    [Serializable]
    public class Params
    {
        #region Data members

        private static readonly ILog log = LogManager.GetLogger(typeof(Params));

        /// <summary>
        /// These writer settings are filled in by the constructor: indented output, entitized
        /// newlines, attributes on separate lines and no XML declaration.
        /// </summary>
        protected XmlWriterSettings settings = new XmlWriterSettings();

        #endregion Data members

        #region Properties

        public int ER2 { get; set; }

        public int ER3 { get; set; }

        #endregion Properties

        #region Methods

        public Params()
        {
            settings.Indent = true;
            settings.NewLineHandling = NewLineHandling.Entitize;
            settings.NewLineOnAttributes = true;
            settings.OmitXmlDeclaration = true;
        }

        public void SerializeParams(string path)
        {
            // Uses this.GetType() rather than typeof(Params), so derived instances keep their
            // extra properties in the saved XML.
            XmlSerializer serializer = new XmlSerializer(this.GetType());
            // The outer try catches failures opening the writer, such as an invalid path; the
            // inner one catches serialization errors. In both cases the error is logged and shown
            // rather than thrown, and any file already created is left in place.
            try
            {
                using (XmlWriter writer = XmlWriter.Create(path, settings))
                {
                    try
                    {
                        serializer.Serialize(writer, this);
                    }
                    catch (Exception ex)
                    {
                        log.Error(string.Format("Exception when trying to save file {0}: {1}", path, ex.Message));
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.File, true, "SaveFile", path, ex.Message);
                    }
                    finally
                    {
                        writer.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Exception when trying to save file {0}: {1}", path, ex.Message));
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.File, true, "SaveFile", path, ex.Message);
            }
        }

        public void DeserializeParams(string path)
        {
            if (File.Exists(path))
            {
                bool success = true;
                try
                {
                    using (XmlReader reader = XmlReader.Create(path))
                    {
                        try
                        {
                            DeserializeParams(reader);
                        }
                        catch (Exception ex)
                        {
                            success = false;
                            log.Error(string.Format("Exception when trying to read file {0}: {1}", path, ex.Message));
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.File, true, "File", path, ex.Message);
                        }
                        finally
                        {
                            reader.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    success = false;
                    log.Error(string.Format("Exception when trying to read file {0}: {1}", path, ex.Message));
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.File, true, "File", path, ex.Message);
                }

                // On a failed read, the properties keep their current values and InitDefaults is
                // not called. The file is removed so the next load takes the defaults path, and a
                // failed delete is only logged.
                if (!success)
                {
                    try
                    {
                        File.Delete(path);
                    }
                    catch (Exception ex)
                    {
                        log.Error(string.Format("Exception when trying to delete file {0}: {1}", path, ex.Message));
                    }
                }
            }
            else
            {
                InitDefaults();
            }
        }

        public virtual void InitDefaults()
        {
            ER2 = 100000;
            ER3 = 100000;
        }

        /// <summary>
        /// If the XML does not deserialize to a Params, savedParams is null and the copy throws,
        /// which the path-based caller treats as a failed read.
        /// </summary>
        public virtual void DeserializeParams(XmlReader reader)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Params));
            Params savedParams = serializer.Deserialize(reader) as Params;
            this.ER3 = savedParams.ER3;
            this.ER2 = savedParams.ER2;
        }

        #endregion Methods
    }
}
