namespace SyreLio.GmasIEC61131Programming.Model.Templates
{
    using SyreLio.Core.Base.Elements;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// A project template kept as one XML export file; it is named after the file.
    /// </summary>
    public class ProjectModelXmlTemplate : NamedElement
    {
        public ProjectModelXmlTemplate(string xmlFilePath, Control owner)
        {
            XmlFilePath = xmlFilePath;
            if (!string.IsNullOrEmpty(xmlFilePath))
            {
                base.Name = Path.GetFileNameWithoutExtension(xmlFilePath);
                Owner = owner;
            }
        }

        public string XmlFilePath { get; set; }

        public Control Owner { get; set; }
    }
}
