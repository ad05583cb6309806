/*
 * Holds the property-grid view of one program variable: name, description, group, data type,
 * dimension, string length and initial value, plus hidden database identifiers copied from the
 * owning project. Each editable property has a read-only twin with the same category, display name
 * and order, and ModifyDynamicProperties removes one of each pair according to ReadOnly. Changing
 * DataType or Dimension recomputes InitialValue through PrepareInitialValue, which yields an empty
 * string until Project is set. Static helpers check a variable name and decide whether a variable
 * may be created in a project, and equality compares the user-visible values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Xaml;
using System.Xml.Serialization;
using SyreLio.Core.UI.DynamicProperty;
using SyreLio.GmasIEC61131Programming.Model.TypeEditors;

namespace SyreLio.GmasIEC61131Programming.Model {
  /// <summary>
  /// creates class for input variable in a list of parameter properties
  /// </summary>
  [TypeDescriptionProvider(typeof(DynamicTypeDescriptionProvider))]
  [TypeConverter(typeof(DynamicPropertySorter))]
  public class VariableProperties : IProjectContainer, IProjectModelContainer {
    #region Constructor

    /// <summary>
    /// constructs a variable properties
    /// </summary>
    /// <param name="name">name of variable</param>
    /// <param name="group">group of variable</param>
    /// <param name="dataType">data type of variable</param>
    /// <param name="dimension">dimension of variable</param>
    /// <param name="stringLength">string length</param>
    /// <param name="attribute">attribute of the input variable</param>
    /// <param name="initValue">Initialization value </param>
    public VariableProperties(string name, string desctiption, string group, string dataType, string dimension, uint stringLength, uint attribute, string initValue, ProjectModel project = null, bool readOnly = false) {
      Name = name;
      Description = desctiption;
      Group      = group;
      // The backing fields are written directly so the DataType and Dimension setters do not run;
      // the caller's initValue is then assigned as given rather than recomputed.
      this.dataType    = dataType;
      this.dimension   = dimension;
      // The cast does not check the range, so a number matching no StringLength member is kept as
      // that raw value.
      StringLength     = (StringLength)stringLength;
      Attribute        = attribute;
      InitialValue     = initValue;
      Project          = project;
      ReadOnly         = readOnly;
    }
    #endregion

    #region VariableProperties
    [Category("1. General")]
    [Browsable(true)]
    [DisplayName("Name")]
    [Description("The Variable Name.")]
    [DynamicPropertyOrder(101)]
    public string Name { get; set; }
		
		/// <summary>
		/// Shares display name and order 101 with Name, so whichever of the two survives
		/// ModifyDynamicProperties appears in the same grid row.
		/// </summary>
		[Category("1. General")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DisplayName("Name")]
		[Description("The Variable Name.")]
		[DynamicPropertyOrder(101)]
		public string NameReadOnly { get { return Name; } }

    [Category("1. General")]
    [Browsable(true)]
    [DisplayName("Description")]
    [Description("The Variable Description.")]
    [DynamicPropertyOrder(102)]
    public string Description { get; set; }
    /// <summary>
    /// Backing field for DataType, also written directly by the constructor.
    /// </summary>
    private string dataType;
    [Category("2. Definition")]
    [Browsable(true)]
    [DisplayName("Group")]
    [Description("The Variable Group.")]
    [DynamicPropertyOrder(201)]
    [Editor(typeof(ProjectGroupsTypeEditor), typeof(UITypeEditor))]
    public string Group { get; set; }

    [Category("2. Definition")]
    [Browsable(true)]
    [DisplayName("Group")]
    [Description("The Variable Group.")]
    [ReadOnly(true)]
    [DynamicPropertyOrder(201)]
    [Editor(typeof(ProjectGroupsTypeEditor), typeof(UITypeEditor))]
    public string GroupReadOnly { get { return Group; } }

    [Category("2. Definition")]
    [Browsable(true)]
    [DisplayName("Data Type")]
    [Description("The Variable Data Type.")]
    [DynamicPropertyOrder(202)]
    [Editor(typeof(ProgramParameterDataTypeEditor), typeof(UITypeEditor)), RefreshPropertiesAttribute(RefreshProperties.All)]
    public string DataType {
      get { return dataType; }
      // Any initial value the user typed is replaced by a default for the new type;
      // RefreshProperties.All on the property makes the grid re-read the changed InitialValue.
      set {
        dataType = value;
        InitialValue = PrepareInitialValue(Project, DataType, Dimension);
      }
    }

    [Category("2. Definition")]
    [Browsable(true)]
    [DisplayName("Data Type")]
    [Description("The Variable Data Type.")]
    [ReadOnly(true)]
    [DynamicPropertyOrder(202)]
    [Editor(typeof(ProgramParameterDataTypeEditor), typeof(UITypeEditor)), RefreshPropertiesAttribute(RefreshProperties.All)]
    public string DataTypeReadOnly { get { return DataType; } }

    [Category("2. Definition")]
    [Browsable(true)]
    [DisplayName("Initial Value")]
    [Description("The Variable Initial Value.")]
    [DynamicPropertyOrder(203)]
    public string InitialValue { get; set; }

    /// <summary>
    /// Backing field for Dimension, also written directly by the constructor.
    /// </summary>
    private string dimension;
    [Category("3. Dimension")]
    [Browsable(true)]
    [DisplayName("Dimension")]
    [Description("The Parameter Dimension. Possible value: Dim1,[Dim2,Dim3], where Dim from 2 up to 65534")]
    [DynamicPropertyOrder(301)]
    [RefreshProperties(RefreshProperties.All)]
    public string Dimension {
      get { return dimension; }
      // As with DataType, setting the dimension replaces InitialValue with a default sized for the
      // new dimension.
      set {
        dimension = value;
        InitialValue = PrepareInitialValue(Project, DataType, Dimension);
      }
    }

    [Category("3. Dimension")]
    [Browsable(true)]
    [DisplayName("Dimension")]
    [Description("The Parameter Dimension. Possible value: Dim1,[Dim2,Dim3], where Dim from 2 up to 65534")]
    [DynamicPropertyOrder(301)]
    [RefreshProperties(RefreshProperties.All)]
    [ReadOnly(true)]
    public string DimensionReadOnly { get { return Dimension; } }

    /// <summary>
    /// Only meaningful for STRING: ModifyDynamicProperties forces F0 for other types and replaces
    /// F0 with F255 for STRING.
    /// </summary>
    [Category("3. Dimension")]
    [Browsable(true)]
    [DisplayName("String Length")]
    [Description("The String Length. Maximal value is 255.")]
    [DynamicPropertyOrder(302)]
    [Editor(typeof(Core.UI.DynamicProperty.EnumTypeEditor), typeof(UITypeEditor))]
    public StringLength StringLength { get; set; }

    [Category("3. Dimension")]
    [Browsable(true)]
    [DisplayName("String Length")]
    [Description("The String Length. Maximal value is 255.")]
    [DynamicPropertyOrder(302)]
    [ReadOnly(true)]
    [Editor(typeof(Core.UI.DynamicProperty.EnumTypeEditor), typeof(UITypeEditor))]
    public StringLength StringLengthReadOnly { get { return StringLength; } }
    #endregion
    /// <summary>
    /// Filled by the Project setter; both stay 0 while no project is assigned.
    /// </summary>
    [Browsable(false)]
    public uint DatabaseClient { get; set; }
    [Browsable(false)]
    
    public uint DatabaseProject { get; set; }
    private ProjectModel projectModel;
    [Browsable(false)]
    public ProjectModel Project {
      get {
        return projectModel;
      }
      // The identifiers are copied at assignment, so later changes to the project's own values are
      // not picked up until Project is assigned again.
      set {
        projectModel = value;
        if (value == null) {
          DatabaseClient  = 0;
          DatabaseProject = 0;
          return;
        }
        DatabaseClient  = value.DatabaseClient;
        DatabaseProject = value.DatabaseProject;
      }
    }
    [Browsable(false)]
    public uint Attribute { get; set; }

    /// <summary>
    /// Chooses which set of twin properties ModifyDynamicProperties keeps.
    /// </summary>
    [Browsable(false)]
    public bool ReadOnly { get; set; } = false;

    /// <summary>
    /// In read-only mode the editable properties are removed and the *ReadOnly twins stay;
    /// otherwise the twins are removed. Besides filtering, it also changes StringLength, so showing
    /// the object can alter its state and Equals results.
    /// </summary>
    public void ModifyDynamicProperties(PropertyDescriptorList pdList) {
      if (ReadOnly) {
        RemoveProperty(pdList, "Name");
        RemoveProperty(pdList, "Group");
        RemoveProperty(pdList, "DataType");
        RemoveProperty(pdList, "Dimension");
        RemoveProperty(pdList, "StringLength");
        // The comparison is case-insensitive; a null DataType compares unequal and is handled as a
        // non-string type, which resets the length to F0 and hides its row.
        if (String.Compare(DataType, "STRING", StringComparison.OrdinalIgnoreCase) == 0) {
          if (StringLength == Model.StringLength.F0) {
            StringLength = Model.StringLength.F255;
          }
        }
        else {
          StringLength = Model.StringLength.F0;
          RemoveProperty(pdList, "StringLengthReadOnly");
        }
      }
      else {
        RemoveProperty(pdList, "NameReadOnly");
        RemoveProperty(pdList, "GroupReadOnly");
        RemoveProperty(pdList, "DataTypeReadOnly");
        RemoveProperty(pdList, "DimensionReadOnly");
        RemoveProperty(pdList, "StringLengthReadOnly");
        if (String.Compare(DataType, "STRING", StringComparison.OrdinalIgnoreCase) == 0) {
          if (StringLength == Model.StringLength.F0) {
            StringLength = Model.StringLength.F255;
          }
        }
        else {
          StringLength = Model.StringLength.F0;          
          RemoveProperty(pdList, "StringLength");
        }
      }
    }

    /// <summary>
    /// Looks the descriptor up by exact, case-sensitive name; a name not in the list is ignored.
    /// </summary>
    private static void RemoveProperty(PropertyDescriptorList pdList, string name) {
      var removedField = pdList.Find(name, false);
      if (removedField != null)
        pdList.Remove(removedField);   
    }
    #region IEquatable

    /// <summary>
    /// Compares the seven visible values with ordinal string equality; ReadOnly, Attribute, Project
    /// and the database identifiers are not part of equality, and the GetType check keeps a derived
    /// instance from ever equalling a base one.
    /// </summary>
    public override bool Equals(object obj) {
      if(obj == null) {
        return false;
      }
      if(this.GetType() != obj.GetType()) {
        return false;
      }
      VariableProperties vp = (VariableProperties)obj;
      return (Name == vp.Name) &&
          (Group == vp.Group) &&
          (DataType == vp.DataType) &&
          (Dimension == vp.Dimension) &&
          (Description == vp.Description) &&
          (this.StringLength == vp.StringLength) && 
          (this.InitialValue == vp.InitialValue);
    }

    /// <summary>
    /// Hashes Name alone, which stays consistent with Equals because equal objects have equal
    /// names; a null or empty name hashes to 0.
    /// </summary>
    public override int GetHashCode() {
      if(string.IsNullOrEmpty(Name)) {
        return 0;
      }
      return this.Name.GetHashCode();
    }

    /// <summary>
    /// object.Equals is used for the null checks so this overloaded == is not called again from
    /// inside itself.
    /// </summary>
    public static bool operator ==(VariableProperties objA, VariableProperties objB) {
      if(object.Equals(objA, null) && object.Equals(objB, null)) {
        return true;
      }
      else if(object.Equals(objA, null) || object.Equals(objB, null)) {
        return false;
      }
      else {
        return objA.Equals(objB);
      }
    }

    public static bool operator !=(VariableProperties objA, VariableProperties objB) {
      return !(objA == objB);
    }

    #endregion

    /// <summary>
    /// Returns an empty string when there is no project or when the type is not in the list below
    /// (STRING included). For a blank dimension dimCount stays 0 and the plain literal is returned,
    /// e.g. "INT" gives "INT#0".
    /// </summary>
    public static string PrepareInitialValue(ProjectModel project,string dataType, string dimension) {
      if (project == null) {
        return string.Empty;
      }
      uint dimCount = 0;
      if (!string.IsNullOrWhiteSpace(dimension))
        VariableModel.ParseVariableDimensions(dimension, out dimCount);
        string initialValue;
        if (string.Compare("BOOL", dataType, StringComparison.InvariantCultureIgnoreCase) == 0)
          initialValue = "TRUE";
        else if (string.Compare("BYTE", dataType, StringComparison.InvariantCultureIgnoreCase) == 0)
          initialValue = "BYTE#0";
        else if (string.Compare("WORD", dataType, StringComparison.InvariantCultureIgnoreCase) == 0)
          initialValue = "WORD#0";
        else if (string.Compare("DWORD", dataType, StringComparison.InvariantCultureIgnoreCase) == 0)
          initialValue = "DWORD#0";
        else if (string.Compare("LWORD", dataType, StringComparison.InvariantCultureIgnoreCase) == 0)
          initialValue = "LWORD#0";
        else if (string.Compare("REAL", dataType, StringComparison.InvariantCultureIgnoreCase) == 0)
          initialValue = "REAL#0";
        else if (string.Compare("LREAL", dataType, StringComparison.InvariantCultureIgnoreCase) == 0)
          initialValue = "LREAL#0";
        else if (string.Compare("INT", dataType, StringComparison.InvariantCultureIgnoreCase) == 0)
          initialValue = "INT#0";
        else if (string.Compare("DINT", dataType, StringComparison.InvariantCultureIgnoreCase) == 0)
          initialValue = "DINT#0";
        else if (string.Compare("LINT", dataType, StringComparison.InvariantCultureIgnoreCase) == 0)
          initialValue = "LINT#0";
        else if (string.Compare("SINT", dataType, StringComparison.InvariantCultureIgnoreCase) == 0)
          initialValue = "SINT#0";
        else  if (string.Compare("UINT", dataType, StringComparison.InvariantCultureIgnoreCase) == 0)
          initialValue = "UINT#0";
        else if (string.Compare("UDINT", dataType, StringComparison.InvariantCultureIgnoreCase) == 0)
          initialValue = "UDINT#0";
        else if (string.Compare("ULINT", dataType, StringComparison.InvariantCultureIgnoreCase) == 0)
          initialValue = "ULINT#0";
        else if (string.Compare("USINT", dataType, StringComparison.InvariantCultureIgnoreCase) == 0)
          initialValue = "USINT#0";
      
        else {
          return string.Empty;
        }

        // A count above 1 wraps the literal as a repeat count: dimCount 3 with BOOL gives
        // "3(TRUE)"; a count of 1 returns the scalar literal.
        if (dimCount > 1)
          return string.Format("{0}({1})", dimCount, initialValue);
      
      return initialValue;
    }
      
    /// <summary>
    /// A name passes only if it is not blank, holds nothing but letters, digits and underscores,
    /// and starts with a letter or underscore: "_a1" passes, "1a" and "a-b" fail. char.IsLetter
    /// also accepts non-ASCII letters.
    /// </summary>
    public static bool ValidateName(string value) {
      if(string.IsNullOrWhiteSpace(value)) {
        return false;
      }
      if(value.Any(c => !char.IsLetter(c) && !char.IsDigit(c) && '_' != c)) {
        return false;
      }
      return char.IsLetter(value[0]) || value[0] == '_';
    }

    public bool ValidateName() {
      return ValidateName(Name);
    }
   
    /// <summary>
    /// Fails without a project or for an invalid name, and succeeds when no variable of that name
    /// exists. An existing name may be reused only when that variable is local, lies in another
    /// group, and the new group is neither "(Global)" nor "(Retain)"; group names are compared
    /// case-insensitively.
    /// </summary>
    public static bool CanCreateVariable(string name, string group, ProjectModel project) {
      if(project == null) {
       return false;
      }
      if(!ValidateName(name)) {
        return false;
      }
      VariableModel variable = VariableModel.FindVariable(name, project);
      if(variable == null) {
        return true;
      }
      if(String.Compare(group, "(Global)", StringComparison.InvariantCultureIgnoreCase) == 0) {
        return false;
      }
      if(String.Compare(group, "(Retain)", StringComparison.InvariantCultureIgnoreCase) == 0) {
        return false;
      }
      if(String.Compare(group, variable.GroupName, StringComparison.InvariantCultureIgnoreCase) == 0) {
        return false;
      }
      if(!variable.IsLocalVariable) {
        return false;
      }
      return true;
    }
   
    /// <summary>
    /// Checks the object's current Name, Group and Project, so it returns false while Project is
    /// null.
    /// </summary>
    public bool CanCreateVariable() {
      return CanCreateVariable(Name, Group, Project);
    }
  }
}
