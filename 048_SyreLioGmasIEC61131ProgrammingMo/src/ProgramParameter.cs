/*
 * Models one program parameter as an editable, observable object for a property grid: its name,
 * description, direction, data type, dimension and string length, plus a runtime value read
 * through the owning project. Setters raise PropertyChanged and most also run a validator. The
 * validators store error lists per property, and HasErrors, GetErrors and ErrorsChanged expose
 * them. The project is held weakly, and ReadValue and SubscribeToNotification build a variable and
 * group name from an instance path before delegating to it. ModifyDynamicProperties normalizes the
 * string length and hides StringLength for non-string types while change notifications are muted.
 */
namespace SyreLio.GmasIEC61131Programming.Model
{
    using SyreLio.Core.UI.DynamicProperty;
    using SyreLio.GmasIEC61131Programming.Helper.XML;
    using SyreLio.GmasIEC61131Programming.Model.Properties;
    using SyreLio.GmasIEC61131Programming.Model.TypeEditors;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing.Design;

    [TypeDescriptionProvider(typeof(DynamicTypeDescriptionProvider))]
    [TypeConverter(typeof(DynamicPropertySorter))]
    public class ProgramParameter : IProjectContainer, IProjectModelContainer, ICloneable, INotifyPropertyChanged, INotifyDataErrorInfo
    {
        private string name;
        private string description;
        private ProgramParameterAttribute attribute;
        private string dataType;
        private uint dimension;
        private StringLength stringLength;
        private uint id;
        /// <summary>
        /// Holds the last value read from the project; it starts as an empty string and is not part
        /// of equality.
        /// </summary>
        private string val;

        [field: NonSerialized]
        private WeakReference projectModel;
        
        [field: NonSerialized]
        private bool isModifyDynamic = false;
        
        /// <summary>
        /// Defaults give an unattached Input BOOL named "Param" with id, dimension and string
        /// length all 0.
        /// </summary>
        public ProgramParameter()
            : this(null, 0, "Param", string.Empty, ProgramParameterAttribute.Input, "BOOL", 0, 0)
        {
        }

        /// <summary>
        /// Fields are assigned directly, bypassing the setters, so no PropertyChanged or validation
        /// happens for initial values. The errors dictionary is created first because validation
        /// code expects it to exist.
        /// </summary>
        public ProgramParameter(ProjectModel project, uint id, string name, string description, ProgramParameterAttribute attribute, string dataType, uint dimension, uint stringLength)
        {
            validationErrors = new Dictionary<string, ICollection<string>>();
            Project = project;
            this.id = id;
            this.name = name;
            this.description = description;
            this.attribute = attribute;
            this.dataType = dataType;
            this.dimension = dimension;
            // The uint is cast straight to the enum, so a number with no named member is stored as
            // is.
            this.stringLength = (StringLength)stringLength;
            this.val = string.Empty;
        }

        #region Public Methods
        /// <summary>
        /// Copies the definition and Value but not validation errors or event handlers. The clone
        /// gets a fresh weak reference to the same project, so if the project was already collected
        /// its database ids come out as 0.
        /// </summary>
        public object Clone()
        {
            return new ProgramParameter(Project, ID, Name, Description, 
                                        Attribute, DataType, Dimension, (uint)StringLength) { Value = Value };
        }
        #endregion        

        #region Public Properties
        [Category("1. General")]
        [Browsable(true)]
        [Description("The Parameter Name.")]
        [DisplayName("Name")]
        [DynamicPropertyOrder(101)]
        public string Name
        {
            get { return name; }

            set
            {
                // Null or blank input is dropped silently: the old name stays, and no notification
                // or error is raised.
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }
                // Stores the trimmed text, so " X " becomes "X"; listeners see PropertyChanged
                // before ErrorsChanged from validation.
                value = value.Trim();
                name = value;
                NotifyPropertyChanged("Name");

                // Add validation to new value
                ValidateName();
            }
        }

        [Category("1. General")]
        [DisplayName("Description")]
        [Description("The Parameter Description.")]
        [Browsable(true)]
        [DynamicPropertyOrder(102)]
        public string Description
        {
            get { return description; }

            set
            {
                description = value;
                NotifyPropertyChanged("Description");
            }
        }

