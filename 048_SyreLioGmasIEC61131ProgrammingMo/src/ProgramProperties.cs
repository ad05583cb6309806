/*
 * Holds the editable settings of one IEC 61131 program (name, comment, language, execution style,
 * enable flag, schedule, parent and parameters) so a property grid can show them, either for a
 * program still to be created or for an existing ProgramModel. The constructors either seed
 * defaults from a name and project or copy a model in through the Program setter. The Language and
 * ExecutionStyle setters keep Section in step through GetSection, while GetExecutionStyle maps a
 * stored model back to a style. ModifyDynamicProperties trims the descriptor list so each setting
 * appears once, editable or read-only, depending on whether the program exists, is read-only or is
 * a copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using SyreLio.Core.UI.DynamicProperty;
using SyreLio.GmasIEC61131Programming.Model.Properties;
using SyreLio.GmasIEC61131Programming.Model.TypeEditors;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// The class-level attributes hand type conversion and description to the DynamicProperty
    /// helpers, whose DynamicPropertyOrder attribute is set on each grid property below.
    /// </summary>
    [TypeConverter(typeof(DynamicPropertySorter))]
    [TypeDescriptionProvider(typeof(DynamicTypeDescriptionProvider))]
    public class ProgramProperties : IProjectContainer, IProjectModelContainer, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the grid properties; Section, IsReadOnly, IsCopyProgram and the
        /// database IDs are auto-properties instead.
        /// </summary>
        private ProjectModel    project;
        private ProgramModel    program;
        private ProgramLanguage    language;
        private ProgramExecutionStyle    executionStyle;
        private bool            enabled;
        private string            name;
        private string            parent;
        private string            comment;
        private ProgramSchedule    programSchedule;
        private ProgramParameters parameters;

        /// <summary>
        /// Only clears the two flags; every setting keeps its type default until a chained
        /// constructor or the Program setter fills it in.
        /// </summary>
        public ProgramProperties()
        {
            IsReadOnly    = false;
            IsCopyProgram = false;
        }

        /// <summary>
        /// Project is set first so the database IDs and IsReadOnly come from it, and Program = null
        /// leaves Parameters as an empty set.
        /// </summary>
        public ProgramProperties(string name, ProjectModel project = null) : this()
        {
            Project = project;
            Program = null;

            Name = name;

            Language = ProgramLanguage.ST;
            // ANY does not survive: the ExecutionStyle assignment below recomputes Section, so for
            // ST and MainProgram it ends as BEGIN.
            Section  = ProgramSection.ANY;

            Parent  = string.Empty;
            Comment = string.Empty;

            Enabled         = true;
            ExecutionStyle  = ProgramExecutionStyle.MainProgram;
            ProgramSchedule = new ProgramSchedule(1, 0);
        }

        /// <summary>
        /// The name is chosen before the chained constructor runs, so it is unique within the
        /// project when one is given.
        /// </summary>
        public ProgramProperties(ProjectModel project) : this(MakeNewProgramName(project), project)
        {
            // Invariant culture keeps the stamp's digits and separators independent of the user's
            // locale.
            Comment = "Added " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Every setting, including Project and therefore IsReadOnly, is copied from the model by
        /// the Program setter.
        /// </summary>
        public ProgramProperties(ProgramModel program) : this()
        {
            Program = program;
        }

        #region DynamicProperty

        /// <summary>
        /// Each editable grid property below has a ...ReadOnly twin with the same order, category
        /// and display name; ModifyDynamicProperties removes one of every pair, so the grid shows a
        /// single entry per setting. Setters raise PropertyChanged even when the value is
        /// unchanged.
        /// </summary>
        [DynamicPropertyOrder(101), Browsable(true), Category("General"), DisplayName("Name"), Description("The Program Name.")]
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }
        [DynamicPropertyOrder(101), Browsable(true), Category("General"), DisplayName("Name"),  Description("The Program Name."), ReadOnly(true)]
        public string NameReadOnly
        {
            get { return Name; }
        }

        [DynamicPropertyOrder(102), Browsable(true), Category("General"), DisplayName("Comment"), Description("The Program Comment.")]
        public string Comment
        {
            get { return comment; }
            set
            {
                comment = value;
                OnPropertyChanged("Comment");
            }
        }

        [DynamicPropertyOrder(102), Browsable(true), Category("General"), DisplayName("Comment"), Description("The Program Comment."), ReadOnly(true)]
        public string CommentReadOnly
        {
            get { return Comment; }
        }

        /// <summary>
        /// RefreshProperties.All makes a property grid query the property list again after an edit,
        /// so the visible properties can change with the language.
        /// </summary>
        [DynamicPropertyOrder(103), Browsable(true), Category("General"), DisplayName("Language"), Description("The Program Language."), 
         Editor(typeof(EnumTypeEditor), typeof(UITypeEditor)), RefreshProperties(RefreshProperties.All)]
        public ProgramLanguage Language
        {
            get { return language; }
            set
            {
                language = value;
                OnPropertyChanged("Language");
                // Section follows the language, e.g. MainProgram with SFC gives SFC, with ST gives
                // BEGIN; the current executionStyle field is used, so during construction it may
                // still be its default.
                Section = GetSection(executionStyle, language);
            }
        }
        [DynamicPropertyOrder(103), Browsable(true), Category("General"), DisplayName("Language"), Description("The Program Language."),
         Editor(typeof(EnumTypeEditor), typeof(UITypeEditor)), ReadOnly(true)]
        public ProgramLanguage LanguageReadOnly
        {
            get { return Language; }
        }

        /// <summary>
        /// Changing the style can add or remove Parameters, Parent, Enabled and ProgramSchedule in
        /// the grid, hence the full refresh.
        /// </summary>
        [DynamicPropertyOrder(104), Browsable(true), Category("General"), DisplayName("Program Type"), Description("The Program Type."), 
         Editor(typeof(ProgramExecutionStyleTypeEditor), typeof(UITypeEditor)), RefreshProperties(RefreshProperties.All)]
        public ProgramExecutionStyle ExecutionStyle
        {
            get { return executionStyle; }
            set
            {
                executionStyle = value;
                OnPropertyChanged("ExecutionStyle");
                // Example: switching to UDFB sets Section to UDFB whatever the language; ChildSFC
                // gives CHILD.
                Section = GetSection(executionStyle, language);
            }
        }
        [DynamicPropertyOrder(104), Browsable(true), Category("General"), DisplayName("Program Type"), Description("The Program Type."),
         Editor(typeof(ProgramExecutionStyleTypeEditor), typeof(UITypeEditor)), ReadOnly(true)]
        public ProgramExecutionStyle ExecutionStyleReadOnly
        {
            get { return ExecutionStyle; }
        }

        /// <summary>
        /// For a main program, Enabled decides whether the schedule is shown at all.
        /// </summary>
        [DynamicPropertyOrder(105), Browsable(true), Category("General"), DisplayName("Enabled"), Description("Executed in the cycle."), 
         RefreshProperties(RefreshProperties.All)]
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                OnPropertyChanged("Enabled");
            }
        }
        [DynamicPropertyOrder(105), Browsable(true), Category("General"), DisplayName("Enabled"), Description("Executed in the cycle."),
         ReadOnly(true)]
        public bool EnabledReadOnly
        {
            get { return Enabled; }
        }

        [DynamicPropertyOrder(106), Browsable(true), Category("General"), DisplayName("Program Schedule"), Description("Program schedule in the application cycle."), 
         RefreshProperties(RefreshProperties.All)]
        public ProgramSchedule ProgramSchedule
        {
            get { return programSchedule; }
            set
            {
                programSchedule = value;
                OnPropertyChanged("ProgramSchedule");
            }
        }
        [DynamicPropertyOrder(106), Browsable(true), Category("General"), DisplayName("Program Schedule"), Description("Program schedule in the application cycle."),
         ReadOnly(true)]
        public ProgramSchedule ProgramScheduleReadOnly
        {
            get { return ProgramSchedule; }
        }
        
        /// <summary>
        /// Only offered as an editable field for a new ChildSFC program; existing ChildSFC programs
        /// show the read-only twin.
        /// </summary>
        [DynamicPropertyOrder(107), Browsable(true), Category("General"), DisplayName("Parent"), Description("Parent SFC Program."), 
         Editor(typeof(ProgramParentsTypeEditor), typeof(UITypeEditor)), RefreshProperties(RefreshProperties.All)]
        public string Parent
        {
            get { return parent; }
            set
            {
                parent = value;
                OnPropertyChanged("Parent");
            }
        }
        [DynamicPropertyOrder(107), Browsable(true), Category("General"), DisplayName("Parent"), Description("Parent SFC Program."), ReadOnly(true)]
        public string ParentReadOnly
        {
            get { return Parent; }
        }

        /// <summary>
        /// Listed only for SubProgram and UDFB styles and has no read-only twin.
        /// </summary>
        [DynamicPropertyOrder(108), Browsable(true), Category("General"), DisplayName("Parameters"), Description("Sub Program or UDFB Parameters."), 
         Editor(typeof(ProgramParametersTypeEditor), typeof(UITypeEditor))]
        public ProgramParameters Parameters {
            get { return parameters; }
            set
            {
                parameters = value;
                OnPropertyChanged("Parameters");
            }
        }

        #endregion //DynamicProperty

        #region General

        /// <summary>
        /// The project of the program.
        /// </summary>
        [Browsable(false)]
        public ProjectModel Project
        {
            get { return project; }
            // Copies the project's database IDs and read-only flag so they stay available without
            // going through Project.
            set
            {
                project = value;
                // With no project the IDs become 0, but IsReadOnly keeps whatever value it already
                // had.
                if (project == null)
                {
                    DatabaseClient  = 0;
                    DatabaseProject = 0;
                }
                else
                {
                    DatabaseClient  = project.DatabaseClient;
                    DatabaseProject = project.DatabaseProject;
                    IsReadOnly      = project.ReadOnly;
                }
            }
        }

        ///<summary>
        /// The databaseClient ID in the gmas internal database.
        ///</summary>
        [Browsable(false)]
        public uint DatabaseClient { get; set; }

        ///<summary>
        /// The databaseProject ID in the gmas internal database.
        ///</summary>
        [Browsable(false)]
        public uint DatabaseProject { get; set; }

        [Browsable(false), RefreshProperties(RefreshProperties.All)]
        public ProgramModel Program
        {
            get { return program; }
            // The setters used here run in order: Language recomputes Section from the current
            // style, Project may change IsReadOnly, and the explicit Section assignments put back
            // the model's own section.
            set
            {
                program = value;
                if (program != null)
                {
                    Name        = program.Name;
                    Comment        = program.Comment;
                    Language    = program.ProgramLanguage;
                    Section        = program.ProgramSection;
                    Parent        = program.ParentProgramName;
                    Project        = program.Project;
                    Enabled        = program.Enabled;
                    // The ExecutionStyle setter recomputes Section from the derived style and the
                    // language, so the program's own section is restored afterwards.
                    ExecutionStyle = GetExecutionStyle(program);
                    Section        = program.ProgramSection;

                    ProgramSchedule = program.GetProgramSchedule();
                    // Parameters are read from the model, which IsEqual later compares against
                    // another model.
                    Parameters      = ProgramParameters.ObtainParameters(program);
                }
                else
                {
                    // Without a model the parameter set is a fresh empty one rather than the
                    // previous program's.
                    Parameters = new ProgramParameters(null);
                }
            }
        }

        [Browsable(false)]
        public bool IsNewProgram
        {
            // True both for a brand-new program and for one built by the name constructor before a
            // model is assigned.
            get { return Program == null; }
        }

        [Browsable(false)]
        public bool IsReadOnly { get; set; }

        [Browsable(false)]
        public bool IsCopyProgram { get; set; }
        
        /// <summary>
        /// Changes to Section raise no PropertyChanged event.
        /// </summary>
        [Browsable(false)]
        public ProgramSection Section { get; set; }

        #endregion //General

        /* ***********************************************************************************************************************************************/
        /*          public methodes    ********************************************************************************************************************/
        /* ***********************************************************************************************************************************************/

        #region public methodes

        public bool IsEqual(ProgramProperties val)
        {
            // Compares only the user-visible settings; Project, the database IDs and the flags are
            // ignored.
            if (val == null) return false;

            if(val.Name != Name ) return false;
            if(val.Comment != Comment ) return false;
            if(val.Language != Language ) return false;
            if(val.Section != Section ) return false;
            if(val.ExecutionStyle != ExecutionStyle ) return false;
            if(val.Enabled != Enabled ) return false;
            // Uses ProgramSchedule's overloaded operator, so two distinct schedule objects with
            // the same period and offset count as equal.
            if(val.ProgramSchedule != ProgramSchedule ) return false;
            if(val.Parent != Parent ) return false;

            // Parameters are compared only when both sides have a model and this one is a sub
            // program or UDFB; in every other case a parameter difference goes unnoticed.
            if(val.Program != null && Program != null)
            {
                if(Program.IsSubProgram() || Program.IsUDFB())
                {
                    if(Parameters.IsEqualParameters(val.Program) == false) return false;
                }
            }

            return true;
        }

        public bool IsSameProgramAlreadyExists()
        {
            // Looks up the current name as a key; without a project or program table the answer is
            // false.
            return (Project != null) && (Project.Programs != null) && Project.Programs.ContainsKey(name);
        }

        public void IntSection()
        {
            // Only fills in a section still at ANY, so a section taken from a model is never
            // overwritten.
            if(Section != ProgramSection.ANY) return;

            Section = GetSection(ExecutionStyle, Language);
        }

        public static ProgramExecutionStyle GetExecutionStyle(ProgramModel program)
        {
            // The sub-program check wins over the section, e.g. a sub program in section BEGIN
            // still maps to SubProgram.
            if (program.IsSubProgram()) 
                return ProgramExecutionStyle.SubProgram;
            
            switch (program.ProgramSection)
            {
                case ProgramSection.BEGIN  : return ProgramExecutionStyle.MainProgram;
                case ProgramSection.SFC    : return ProgramExecutionStyle.MainProgram;
                case ProgramSection.END    : return ProgramExecutionStyle.MainProgram;
                case ProgramSection.CHILD  : return ProgramExecutionStyle.ChildSFC;
                case ProgramSection.UDFB   : return ProgramExecutionStyle.UDFB;
            }
            
            // Any other section, such as ANY, falls back to MainProgram.
            return ProgramExecutionStyle.MainProgram;
        }

        public static ProgramSection GetSection(ProgramExecutionStyle style, ProgramLanguage language)
        {
            // Main and sub programs differ only in style, not section: both give SFC for SFC
            // language and BEGIN otherwise.
            switch (style)
            {
                case ProgramExecutionStyle.MainProgram : return language != ProgramLanguage.SFC ? ProgramSection.BEGIN : ProgramSection.SFC;
                case ProgramExecutionStyle.SubProgram  : return language != ProgramLanguage.SFC ? ProgramSection.BEGIN : ProgramSection.SFC;
                case ProgramExecutionStyle.UDFB        : return ProgramSection.UDFB;
                case ProgramExecutionStyle.ChildSFC    : return ProgramSection.CHILD;
            }
            
            // Reached only for a style value outside the four handled cases.
            return ProgramSection.BEGIN;
        }

        public static ProgramSection GetSection(ProgramProperties pp)
        {
            return GetSection(pp.ExecutionStyle, pp.Language);
        }

        public static string MakeNewProgramName(ProjectModel project)
        {
            // Without a project the base name is returned unchecked.
            string name = "NewPrg";

            if(project != null)
            {
                uint number = 0;
                // A program ID of 0 means the name is free; e.g. if NewPrg and NewPrg1 exist, the
                // loop stops at NewPrg2.
                while(project.GetProgramID(name) != 0)
                {
                    number ++;
                    name = "NewPrg" +  number;
                }
            }

            return name;
        }

        public static string ProgramExecutionStyleToString(ProgramExecutionStyle style)
        {
            // Maps each style to its localized display text, with unknown values shown as the
            // main-program text.
            switch (style)
            {
                case ProgramExecutionStyle.MainProgram    : return Resources.ProgramExecutionStyle_Main_Program;
                case ProgramExecutionStyle.SubProgram     : return Resources.ProgramExecutionStyle_Sub_Program;
                case ProgramExecutionStyle.UDFB           : return Resources.ProgramExecutionStyle_UDFB;
                case ProgramExecutionStyle.ChildSFC       : return Resources.ProgramExecutionStyle_Child_SFC_Program;
            }

            return Resources.ProgramExecutionStyle_Main_Program;
        }

        public static ProgramExecutionStyle ProgramExecutionStyleFromString(string style)
        {
            // Reverse of ProgramExecutionStyleToString by exact comparison with the same resource
            // strings; any unmatched text, including null, yields MainProgram.
            if(style == Resources.ProgramExecutionStyle_Main_Program)     return ProgramExecutionStyle.MainProgram;
            if(style == Resources.ProgramExecutionStyle_Sub_Program)      return ProgramExecutionStyle.SubProgram;
            if(style == Resources.ProgramExecutionStyle_UDFB)             return ProgramExecutionStyle.UDFB;
            if(style == Resources.ProgramExecutionStyle_Child_SFC_Program) return ProgramExecutionStyle.ChildSFC;

            return ProgramExecutionStyle.MainProgram;
        }

        #endregion //public methodes

        /* ***********************************************************************************************************************************************/
        /*          private methodes    *******************************************************************************************************************/
        /* ***********************************************************************************************************************************************/

        #region private methodes

        public void ModifyDynamicProperties(PropertyDescriptorList pdList)
        {
            // Besides filtering, this changes state: a ChildSFC style is only kept with SFC
            // language, so it falls back to MainProgram (and Section to BEGIN via the setter).
            if (ExecutionStyle == ProgramExecutionStyle.ChildSFC && Language != ProgramLanguage.SFC)
            {
                ExecutionStyle = ProgramExecutionStyle.MainProgram;
            }

            // Parameters are removed for every style other than SubProgram and UDFB.
            if (ExecutionStyle != ProgramExecutionStyle.SubProgram && ExecutionStyle != ProgramExecutionStyle.UDFB)
            {
                RemoveProperty(pdList, "Parameters");
            }

            // Existing program: language, style and editable parent are fixed, and name and
            // comment are editable unless the project is read-only.
            if (Program != null)
            {
                RemoveProperty(pdList, IsReadOnly ? "Name" : "NameReadOnly");
                RemoveProperty(pdList, IsReadOnly ? "Comment" : "CommentReadOnly");
                RemoveProperty(pdList, "Language");
                RemoveProperty(pdList, "ExecutionStyle");
                RemoveProperty(pdList, "Parent");

                // The parent is still shown, read-only, for a child SFC program.
                if (executionStyle != ProgramExecutionStyle.ChildSFC)
                {
                    RemoveProperty(pdList, "ParentReadOnly");
                }

                if (executionStyle == ProgramExecutionStyle.MainProgram)
                {
                    RemoveProperty(pdList, IsReadOnly ? "Enabled" : "EnabledReadOnly");

                    // A disabled main program shows neither schedule entry; an enabled one shows
                    // the twin matching IsReadOnly.
                    if (Enabled)
                    {
                        RemoveProperty(pdList, IsReadOnly ? "ProgramSchedule" : "ProgramScheduleReadOnly");
                    }
                    else
                    {
                        RemoveProperty(pdList, "ProgramSchedule");
                        RemoveProperty(pdList, "ProgramScheduleReadOnly");
                    }
                }
                else
                {
                    // Sub programs, UDFBs and child SFCs are not scheduled, so both Enabled and
                    // schedule pairs go.
                    RemoveProperty(pdList, "Enabled");
                    RemoveProperty(pdList, "EnabledReadOnly");
                    
                    RemoveProperty(pdList, "ProgramSchedule");
                    RemoveProperty(pdList, "ProgramScheduleReadOnly");
                }
            }
            else
            {
                // New program: name and comment are editable, the style is chosen freely, and only
                // the Language pair depends on copying.
                RemoveProperty(pdList, "NameReadOnly");
                RemoveProperty(pdList, "CommentReadOnly");
                // A copied program keeps its language read-only; a fresh one lets the user pick
                // it.
                RemoveProperty(pdList, IsCopyProgram ? "Language" : "LanguageReadOnly");
                RemoveProperty(pdList, "ExecutionStyleReadOnly");
                RemoveProperty(pdList, "ParentReadOnly");
                
                // Parent stays editable only for a new child SFC program.
                if (executionStyle != ProgramExecutionStyle.ChildSFC)
                {
                    RemoveProperty(pdList, "Parent");
                }

                if (executionStyle == ProgramExecutionStyle.MainProgram)
                {
                    // For a new main program, Enabled is always editable and the schedule appears
                    // only while enabled.
                    RemoveProperty(pdList, "EnabledReadOnly");

                    if (Enabled)
                    {
                        RemoveProperty(pdList, "ProgramScheduleReadOnly");
                    }
                    else
                    {
                        RemoveProperty(pdList, "ProgramSchedule");
                        RemoveProperty(pdList, "ProgramScheduleReadOnly");
                    }
                }
                else
                {
                    RemoveProperty(pdList, "Enabled");
                    RemoveProperty(pdList, "EnabledReadOnly");
                    
                    RemoveProperty(pdList, "ProgramSchedule");
                    RemoveProperty(pdList, "ProgramScheduleReadOnly");
                }
            }
        }

        private static void RemoveProperty(PropertyDescriptorList pdList, string name)
        {
            // Case-sensitive lookup; a name not in the list is silently ignored, so removing an
            // already removed twin is harmless.
            var pd = pdList.Find(name, false);
            if(pd != null) pdList.Remove(pd);
        }

        #endregion //private methodes

        /* ***********************************************************************************************************************************************/
        /*          INotifyPropertyChanged Interface    **************************************************************************************************/
        /* ***********************************************************************************************************************************************/

        #region INotifyPropertyChanged Interface

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised only when there are subscribers; the property name passed is the grid property's
        /// name.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        
        #endregion //INotifyPropertyChanged Interface
    }
}
