namespace SyreLio.Core.XML
{
    /// <summary>
    /// XmlDocument bound to a file path (the drive components' wrapper), under the name the
    /// program's XML wrappers derive from. Subclasses supply the root element for new documents.
    /// </summary>
    public abstract class XmlDocumentWrapper : DraleLix.Drive.EASComponents.XmlDocumentWrapper
    {
        protected XmlDocumentWrapper()
        {
        }

        /// <summary>
        /// Loads an existing file, or creates and saves a default document at the path.
        /// Construction can therefore write to disk.
        /// </summary>
        protected XmlDocumentWrapper(string path)
            : base(path)
        {
        }
    }
}
