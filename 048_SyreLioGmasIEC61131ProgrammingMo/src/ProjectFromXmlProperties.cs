/*
 * Holds the options a property grid edits when a project is added from an XML file, and checks
 * them. Setting the source file derives a default destination project name from the file name, and
 * DestinationProjectFolder joins the destination root with that name. ModifyDynamicProperties runs
 * its checks only when a programming model is attached. It stops at the first failure and writes
 * that message into the property descriptions. Unlike the folder variant, it removes no
 * properties.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Globalization;
using SyreLio.Core.UI.DynamicProperty;
using SyreLio.GmasIEC61131Programming.Model.Properties;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Options for adding a dynamic project from XML data file
    /// </summary>
    [TypeDescriptionProvider(typeof(DynamicTypeDescriptionProvider))]
    [TypeConverter(typeof(DynamicPropertySorter))]
    public class ProjectFromXmlProperties
    {
        /// <summary>
        /// Gets or sets the source file.
        /// </summary>
        /// <value>
        /// The source file.
        /// </value>
        [DisplayName("Source File Path")]
        [Description("The source IEC61131 project XML file path.")]
        [Browsable(true)]
        [Category("1. Source File")]
        [DynamicPropertyOrder(101)]
        [FilePathEditor.OfdParams("XML Files (*.xml)|*.xml", "Select Source File")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(FilePathEditor), typeof(UITypeEditor))]
        public string SourceXmlFile
        {
            get { return sourceXmlFile; }
            set
            {
                // Blank input is ignored, leaving the previous file and derived name unchanged.
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                sourceXmlFile = value;
                // Replaces any typed name with the file name without its extension, e.g.
                // C:\Exports\Line3.xml gives Line3.
                destinationProjectName = Path.GetFileNameWithoutExtension(sourceXmlFile);
            }
        }

        [Browsable(false)]
        private string sourceXmlFile;


        /// <summary>
        /// Gets or sets the destination project root.
        /// </summary>
        /// <value>
        /// The destination project root.
        /// </value>
        [Editor(typeof(SyreLio.Core.UI.DynamicProperty.FolderPathEditor), typeof(UITypeEditor))]
        [DynamicPropertyOrder(201)]
        [Browsable(true)]
        [Category("2. Destination Project")]
        [DisplayName("Destination Project Folder")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The destination project folder.")]
        public string DestinationProjectRoot
        {
            get { return destinationProjectRoot; }

            // Stored as given; it is only combined with the name when DestinationProjectFolder is
            // read.
            set { destinationProjectRoot = value; }
        }


        /// <summary>
        /// Destination project name, Target project name cannot exceed 15 characters and cannot include punctuation symbols.
        /// </summary>
        [DisplayName("Destination Project Name")]
        [DynamicPropertyOrder(202)]
        [Category("2. Destination Project")]
        [Browsable(true)]
        [Description("The destination project name.\nNote: project name cannot exceed 15 characters and cannot include punctuation symbols.")]
        [RefreshProperties(RefreshProperties.All)]
        public string DestinationProjectName
        {
            get { return destinationProjectName; }
            set
            {
                destinationProjectName = value;
            }
        }

        /// <summary>
        /// Destination project configuration.
        /// </summary>
        [Browsable(true)]
        [Category("2. Destination Project")]
        [DisplayName("Destination Project Code Generation")]
        [Description("The destination project code generation configuration.")]
        [Editor(typeof(EnumTypeEditor), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        [DynamicPropertyOrder(203)]
        public ProjectConfiguration DestinationProjectConfiguration { get; set; }

        /// <summary>
        /// Destination project comment.
        /// </summary>
        [DisplayName("Destination Project Comment")]
        [Description("The destination project comment.")]
        [Category("2. Destination Project")]
        [DynamicPropertyOrder(204)]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string DestinationProjectComment { get; set; }

        [Browsable(false)]
        private string destinationProjectRoot;


        /// <summary>
        /// Written by the SourceXmlFile setter and by DestinationProjectName, and read by the
        /// validation and by DestinationProjectFolder.
        /// </summary>
        [Browsable(false)]
        private string destinationProjectName;

        /// <summary>
        /// The destination project folder (should not exist).
        /// </summary>
        [Browsable(false)]
        public string DestinationProjectFolder
        {
            get
            {
                // Computed on every read, so it reflects the latest root and name.
                return SyreLio.GmasIEC61131Programming.Helper.Tools.FileHelper.CombineFolders(destinationProjectRoot, destinationProjectName);
            }
        }

        /// <summary>
        /// The programming model destination.
        /// </summary>
        [Browsable(false)]
        public ProgrammingModel ProgrammingModel { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectFromXmlProperties"/> class.
        /// </summary>
        public ProjectFromXmlProperties(ProgrammingModel programmingModel, string sourceXml, string destinationFolder)
        {
            this.ProgrammingModel = programmingModel;
            // Goes through the setter so the default name is derived; a blank path leaves both the
            // file and the name null.
            this.SourceXmlFile = sourceXml;
            this.destinationProjectRoot = destinationFolder;
            // The default comment records the current local time in an invariant format, so the
            // text does not depend on the user's culture.
            this.DestinationProjectComment = "Added " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
            this.DestinationProjectConfiguration = ProjectConfiguration.Debug;
        }

        /// <summary>
        /// Modify the dynamic properties.
        /// </summary>
        public void ModifyDynamicProperties(PropertyDescriptorList pdList)
        {
            // The checks run in order: the XML file exists, the name passes
            // ProjectModel.ValidateProjectName, and the name is not already in the model. Each
            // failure replaces the descriptions with one message and returns. Without a model,
            // nothing is checked.
            if (ProgrammingModel != null)
            {
                // File.Exists returns false for a null path, so a source that was never set
                // reports the invalid-file message.
                if (!File.Exists(sourceXmlFile))
                {
                    PropertyDescriptorHelper.ChangePropertyDescriptions(pdList, string.Format(Resources.Models_Invalid_source_project_file, sourceXmlFile));
                    return;
                }

                string error;
                // Validates the name currently held, whether it was derived from the file name or
                // typed by the user.
                if (!ProjectModel.ValidateProjectName(destinationProjectName, out error))
                {
                    PropertyDescriptorHelper.ChangePropertyDescriptions(pdList, string.Format("Error: {0}", error));
                    return;
                }

                if (ProgrammingModel.ContainsProject(destinationProjectName))
                {
                    PropertyDescriptorHelper.ChangePropertyDescriptions(pdList, "Error: " + Resources.Model_Project_with_same_name_already_exist);
                }
            }
        }

        /// <summary>
        /// The remove property descriptor.
        /// </summary>
        protected static void RemoveProperty(PropertyDescriptorList pdList, string name)
        {
            // The lookup is case-sensitive; nothing happens when the name is absent.
            PropertyDescriptor pToFind = pdList.Find(name, false);
            if (pToFind != null)
            {
                pdList.Remove(pToFind);
            }
        }
    }
}