        [Editor(typeof(ProgramParameterAttributeTypeEditor), typeof(UITypeEditor))]
        [DynamicPropertyOrder(201)]
        [Browsable(true)]
        [Category("2. Definition")]
        [DisplayName("Direction")]
        [Description("The Parameter Direction.")]
        public ProgramParameterAttribute Attribute
        {
            get { return attribute; }

            set
            {
                attribute = value;
                NotifyPropertyChanged("Attribute");
            }
        }

        [DisplayName("Data Type")]
        [RefreshProperties(RefreshProperties.All)]
        [DynamicPropertyOrder(202)]
        [Category("2. Definition")]
        [Editor(typeof(ProgramParameterDataTypeEditor), typeof(UITypeEditor))]
        [Browsable(true)]
        [Description("The Parameter Data Type.")]
        public string DataType
        {
            get { return dataType; }

            set
            {
                // ValidateDataType records no error; it rewrites StringLength through its setter,
                // which in turn raises StringLength change and runs its validation.
                dataType = value;
                NotifyPropertyChanged("DataType");

                // Add validation to new value
                ValidateDataType();
            }
        }

        [Browsable(true)]
        [DynamicPropertyOrder(301)]
        [Description("The Parameter Dimension.")]
        [Category("3. Dimension")]
        [DisplayName("Dimension")]
        public uint Dimension
        {
            get { return dimension; }

            set
            {
                // The value is stored even when out of range; the validator only records an error.
                dimension = value;
                NotifyPropertyChanged("Dimension");

                // Add validation to new value
                ValidateDimension();
            }
        }

        [DynamicPropertyOrder(302)]
        [Browsable(true)]
        [Category("3. Dimension")]
        [DisplayName("String Length")]
        [Description("The String Length.")]
        [Editor(typeof(EnumTypeEditor), typeof(UITypeEditor))]
        public StringLength StringLength
        {
            get { return stringLength; }

            set
            {
                stringLength = value;
                NotifyPropertyChanged("StringLength");

                // Add validation to new value
                ValidateStringLength();
            }
        }

        [Browsable(false)]
        public uint ID
        {
            get { return id; }

            set
            {
                id = value;
                NotifyPropertyChanged("ID");
            }
        }

        [Browsable(false)]
        public string Value
        {
            get { return val; }

            set
            {
                val = value;
                NotifyPropertyChanged("Value");
            }
        }

        [Browsable(false)]
        public bool IsInputOrInOut
        {
            // True for Input and InOut; Output and any other direction give false.
            get { return IsInput || IsInOut; }
        }

        [Browsable(false)]
        public bool IsInput
        {
            get { return Attribute == ProgramParameterAttribute.Input; }
        }

        [Browsable(false)]
        public bool IsInOut
        {
            get { return Attribute == ProgramParameterAttribute.InOut; }
        }

        [Browsable(false)]
        public bool IsOutput
        {
            get { return Attribute == ProgramParameterAttribute.Output; }
        }

        [Browsable(false)]
        public string Label
        {
            get
            {
                // Example: Name "Speed" with Output gives "Speed <OUTPUT>"; unlisted directions
                // return the bare name.
                switch (Attribute)
                {
                    case ProgramParameterAttribute.Input:
                        return string.Format("{0} <INPUT>", Name);

                    case ProgramParameterAttribute.InOut:
                        return string.Format("{0} <IN/OUT>", Name);

                    case ProgramParameterAttribute.Output:
                        return string.Format("{0} <OUTPUT>", Name);

                    default:
                        return Name;
                }
            }
        }

        [Browsable(false)]
        public bool IsString
        {
            get
            {
                // Matches "String" in any casing under the invariant culture, so "STRING" and
                // "string" both count.
                return String.Compare(this.DataType, "String", StringComparison.InvariantCultureIgnoreCase) == 0;
            }
        }
        #endregion properties

