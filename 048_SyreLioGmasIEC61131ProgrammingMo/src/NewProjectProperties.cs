/*
 * Holds the settings a user edits when creating a new project, exposed to a property grid through
 * the dynamic sorter and type-description attributes. The two factory methods set it up either
 * from a folder template, with its name, folder, comment and dependency map, or from an XML source
 * file, with the template strings left empty. FromTemplate is fixed in the constructor, and
 * ModifyDynamicProperties uses it to choose whether Template or SourceFile is shown. That method
 * also checks the name against the programming model and writes any error into the property
 * descriptions.
 */
namespace SyreLio.GmasIEC61131Programming.Model
{
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.IO;
    using SyreLio.Core.UI.DynamicProperty;
    using SyreLio.GmasIEC61131Programming.Helper.XML;

    [TypeConverter(typeof(DynamicPropertySorter))]    
    [TypeDescriptionProvider(typeof(DynamicTypeDescriptionProvider))]
    public class NewProjectProperties
    {
        [Browsable(false)]
        private string name;

        [Browsable(false)]
        private string rootFolder;

        public NewProjectProperties(string projectName, string projectRoot, string template, string templateFolder, string templateComment)
        {
            // FromTemplate is derived only here, so assigning Template later does not change it;
            // for example, CreateForXmlTemplate passes "" and gets false.
            FromTemplate = !string.IsNullOrEmpty(template);
            Template = template;
            TemplateFolder = templateFolder;
            TemplateComment = templateComment;
            TemplateDependencies = null;
            name = projectName;
            rootFolder = projectRoot;
            // New projects start with the Debug configuration until the user picks another.
            Configuration = ProjectConfiguration.Debug;
        }

        public static NewProjectProperties CreateForFolderTemplate(ProgrammingModel programmingModel, string projectName, string projectRoot, string template, string templateFolder, string templateComment, SerializableDictionary<string, string> templateDependencies)
        {
            NewProjectProperties props = new NewProjectProperties(projectName, projectRoot, template, templateFolder, templateComment)
            {
                ProgrammingModel = programmingModel,
                TemplateDependencies = templateDependencies == null ? null : (SerializableDictionary<string, string>)templateDependencies.Clone()
            };
            return props;
        }

        public static NewProjectProperties CreateForXmlTemplate(ProgrammingModel programmingModel, string projectName, string projectRoot, string sourceFile)
        {
            // Passing empty template strings makes FromTemplate false, so the grid shows
            // SourceFile and hides Template.
            NewProjectProperties props = new NewProjectProperties(projectName, projectRoot, "", "", "")
            {
                ProgrammingModel = programmingModel,                
                SourceFile = sourceFile
            };
            return props;
        }

        [Category("Project")]
        [DisplayName("Destination Folder")]        
        [Description("The new Project destination folder.")]
        [DynamicPropertyOrder(101)]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(FolderPathEditor), typeof(UITypeEditor))]
        public string RootFolder
        {
            get
            {
                return rootFolder;
            }

            set
            {
                // Null, empty or whitespace input is ignored and the previous root folder is kept,
                // so clearing the editor does not wipe the path.
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                rootFolder = value;
            }
        }

        [Category("Project")]
        [DynamicPropertyOrder(102)]
        [Browsable(true)]
        [DisplayName("Name")]
        [Description("The new Project Name.\nNote: Project Name cannot exceed 15 characters and cannot include punctuation symbols.")]
        [RefreshProperties(RefreshProperties.All)]
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                // No check is done on assignment; invalid or duplicate names are reported by
                // ModifyDynamicProperties through the descriptions instead of being rejected.
                name = value;
            }
        }

        [Category("Project")]
        [DisplayName("Code Generation")]
        [Description("The new Project Code Generation Configuration.")]
        [DynamicPropertyOrder(103)]
        [Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(EnumTypeEditor), typeof(UITypeEditor))]
        public ProjectConfiguration Configuration { get; set; }

        [Category("Project")]
        [Description("The Source File path.\nNote: This is XML file, on which the new project is based.")]
        [DynamicPropertyOrder(104)]
        [DisplayName("Source File")]
        [Browsable(true)]
        [ReadOnly(true)]
        public string SourceFile { get; protected set; }

        /// <summary>
        /// Template shares order 104 with SourceFile because ModifyDynamicProperties always removes
        /// one of the two.
        /// </summary>
        [Category("Project")]
        [Description("The Template name.\nNote: This is Template, on which the new project is based.")]
        [DynamicPropertyOrder(104)]
        [DisplayName("Template")]
        [Browsable(true)]
        [ReadOnly(true)]
        public string Template { get; set; }

        [Category("Project")]
        [DisplayName("Comment")]
        [Description("The new Project Comment.")]
        [DynamicPropertyOrder(105)]
        [Browsable(true)]
        public string TemplateComment { get; set; }

        [Browsable(false)]
        public string Folder
        {
            get
            {
                // Gives the final project directory; for example, root "D:\Work" and name "Pump"
                // give "D:\Work\Pump".
                return Path.Combine(rootFolder, name);
            }
        }

        [Browsable(false)]
        public bool FromTemplate { get; set; }

        [Browsable(false)]
        public string TemplateFolder { get; set; }

        [Browsable(false)]
        public SerializableDictionary<string, string> TemplateDependencies { get; set; }

        [Browsable(false)]
        public ProgrammingModel ProgrammingModel { get; set; }

        public void ModifyDynamicProperties(PropertyDescriptorList pdList)
        {
            // Template-based projects lose the SourceFile descriptor and XML-based projects lose
            // the Template descriptor.
            PropertyDescriptorHelper.RemovePropertyDescriptor(pdList, FromTemplate ? "SourceFile" : "Template");

            // The duplicate check needs the model, so without one no error text is written at all.
            if (ProgrammingModel != null)
            {
                string msg;
                // A malformed name is reported first and the method returns, so the duplicate
                // message cannot replace the validation message.
                if (!ProjectModel.ValidateProjectName(name, out msg))
                {
                    PropertyDescriptorHelper.ChangePropertyDescriptions(pdList, string.Format("Error: {0}", msg));
                    return;
                }

                if (ProgrammingModel.ContainsProject(name))
                {
                    // Reached only when the name passes validation but a project with that name
                    // already exists in the model.
                    PropertyDescriptorHelper.ChangePropertyDescriptions(pdList, "Error: " + Properties.Resources.Model_Project_with_same_name_already_exist);
                }
            }
        }
    }
}
