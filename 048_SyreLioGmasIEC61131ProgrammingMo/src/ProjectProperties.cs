/*
 * Holds an editable snapshot of a project model's settings for a property grid. Assigning Project
 * copies the model's values into private fields and keeps the model only through a weak reference;
 * assigning null resets most fields to defaults. Each editable setter stores its value, sets
 * IsChanged and raises PropertyChanged, sometimes also for properties derived from it. Cycle
 * timing is always stored in microseconds, and CycleTimingUnits only decides how CycleTiming reads
 * and writes it. ModifyDynamicProperties prunes the descriptor list, based on the execution mode
 * and the hot-enable flag, and marks an invalid project name in the descriptions.
 */
using SyreLio.Core;
using SyreLio.Core.UI.DynamicProperty;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Helper.Tools;
using SyreLio.GmasIEC61131Programming.Model.Properties;
using SyreLio.GmasIEC61131Programming.Model.TypeEditors;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// The Project Properties dynamic-properties container.
    /// </summary>
    [TypeConverter(typeof(DynamicPropertySorter))]
    [TypeDescriptionProvider(typeof(DynamicTypeDescriptionProvider))]
    public class ProjectProperties : IProjectContainer, IProjectModelContainer, INotifyPropertyChanged
    {
        /// <summary>
        /// Define cycle timing microseconds minimum.
        /// </summary>
        [Browsable(false)]
        public const uint CycleTimingMinimum = 1000;

        /// <summary>
        /// Define cycle timing microseconds maximum.
        /// </summary>
        [Browsable(false)]
        public const uint CycleTimingMaximum = uint.MaxValue;

        /// <summary>
        /// Define the default value for the cycle timing in microseconds.
        /// </summary>
        [Browsable(false)]
        public const uint CycleTimingDefault = 5000;

        /// <summary>
        /// Backing fields for the edited values. They are loaded in the Project setter, and none of
        /// the setters here writes them back to the model.
        /// </summary>
        private string name;
        private string folder;
        private string comment;
        private ProjectConfiguration configuration;
        private RuntimeSystemType runtimeSystemType;
        /// <summary>
        /// Always in microseconds, whatever the display units. Zero means the project runs as fast
        /// as possible (see ExecutionMode).
        /// </summary>
        private uint cycleTiming;
        private ProjectCycleTimingUnits cycleTimingUnits;
        private bool separateSegmentUsing;
        private bool syntaxExtensionFB;
        private bool loadRetainVariables;
        private bool cycleSteppingMode;
        private bool isHotEnabled;
        private HotSizingItems hotSizing;
        /// <summary>
        /// A weak reference, so this holder does not keep the model alive. Project returns null
        /// once the target has been collected.
        /// </summary>
        private WeakReference projectModelRef;

        /// <summary>
        /// Initialize a new ProjectProperties instance.
        /// </summary>
        /// <param name="project">
        /// An optional instance of a ProjectModel.
        /// </param>
        public ProjectProperties(ProjectModel project = null)
        {
            // All initialization happens in the Project setter. With null, name, folder, comment,
            // cycleTiming and cycleTimingUnits keep their default field values.
            Project = project;
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets this Project Name.
        /// </summary>
        [Browsable(true)]
        [DisplayName("Name")]
        [RefreshProperties(RefreshProperties.All)]
        [DynamicPropertyOrder(101)]
        [Category("1. General")]
        [Description("The Project Name.")]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;

                // Needs a live Project. The new folder is a sibling of the model's folder, named
                // after the new name: with a model folder of C:\Work\Alpha and the name Beta,
                // folder becomes C:\Work\Beta. If the model folder is a root, the root itself is
                // the parent. The base is read from the model, not from the field, so repeated
                // renames stay under the same parent.
                DirectoryInfo info = new DirectoryInfo(Project.Folder);
                folder = FileHelper.CombinePath(info.Parent != null ? info.Parent.FullName : info.Root.FullName, name);

                // Marks the container as edited. The Project setter clears this flag after a fresh
                // load.
                IsChanged = true;

                // Folder is recomputed here. Build and OutputType are read live from the model, so
                // they are announced as well and the grid reloads all dependent rows.
                OnPropertyChanged("Name");
                OnPropertyChanged("Folder");
                OnPropertyChanged("Build");
                OnPropertyChanged("OutputType");
            }
        }

        /// <summary>
        /// Gets this Project Folder.
        /// </summary>
        [Description("The Project Folder.")]
        [Browsable(true)]
        [DynamicPropertyOrder(102)]
        [ReadOnly(true)]
        [Category("1. General")]
        [DisplayName("Folder")]
        public string Folder
        {
            get
            {
                return folder;
            }
        }

        /// <summary>
        /// Gets the current Project Build.
        /// </summary>
        [Browsable(true)]
        [DynamicPropertyOrder(103)]
        [DisplayName("Build")]
        [ReadOnly(true)]
        [Category("1. General")]
        [Description("The Project Build.")]
        public string Build
        {
            get
            {
                // Read from the model on each get. It falls back to a resource text once the model
                // is gone or was never set.
                if (Project != null)
                {
                    return Project.Version;
                }
                else
                {
                    return Resources.Model_Unknown;
                }
            }
        }

        /// <summary>
        /// Gets this Project Output Type.
        /// </summary>
        [Browsable(true)]
        [Description("The Project Output Type.")]
        [DynamicPropertyOrder(104)]
        [DisplayName("Output Type")]
        [Category("1. General")]
        [Editor(typeof(EnumTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [ReadOnly(true)]
        public ProjectOutputType OutputType
        {
            get
            {
                // Derived from the model on each read. Without a model it reports Application.
                if (Project != null && Project.IsLibrary)
                {
                    return ProjectOutputType.Library;
                }
                else
                {
                    return ProjectOutputType.Application;
                }
            }
        }

        /// <summary>
        /// Gets or sets this Project Comment.
        /// </summary>
        [DisplayName("Comment")]
        [DynamicPropertyOrder(105)]
        [Browsable(true)]
        [Description("The Project Comment.")]
        [Category("1. General")]
        public string Comment
        {
            get
            {
                return comment;
            }
            set
            {
                comment = value;
                IsChanged = true;

                OnPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// Gets or sets this Project Code Generation Configuration.
        /// </summary>
        [Editor(typeof(EnumTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DynamicPropertyOrder(201)]
        [Description("The Project Code Generation Configuration.")]
        [DisplayName("Code Generation")]
        [Browsable(true)]
        [Category("2. Runtime")]
        public ProjectConfiguration Configuration
        {
            get
            {
                return configuration;
            }
            set
            {
                configuration = value;
                IsChanged = true;

                OnPropertyChanged("Configuration");
            }
        }

        /// <summary>
        /// Gets or sets this Project Run Time System Type.
        /// </summary>
        [Category("2. Runtime")]
        [Description("Endianness of the Target system processor.")]
        [DynamicPropertyOrder(202)]
        [DisplayName("Runtime System Type")]
        [Browsable(false)]
        public RuntimeSystemType RuntimeSystemType
        {
            get
            {
                return runtimeSystemType;
            }
            set
            {
                runtimeSystemType = value;
                IsChanged = true;

                OnPropertyChanged("RuntimeSystemType");
            }
        }

        /// <summary>
        /// Gets or sets load retain variables on this Project start.
        /// </summary>
        [DisplayName("Load Retain Variables")]
        [DynamicPropertyOrder(203)]
        [Browsable(true)]
        [Description("Load Retain Variables at the Project start.")]
        [Category("2. Runtime")]
        public bool LoadRetainVariables
        {
            get
            {
                return loadRetainVariables;
            }
            set
            {
                loadRetainVariables = value;
                IsChanged = true;

                OnPropertyChanged("LoadRetainVariables");
            }
        }

        /// <summary>
        /// Gets or sets run this Project in the stepping mode.
        /// </summary>
        [DisplayName("Cycle Stepping Mode")]
        [Description("Start Project in the Cycle Stepping mode.")]
        [Browsable(true)]
        [Category("2. Runtime")]
        [DynamicPropertyOrder(204)]
        public bool CycleSteppingMode
        {
            get
            {
                return cycleSteppingMode;
            }
            set
            {
                cycleSteppingMode = value;
                IsChanged = true;

                OnPropertyChanged("CycleSteppingMode");
            }
        }

        /// <summary>
        /// Gets or sets the Complex variables segment usage.
        /// </summary>
        [Browsable(true)]
        [Category("2. Runtime")]
        [DisplayName("Complex Variables")]
        [Description("Store Complex Variables in a Separate Segment.")]
        [DynamicPropertyOrder(205)]
        public bool SeparateSegmentUsing
        {
            get
            {
                return separateSegmentUsing;
            }
            set
            {
                separateSegmentUsing = value;
                IsChanged = true;

                OnPropertyChanged("SeparateSegmentUsing");
            }
        }

        /// <summary>
        /// Gets or sets the Syntax extension for FB flag.
        /// </summary>
        [DynamicPropertyOrder(206)]
        [Browsable(true)]
        [DisplayName("Syntax extension for FB")]
        [Category("2. Runtime")]
        [Description("Use syntax extension for FB calls.")]
        public bool SyntaxExtensionFB
        {
            get
            {
                return syntaxExtensionFB;
            }
            set
            {
                syntaxExtensionFB = value;
                IsChanged = true;

                OnPropertyChanged("SyntaxExtensionFB");
            }
        }

        /// <summary>
        /// Gets or sets Enable Online Change option for this Project.
        /// </summary>
        [Category("2. Runtime")]
        [DisplayName("Online Change")]
        [Description("Enable Online Change capabilities.")]
        [RefreshProperties(RefreshProperties.All)]
        [DynamicPropertyOrder(207)]
        [Browsable(false)]
        public bool IsHotEnabled
        {
            get
            {
                return isHotEnabled;
            }
            set
            {
                isHotEnabled = value;
                IsChanged = true;

                OnPropertyChanged("IsHotEnabled");
            }
        }

        /// <summary>
        /// Gets or sets Hot Sizing for the specific data sizes and types in this Project.
        /// </summary>
        [DisplayName("Number of Allocated Variables")]
        [Browsable(false)]
        [Editor(typeof(HotSizingTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DynamicPropertyOrder(208)]
        [Category("2. Runtime")]
        [Description("Define the amount of memory to be allocated for each type of data in a Project with Online Change.")]
        public HotSizingItems HotSizing
        {
            get
            {
                return hotSizing;
            }
            set
            {
                hotSizing = value;
                IsChanged = true;

                OnPropertyChanged("HotSizing");
            }
        }

        /// <summary>
        /// Gets or sets Execution Mode for this Project.
        /// </summary>
        [Description("The Project Execution Mode.")]
        [Browsable(true)]
        [DynamicPropertyOrder(209)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("2. Runtime")]
        [DisplayName("Execution Mode")]
        public ProjectExecutionMode ExecutionMode
        {
            get
            {
                // No field backs this property. Any non-zero cycleTiming means Triggered, for
                // example 5000 µs.
                if (cycleTiming != 0)
                {
                    return ProjectExecutionMode.Triggered;
                }
                else
                {
                    return ProjectExecutionMode.RunAsFastAsPossible;
                }
            }
            set
            {
                // Choosing Triggered always resets the timing to CycleTimingDefault (5000 µs),
                // even if a different timing was set before. Choosing RunAsFastAsPossible stores
                // 0. Only ExecutionMode is announced, but RefreshProperties.All makes the grid
                // requery, and ModifyDynamicProperties then shows or hides CycleTiming and
                // CycleTimingUnits.
                cycleTiming = (value == ProjectExecutionMode.RunAsFastAsPossible) ? 0 : CycleTimingDefault;

                IsChanged = true;

                OnPropertyChanged("ExecutionMode");
            }
        }

        /// <summary>
        /// Gets and sets this Project Cycle Timing Value.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DynamicPropertyOrder(210)]
        [Category("2. Runtime")]
        [Description("The Project Cycle Timing.")]
        [Browsable(true)]
        [DisplayName("Cycle Timing")]
        public uint CycleTiming
        {
            get
            {
                // In millisecond mode the stored microseconds are divided by 1000 and rounded half
                // to even: 5000 gives 5, 2500 gives 2 and 3500 gives 4.
                if (cycleTimingUnits == ProjectCycleTimingUnits.Milliseconds)
                {
                    uint cycleTimingDl = (uint)Math.Round(cycleTiming / (double)CycleTimingMinimum, MidpointRounding.ToEven);

                    // A uint cannot be negative, so this branch only catches zero. Any stored
                    // value up to 500 µs rounds to 0 and is shown as 1 ms.
                    if (cycleTimingDl <= 0)
                    {
                        return 1;
                    }
                    else
                    {
                        return cycleTimingDl;
                    }
                }
                else
                {
                    return cycleTiming;
                }
            }
            set
            {
                // Millisecond input is scaled to microseconds, so 5 becomes 5000. Inputs above
                // 4294967 ms overflow a uint, and in an unchecked context the product wraps.
                cycleTiming = (cycleTimingUnits == ProjectCycleTimingUnits.Milliseconds) ? value * CycleTimingMinimum : value;

                // Anything under 1000 µs raises an error that names the project (so a live Project
                // is needed) and is clamped to 1000. With microsecond units an input of 200
                // therefore stores 1000. An input of 0 also lands on 1000, so this setter cannot
                // switch the project to RunAsFastAsPossible; only ExecutionMode can.
                if (cycleTiming < CycleTimingMinimum)
                {
                    MessageModelHelper.ShowErrorMessage(string.Format(Resources.Model_Cycle_Timing_cannot_be_low_then_X_Microseconds, CycleTimingMinimum), string.Format("{0} {1}", Resources.Model_Project, Project.Name));
                    cycleTiming = CycleTimingMinimum;
                }

                if (cycleTiming > CycleTimingMaximum)
                {
                    MessageModelHelper.ShowErrorMessage(string.Format(Resources.Model_Cycle_Timing_cannot_be_great_then_X_Microseconds, CycleTimingMaximum), string.Format("{0} {1}", Resources.Model_Project, Project.Name));
                    cycleTiming = CycleTimingMaximum;
                }

                IsChanged = true;

                OnPropertyChanged("CycleTiming");
            }
        }

        /// <summary>
        /// Gets and sets this Project Cycle Timing Units.
        /// </summary>
        [Category("2. Runtime")]
        [RefreshProperties(RefreshProperties.All)]
        [DynamicPropertyOrder(211)]
        [Description("The Project Cycle Timing Units.")]
        [Browsable(true)]
        [DisplayName("Cycle Timing Units")]
        public ProjectCycleTimingUnits CycleTimingUnits
        {
            get
            {
                return cycleTimingUnits;
            }
            set
            {
                // The stored microseconds are not converted here; only how CycleTiming interprets
                // them changes. For example, 5000 µs reads as 5 in Milliseconds and as 5000 in
                // Microseconds.
                cycleTimingUnits = value;
                IsChanged = true;

                OnPropertyChanged("CycleTimingUnits");
            }
        }

        /// <summary>
        /// Gets or sets the database client identifier for this Project.
        /// </summary>
        [Browsable(false)]
        public uint DatabaseClient
        {
            // Copied from the model on load and zeroed when Project is set to null. Setting it
            // does not mark IsChanged.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the database project identifier for this Project.
        /// </summary>
        [Browsable(false)]
        public uint DatabaseProject
        {
            get;
            set;
        }

        /// <summary>
        /// The ProjectModel that this instance describes.
        /// </summary>
        [Browsable(false)]
        public ProjectModel Project
        {
            get
            {
                // Returns null when no model was ever assigned, after null was assigned, or once
                // the model has been garbage-collected.
                if (projectModelRef == null || !projectModelRef.IsAlive)
                {
                    return null;
                }
                else
                {
                    return (ProjectModel)projectModelRef.Target;
                }
            }
            set
            {
                if (value == null)
                {
                    // The reset covers the database ids and the runtime flags. Name, folder,
                    // comment, the timing and its units keep whatever they held before.
                    DatabaseClient = 0;
                    DatabaseProject = 0;

                    projectModelRef = null;

                    configuration = ProjectConfiguration.Debug;
                    runtimeSystemType = RuntimeSystemType.BigEndian;
                    separateSegmentUsing = false;
                    isHotEnabled = false;
                    hotSizing = new HotSizingItems();
                    syntaxExtensionFB = false;
                    loadRetainVariables = false;
                    cycleSteppingMode = false;
                }
                else
                {
                    // Stored weakly, so this object never extends the model's lifetime.
                    projectModelRef = new WeakReference(value);

                    DatabaseClient = value.DatabaseClient;
                    DatabaseProject = value.DatabaseProject;

                    // Cleared before loading. The fields below are assigned directly, bypassing
                    // the property setters, so no PropertyChanged is raised and the freshly loaded
                    // state counts as unchanged.
                    IsChanged = false;
                    
                    // The display units are forced to Milliseconds on every load. The model's
                    // CycleTiming is copied straight into the microsecond field.
                    cycleTimingUnits = ProjectCycleTimingUnits.Milliseconds;
                    name = value.Name;
                    folder = value.Folder;
                    comment = value.Comment;
                    cycleTiming = value.CycleTiming;
                    configuration = value.ProjectConfiguration;
                    
                    runtimeSystemType = value.RuntimeSystemType;
                    separateSegmentUsing = value.SeparateSegmentUsing;
                    syntaxExtensionFB = value.SyntaxExtensionFB;

                    // Hot sizing is rebuilt as a new HotSizingItems from the model's sizing data
                    // and folder, rather than shared with the model.
                    isHotEnabled = value.IsHotEnabled();
                    hotSizing = new HotSizingItems(value.GetHotSizing(), value.Folder);
                    loadRetainVariables = value.LoadRetainVariables;
                    cycleSteppingMode = value.CycleSteppingMode;
                }
            }
        }

        /// <summary>
        /// Gets the value indicates that any dynamic-property changed since last update.
        /// </summary>
        [Browsable(false)]
        public bool IsChanged
        {
            get;
            // Set to true by the editable property setters. Only this class and its subclasses can
            // change it; the Project setter clears it when a model loads.
            protected set;
        }

        /// <summary>
        /// Gets this Project Cycle Timing Value only in Microseconds.
        /// </summary>
        [Browsable(false)]
        public uint CycleTimingInMicroseconds
        {
            get
            {
                // The raw stored value, independent of CycleTimingUnits. It is 0 when the project
                // runs as fast as possible.
                return cycleTiming;
            }
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Modify the dynamic propertied that describes this ProjectProperties.
        /// </summary>
        /// <param name="pdList">
        /// The PropertyDescriptorList instance.
        /// </param>
        public void ModifyDynamicProperties(PropertyDescriptorList pdList)
        {
            // Runs against the descriptor list the grid will show. In fast mode there is no timing
            // to edit, so both timing rows are removed. This relies on the RefreshProperties.All
            // attribute on ExecutionMode to be run again after a mode change.
            if (ExecutionMode == ProjectExecutionMode.RunAsFastAsPossible)
            {
                PropertyDescriptorHelper.RemovePropertyDescriptor(pdList, "CycleTiming");
                PropertyDescriptorHelper.RemovePropertyDescriptor(pdList, "CycleTimingUnits");
            }

            // The name is checked on each pass. On failure the validator's message, prefixed with
            // "Error: ", is passed to ChangePropertyDescriptions so the grid shows it.
            string projectValidateError = string.Empty;

            if (!ProjectModel.ValidateProjectName(name, out projectValidateError))
            {
                PropertyDescriptorHelper.ChangePropertyDescriptions(pdList, string.Format("Error: {0}", projectValidateError));
            }

            // The HotSizing row is kept only while Online Change is enabled. IsHotEnabled carries
            // RefreshProperties.All, so toggling it triggers this pruning again.
            if (!IsHotEnabled)
            {
                PropertyDescriptorHelper.RemovePropertyDescriptor(pdList, "HotSizing");
            }
        }

        #endregion

        #region Notification

        /// <summary>
        /// Raised when a dynamic-property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raise the PropertyChanged event
        /// </summary>
        /// <param name="propertyName">
        /// The dynamic-property name.
        /// </param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local before the null check, so a handler removed
            // between the check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