        #region Methods
        [Browsable(false)]
        public bool IsReadOnlyProject
        {
            // Editing is blocked when there is no live project, when the project is read-only, or
            // when it is connected.
            get
            {
                if (Project == null)
                {
                    return true;
                }
                if (Project.ReadOnly)
                {
                    return true;
                }
                if (Project.IsProjectConnected)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Without a project or instance it returns empty and leaves Value unchanged. Otherwise it
        /// overwrites Value, raising PropertyChanged, with whatever the project returns.
        /// </summary>
        public string ReadValue(string instance)
        {
            if ((Project == null) || string.IsNullOrEmpty(instance))
            {
                return string.Empty;
            }
            string varName;
            string grpName;
            PrepareK5Names(instance, out varName, out grpName);
            Value = Project.GetStringValue(varName, grpName);
            return this.Value;
        }

        public bool SubscribeToNotification(string instance)
        {
            if ((Project == null) || string.IsNullOrEmpty(instance))
            {
                return false;
            }
            string varName;
            string grpName;
            PrepareK5Names(instance, out varName, out grpName);
            return Project.SubscribeToNotification(varName, grpName);
        }

        /// <summary>
        /// Only the first dot splits. Example with Name "In1": "Main" gives the group from "Main"
        /// and var "In1". "Main.FB1.X" gives the group from "Main" and var "FB1.X.In1".
        /// </summary>
        private void PrepareK5Names(string instance, out string varName, out string grpName)
        {
            int dotIndex = instance.IndexOf('.');
            if (dotIndex == -1)
            {
                grpName = FBItem.GrpNameToK5GrpName(instance);
                varName = Name;
                return;
            }
            grpName = FBItem.GrpNameToK5GrpName(instance.Substring(0, dotIndex));
            varName = string.Format("{0}{1}{2}", instance.Substring(dotIndex + 1), '.', Name);
        }

        /// <summary>
        /// Copied from the project when Project is assigned and reset to 0 when null is assigned;
        /// collection of the project does not reset them.
        /// </summary>
        [Browsable(false)]
        public uint DatabaseClient { get; set; }

        [Browsable(false)]
        public uint DatabaseProject { get; set; }

        [Browsable(false)]
        public ProjectModel Project
        {
            get
            {
                if ((projectModel == null) || !projectModel.IsAlive)
                {
                    return null;
                }
                return (ProjectModel)projectModel.Target;
            }

            set
            {
                if (value == null)
                {
                    projectModel = null;
                    DatabaseClient = 0;
                    DatabaseProject = 0;
                    return;
                }
                // A new WeakReference is created on each assignment, even for the same project.
                projectModel = new WeakReference(value);
                DatabaseClient = value.DatabaseClient;
                DatabaseProject = value.DatabaseProject;
            }
        }
        
        /// <summary>
        /// For a STRING type, a zero length is raised to F255. For any other type, the length is
        /// forced to F0 and the StringLength descriptor is removed so the grid does not show it.
        /// Only PropertyChanged is muted; the setter's validation and ErrorsChanged still run.
        /// </summary>
        public void ModifyDynamicProperties(PropertyDescriptorList pdList)
        {
            isModifyDynamic = true;

            if (string.Compare(this.DataType, "STRING", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (this.StringLength == 0)
                {
                    this.StringLength = StringLength.F255;
                }
            }
            else
            {
                this.StringLength = StringLength.F0;
                RemoveProperty(pdList, "StringLength");
            }
            isModifyDynamic = false;
        }

        private static void RemoveProperty(PropertyDescriptorList pdList, string name)
        {
            // Find is called with ignoreCase false, so the name must match exactly; a missing
            // descriptor is a no-op.
            PropertyDescriptor toRemove = pdList.Find(name, false);
            if (toRemove != null)
            {
                pdList.Remove(toRemove);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Returns early both when nobody is subscribed and while dynamic properties are being
        /// modified.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if ((PropertyChanged == null) || (isModifyDynamic))
            {
                return;
            }
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Requires identical runtime types, so a derived instance never equals a base one. Only
        /// definition fields are compared; ID, Value and project are ignored, so a clone compares
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (this.GetType() != obj.GetType())
            {
                return false;
            }

            ProgramParameter toCompare = (ProgramParameter)obj;

            return this.Name == toCompare.Name &&
                this.Description == toCompare.Description &&
                this.Attribute == toCompare.Attribute &&
                this.DataType == toCompare.DataType &&
                this.Dimension == toCompare.Dimension &&
                this.StringLength == toCompare.StringLength;
        }

        /// <summary>
        /// Hashes only Name, which equal parameters share, so it stays consistent with Equals; a
        /// null or empty name hashes to 0. The hash changes whenever Name is set.
        /// </summary>
        public override int GetHashCode()
        {
            if (!string.IsNullOrEmpty(this.Name))
            {
                return this.Name.GetHashCode();
            }
            return 0;
        }

        /// <summary>
        /// Object.Equals is used instead of comparing to null with == because that comparison would
        /// call this operator again and recurse.
        /// </summary>
        public static bool operator ==(ProgramParameter objA, ProgramParameter objB)
        {
            // If both are null, or both are same instance, return true.
            if (Object.Equals(objA, null) && Object.Equals(objB, null))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (Object.Equals(objA, null) || Object.Equals(objB, null))
            {
                return false;
            }

            // Return true if the fields match:
            return objA.Equals(objB);
        }

        public static bool operator !=(ProgramParameter objA, ProgramParameter objB)
        {
            return !(objA == objB);
        }
        #endregion

        #region INotifyDataErrorInfo

        /// <summary>
        /// Maps property name to its current error list; only properties with errors keep an entry,
        /// so HasErrors is true when any property has one.
        /// </summary>
        [field: NonSerialized]
        private readonly Dictionary<string, ICollection<string>> validationErrors;
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private void RaiseErrorsChanged(object sender, DataErrorsChangedEventArgs args)
        {
            var handler = this.ErrorsChanged;
            if (handler != null)
            {
                handler(sender, args);
            }
        }

        private void RaiseErrorsChanged(string propertyName)
        {
            this.RaiseErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
        }

        private void RaiseErrorsChanged(string propertyName, string error)
        {
            // Validators pass string.Empty when the value is valid; the single string is wrapped
            // in a list either way.
            this.RaiseErrorsChanged(propertyName, new List<string> { error });
        }

        /// <summary>
        /// A null or empty property name does nothing at all. Otherwise it either stores or removes
        /// the entry, and then always raises ErrorsChanged, even if nothing changed.
        /// </summary>
        private void RaiseErrorsChanged(string propertyName, ICollection<string> errors)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            if (!CollectionHelper.IsEmptyStringCollection(errors))
            {
                this.validationErrors[propertyName] = errors;
            }
            else
            {
                if (this.validationErrors.ContainsKey(propertyName))
                {
                    this.validationErrors.Remove(propertyName);
                }
            }

            this.RaiseErrorsChanged(propertyName);
        }

        public bool HasErrors
        {
            get { return (this.validationErrors.Count > 0); }
        }

        /// <summary>
        /// Returns null, not an empty sequence, for an empty name or for a property without errors;
        /// there are no object-level errors.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            if (!this.validationErrors.ContainsKey(propertyName))
            {
                return null;
            }

            return this.validationErrors[propertyName];
        }
        #endregion INotifyDataErrorInfo

        #region Validations

        /// <summary>
        /// Validates the name.
        /// </summary>
        private void ValidateName()
        {
            // Name validity is decided entirely by VariableProperties.ValidateName.
            string error = VariableProperties.ValidateName(Name) ? string.Empty : Resources.ProgramParameter_Name_is_not_valid;
            RaiseErrorsChanged("Name", error);
        }

        private void ValidateDataType()
        {
            // Each assignment goes through the StringLength setter, raising a notification and
            // running ValidateStringLength.
            if (IsString)
            {
                if (this.StringLength == 0)
                {
                    this.StringLength = StringLength.F255;
                }
            }
            else
            {
                this.StringLength = StringLength.F0;
            }
        }

        private void ValidateDimension()
        {
            // Example: 0 and 2 through 65534 pass; 1 fails, and so does 65535 or more.
            string error = Dimension > 65534 || Dimension == 1 ? Resources.ProgramParameter_Prameter_Dimension_value_is_not_valid_Possible_value_from_2_up_to_65534 : string.Empty;
            RaiseErrorsChanged("Dimension", error);
        }

        private void ValidateStringLength()
        {
            string error = string.Empty;
            if (IsString)
            {
                // The enum is checked by its numeric value, so a STRING with a length of 0 is an
                // error. Non-string types always clear the StringLength error.
                int value = (int)StringLength;
                if ((value < 1) || (value > 255))
                {
                    error = Resources.ProgramParameter_String_Length_must_be_a_value_from_1_to_255;
                }
            }
            RaiseErrorsChanged("StringLength", error);
        }
        #endregion Validations 
    }
}
