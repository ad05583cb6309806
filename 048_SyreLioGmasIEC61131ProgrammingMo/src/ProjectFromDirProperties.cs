/*
 * Holds the options a property grid edits when a project is added from a source folder that
 * contains an Appli.k5p file, and checks them. The source path setters derive a default
 * destination project name from the source folder's name, and the copy flag decides whether that
 * name can be edited. ModifyDynamicProperties hides the name and folder properties that do not
 * apply to the current copy mode. It then runs its checks in order, stops at the first failure and
 * writes that message into the property descriptions. DestinationProjectFolder joins the chosen
 * root folder with the derived or edited name.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Globalization;
using SyreLio.Core.UI.DynamicProperty;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model.Properties;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Options for adding a dynamic project from source project folder to programming model
    /// </summary>
    [TypeDescriptionProvider(typeof(DynamicTypeDescriptionProvider))]
    [TypeConverter(typeof(DynamicPropertySorter))]
    public class ProjectFromDirProperties
    {
        /// <summary>
        /// The source project file (appli.k5p)
        /// </summary>
        [Description("The source IEC61131 project file 'Appli.k5p' path.")]
        [DynamicPropertyOrder(101)]
        [FilePathEditor.OfdParams("Project Files (Appli.k5p)|Appli.k5p", "Select IEC61131 Project File")]
        [RefreshProperties(RefreshProperties.All)]
        [DisplayName("Source Project Path")]
        [Editor(typeof(FilePathEditor), typeof(UITypeEditor))]
        [Browsable(true)]
        [Category("1. Source Project")]
        public string SourceProjectFile
        {
            get { return sourceProjectFile; }

            set
            {
                // Blank input is ignored, so the previous path and derived name stay as they were
                // and the grid cannot clear the path this way.
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                // The field must be assigned before the next line, because SourceProjectFolder is
                // computed from it.
                sourceProjectFile = value;
                // The default name is the folder holding the file: C:\Work\Pump\Appli.k5p gives
                // the folder C:\Work\Pump and the name Pump. Any name typed earlier is replaced.
                destinationProjectName = new DirectoryInfo(SourceProjectFolder).Name;
            }
        }

        /// <summary>
        /// Backing field for the source file path; the SourceProjectFolder setter also writes it.
        /// </summary>
        [Browsable(false)]
        private string sourceProjectFile;

        /// <summary>
        /// Destination project folder.
        /// </summary>
        [Editor(typeof(SyreLio.Core.UI.DynamicProperty.FolderPathEditor), typeof(UITypeEditor))]
        [Description("The destination project folder.")]
        [RefreshProperties(RefreshProperties.All)]
        [DynamicPropertyOrder(201)]
        [Browsable(true)]
        [Category("2. Destination Project")]
        [DisplayName("Destination Project Folder")]
        public string DestinationProjectRoot
        {
            get { return destinationProjectRoot; }
            set
            {
                // Stored as given; it is only used when DestinationProjectFolder is read.
                destinationProjectRoot = value;
            }
        }
        /// <summary>
        /// Shared by DestinationProjectName and DestinationProjectNameReadOnly. Both source setters
        /// overwrite it, and so does the copy setter when copy is turned on.
        /// </summary>
        [Browsable(false)]
        private string destinationProjectName;

        /// <summary>
        /// Destination project name, Target project name cannot exceed 15 characters and cannot include punctuation symbols.
        /// </summary>
        [Category("2. Destination Project")]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [DynamicPropertyOrder(202)]
        [DisplayName("Destination Project Name")]
        [Description("The destination project name.\nNote: project name cannot exceed 15 characters and cannot include punctuation symbols.")]
        public string DestinationProjectName
        {
            get { return destinationProjectName; }
            set
            {
                destinationProjectName = value;
            }
        }

        /// <summary>
        /// Destination project name, Target project name cannot exceed 15 characters and cannot include punctuation symbols.
        /// </summary>
        [DisplayName("Destination Project Name")]
        [DynamicPropertyOrder(203)]
        [ReadOnly(true)]
        [Browsable(true)]
        [Category("2. Destination Project")]
        [Description("The destination project name.\nNote: project name cannot exceed 15 characters and cannot include punctuation symbols.")]
        [RefreshProperties(RefreshProperties.All)]
        public string DestinationProjectNameReadOnly
        {
            // Same value as DestinationProjectName, but with no setter, so the grid can still show
            // the name when copy mode is off and the editable property has been removed.
            get { return destinationProjectName; }
        }

        /// <summary>
        /// Destination project configuration.
        /// </summary>
        [Description("The destination project code generation configuration.")]
        [Category("2. Destination Project")]
        [DynamicPropertyOrder(204)]
        [Editor(typeof(EnumTypeEditor), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [DisplayName("Destination Project Code Generation")]
        public ProjectConfiguration DestinationProjectConfiguration { get; set; }

        /// <summary>
        /// Destination project comment.
        /// </summary>
        [Description("The destination project comment.")]
        [DynamicPropertyOrder(205)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("2. Destination Project")]
        [Browsable(true)]
        [DisplayName("Destination Project Comment")]
        public string DestinationProjectComment { get; set; }

        [Browsable(false)]
        private string destinationProjectRoot;
        /// <summary>
        /// The constructor writes this field directly and so skips the setter's name reset.
        /// </summary>
        [Browsable(false)]
        private bool destinationProjectCopy;


        /// <summary>
        /// if true then after addition the project will be copy and will rename to the DestinationProjectName (with all files)
        /// else dynamic project will be added
        /// </summary>
        [Category("2. Destination Project")]
        [Browsable(true)]
        [DisplayName("Copy Destination Project")]
        [DynamicPropertyOrder(205)]
        [Description("Copy the source project to the destination.")]
        [RefreshProperties(RefreshProperties.All)]
        public bool DestinationProjectCopy
        {
            get { return destinationProjectCopy; }
            set
            {
                destinationProjectCopy = value;

                // Turning copy off keeps whatever name is current. Turning it on restores the name
                // derived from the source folder and discards an edited name.
                if (destinationProjectCopy == false) return;
                destinationProjectName = new DirectoryInfo(SourceProjectFolder).Name;
            }
        }

        /// <summary>
        /// The folder where the source project located (the directory of the source project file)
        /// </summary>
        [Browsable(false)]
        public string SourceProjectFolder
        {
            get
            {
                // Returns an empty string when no file is set; otherwise returns
                // FileInfo.DirectoryName, the file path without its last segment.
                return string.IsNullOrWhiteSpace(sourceProjectFile) ? string.Empty :
                    new FileInfo(sourceProjectFile).DirectoryName;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                // The file name is fixed, so setting a folder always points the source at
                // appli.k5p inside it. The name comes from the folder itself, e.g. D:\Src\Mixer
                // gives Mixer.
                sourceProjectFile = FileHelper.CombinePath(value, "appli.k5p");
                destinationProjectName = new DirectoryInfo(value).Name;
            }
        }

        /// <summary>
        /// The destination project folder (should not exist).
        /// </summary>
        [Browsable(false)]
        public string DestinationProjectFolder
        {
            get
            {
                // Computed on every read, so it follows later edits of the root or the name.
                return FileHelper.CombineFolders(destinationProjectRoot, destinationProjectName);
            }
        }

        /// <summary>
        /// The programming model destination.
        /// </summary>
        [Browsable(false)]
        public ProgrammingModel ProgrammingModel { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectFromDirProperties"/> class.
        /// </summary>
        public ProjectFromDirProperties(ProgrammingModel programmingModel, string sourceProjectFolder, string destinationFolder, bool copyProject)
        {
            this.ProgrammingModel = programmingModel;
            // Assigned through the property so the file path and default name are derived; a blank
            // folder leaves both null.
            this.SourceProjectFolder = sourceProjectFolder;
            this.destinationProjectRoot = destinationFolder;
            // The field is written directly, so the copy setter does not run and the name derived
            // above is kept.
            this.destinationProjectCopy = copyProject;
            // The default comment stamps the current local time in a fixed invariant format, so
            // the text does not vary with the user's culture.
            this.DestinationProjectComment = "Added " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
            this.DestinationProjectConfiguration = ProjectConfiguration.Debug;
        }

        /// <summary>
        /// Modify the dynamic properties.
        /// </summary>
        public void ModifyDynamicProperties(PropertyDescriptorList pdList)
        {
            // In copy mode the editable name and root folder stay and the read-only name is
            // hidden. Otherwise both the editable name and the root folder are hidden, leaving
            // only the read-only name.
            if (DestinationProjectCopy)
            {
                // remove the  [DisplayName("Destination project name")]
                RemoveProperty(pdList, "DestinationProjectNameReadOnly");
            }
            else
            {
                // remove the   [DisplayName("Destination project name")] 
                RemoveProperty(pdList, "DestinationProjectName");
                RemoveProperty(pdList, "DestinationProjectRoot");
            }

            // Checks run only when a programming model is attached, in this order: the source file
            // exists, it is accessible, the name is valid, and the name is not already in the
            // model. The first failure writes its message and returns, so only one error shows at
            // a time.
            if (ProgrammingModel != null)
            {
                if (!File.Exists(sourceProjectFile))
                {
                    PropertyDescriptorHelper.ChangePropertyDescriptions(pdList, string.Format(Properties.Resources.Models_Invalid_source_project_file, sourceProjectFile));
                    return;
                }

                if (!FileHelper.HasAccessRightsToFile(sourceProjectFile))
                {
                    PropertyDescriptorHelper.ChangePropertyDescriptions(pdList, string.Format(Resources.Model_Inaccessible_source_project_file, sourceProjectFile));
                    return;
                }

                string error;
                // Validates the name currently held, whether it was derived from the source folder
                // or typed by the user.
                if (!ProjectModel.ValidateProjectName(destinationProjectName, out error))
                {
                    PropertyDescriptorHelper.ChangePropertyDescriptions(pdList, string.Format("Error: {0}", error));
                    return;
                }

                // This last check needs no return because nothing follows it.
                if (ProgrammingModel.ContainsProject(destinationProjectName))
                {
                    PropertyDescriptorHelper.ChangePropertyDescriptions(pdList, "Error: " + Resources.Model_Project_with_same_name_already_exist);
                }
            }
        }

        /// <summary>
        /// The remove property descriptor
        /// </summary>
        private static void RemoveProperty(PropertyDescriptorList pdList, string name)
        {
            // The lookup is case-sensitive (ignoreCase is false); a name that is not in the list
            // is ignored.
            PropertyDescriptor pToFind = pdList.Find(name, false);
            if (pToFind != null)
            {
                pdList.Remove(pToFind);
            }
        }
    }
}
