using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using SyreLio.Core.UI.DynamicProperty;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.Core.WPF.ControlHost;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary> Properties of a program being added to a project from a source file. </summary>
    [TypeDescriptionProvider(typeof(DynamicTypeDescriptionProvider))]
    [TypeConverter(typeof(DynamicPropertySorter))]
    public class ImportProgramProperties : IDataErrorProvider
    {
        /// <summary> Constructs an instance of ImportProgramProperties class. </summary>
        public ImportProgramProperties(ProjectModel project, string source = "")
        {
            DestinationProject = project;
            // The default comment records the import time in an invariant format, e.g. "Added
            // 2000/01/31 14:05:09".
            DestinationComment = "Added " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
            SourceFile = source;
        }

        /// <summary> Gets or sets the program source file full path. </summary>
        /// <value> The program source file full path. </value>
        [Category("1. Source File")]
        [DisplayName("Program Source File Path")]
        [Description("The program source file *.srcx path.")]
        [Editor(typeof(FilePathEditor), typeof(UITypeEditor))]
        [FilePathEditor.OfdParams("SRC files (*.srcx)|*.srcx", "Select Source File")]
        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [DynamicPropertyOrder(101)]
        [Browsable(true)]
        public string SourceFile
        {
            get { return sourceFile; }
            set
            {
                // Parameter counts and type are reset on every change so a failed path never shows
                // the previous file's values.
                sourceFile = value;
                inpNum = 0;
                outNum = 0;
                isUDFB = 0;
                if (String.IsNullOrWhiteSpace(value))
                {
                    Error = Properties.Resources.ImportProgramProperties_SourceFile_Empty_source_file_path;
                    return;
                }
                if (!File.Exists(value))
                {
                    Error = Properties.Resources.ImportProgramProperties_SourceFile_Invalid_source_file_path;
                    return;
                }
                if (DestinationProject != null)
                {
                    // Reads the file's inner name, parameter counts and UDFB flag into the backing
                    // fields for the read-only properties.
                    DestinationProject.GetImportProgramNameEx(sourceFile, out destinationDefaultName, ref inpNum, ref outNum, ref isUDFB);
                    // The destination name defaults to the file name without extension, which also
                    // runs name validation.
                    DestinationName = Path.GetFileNameWithoutExtension(sourceFile);
                }
                else
                {
                    Error = Properties.Resources.ShowModal_OK;
                }
                    
            }
        }

        /// <summary> Gets the program default name. </summary>
        /// <value> The default name. </value>
        [Browsable(true)]
        [Category("1. Source File")]
        [DisplayName("Program Default Name")]
        [Description("The program default name.")]
        [DynamicPropertyOrder(102)]
        [ReadOnly(true)]
        public string DestinationDefaultName
        {
            get { return destinationDefaultName; }
        }

        /// <summary> Gets the number of the program input parameters. </summary>
        /// <value> The input parameters number. </value>
        [Category("1. Source File")]
        [Browsable(true)]
        [DisplayName("Program Input Parameters Number")]
        [Description("The program input parameters number.")]
        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [DynamicPropertyOrder(103)]
        [ReadOnly(true)]
        public uint InputsNumber
        {
            get { return inpNum; }
        }

        /// <summary> Gets the number of the program output parameters. </summary>
        /// <value> The output parameters number. </value>
        [Category("1. Source File")]
        [Browsable(true)]
        [DisplayName("Program Output Parameters Number")]
        [Description("The program output parameters number.")]
        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [DynamicPropertyOrder(104)]
        [ReadOnly(true)]
        public uint OutputsNumber
        {
            get { return outNum; }
        }

        /// <summary> Gets the program type. </summary>
        /// <value> The program type. </value>
        [Category("1. Source File")]
        [Browsable(true)]
        [DisplayName("Program Type")]
        [Description("The program output parameters number.")]
        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [DynamicPropertyOrder(105)]
        [ReadOnly(true)]
        public string IsUDFB
        {
            get
            {
                // A UDFB flag wins; otherwise any input or output makes it a sub-program, e.g. 0
                // inputs and 1 output gives "Sub-Program".
                if (isUDFB == 1) return "UDFB";
                else if (inpNum > 0 || outNum > 0) return "Sub-Program";
                else return "Program";
            }
        }

        /// <summary> Gets or sets the destination program name. </summary>
        /// <value> The destination program name. </value>
        [Category("2. Destination Program")]
        [Browsable(true)]
        [DisplayName("Destination Program Name")]
        [Description("The destination program name.")]
        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [DynamicPropertyOrder(201)]
        public string DestinationName
        {
            get
            {
                return destinationName;
            }
            set
            {
                destinationName = value;
                // Each assignment revalidates and overwrites Error, replacing any earlier
                // source-file status.
                ValidateName(destinationName, this);
            }
        }

        /// <summary> Gets or sets the comment. </summary>
        /// <value> The destination program comment. </value>
        [Category("2. Destination Program")]
        [DisplayName("Destination Program Comment")]
        [Browsable(true)]
        [Description("The destination program comment.")]
        [RefreshProperties(System.ComponentModel.RefreshProperties.All)]
        [DynamicPropertyOrder(202)]
        public string DestinationComment { get; set; }

        /// <summary> Gets or sets the operation status. </summary>
        /// <value> The operation status. </value>
        [Category("3. Notes")]
        [DynamicPropertyOrder(301)]
        [DisplayName("Operation Status")]
        [Browsable(true)]
        [ReadOnly(true)]
        [Description("Add program status.")]
        public string Error { get; set; }

        /// <summary> Gets or sets the weak project to which the program is being added. </summary>
        /// <value> The destination project. </value>
        [Browsable(false)]
        public ProjectModel DestinationProject
        {
            // Returns null once the project has been collected, so callers must check it.
            get
            {
                if (weakDestinationProject == null || !weakDestinationProject.IsAlive)
                {
                    return null;
                }
                return (ProjectModel)weakDestinationProject.Target;
            }
            set
            {
                // Assigning null keeps the previous reference rather than clearing it.
                if (value != null)
                {
                    weakDestinationProject = new WeakReference(value);
                }
            }
        }

        /// <summary> Validates the program name. </summary>
        /// <param name="value"> The value. </param>
        /// <param name="errorProvider"> The error provider. </param>
        private void ValidateName(string value, IDataErrorProvider errorProvider)
        {
            // Checks run in order and the first failure sets Error; only a name passing all of
            // them sets the OK status.
            if (String.IsNullOrWhiteSpace(value))
            {
                errorProvider.Error = Properties.Resources.ValidateName_Program_name_is_empty;
                return;
            }
            // Length and first character are checked on the prepared name, symbols on the raw
            // input.
            string rawValue = value;
            value = GraphicModel.PrepareNameWithoutExtension(value);

            if (value.Length > ProjectModel.MaxPouNameLength)
            {
                errorProvider.Error = String.Format(Properties.Resources.ValidateName_Program_name_is_too_long, value);
                return;
            }
            // Index 0 is valid here because the whitespace check above rejects empty names.
            if (!Char.IsLetter(value[0]))
            {
                errorProvider.Error = String.Format(Properties.Resources.Program_name_must_to_start_from_letter, value);
                return;
            }
            if (rawValue.IndexOfAny(new[] { ' ', '\t', '-', '+', '*', '/', '\\', '\'', '"', '&', '~', '^', '<', '>', '[', ']', '(', ')', '!', '?', '.', ',', ':', ';' }) != -1)
            {
                errorProvider.Error = String.Format(Properties.Resources.Program_name_have_invalid_symbol, value);
                return;
            }
            // Duplicates are only detected while the destination project is still alive.
            if (DestinationProject != null && DestinationProject.ContainsProgram(value))
            {
                errorProvider.Error = String.Format(Properties.Resources.ValidateName_Program_already_exist, value);
                return;
            }
            errorProvider.Error = Properties.Resources.ShowModal_OK;
        }

        /// <summary> The program source file path. </summary>
        private string sourceFile;
        private string destinationDefaultName;
        private uint inpNum;
        private uint outNum;
        private uint isUDFB;
        private string destinationName;
        /// <summary> Weak storage for the destination project. </summary>
        private WeakReference weakDestinationProject;
    }
}
