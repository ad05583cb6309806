namespace DraleLix.Drive.EASComponents.Personality
{
    using System;

    using DraleLix.Drive.EASComponents.DriveCompiler;

    /// <summary>
    /// Drive parameter class.
    /// </summary>
    public class DriveParameterModel : DriveParameterBase
    {
        #region Fields

        /// <summary>
        /// The edit visual option.
        /// </summary>
        private bool edit;

        /// <summary>
        /// The grade.
        /// </summary>
        private string grade;

        /// <summary>
        /// The view visual option.
        /// </summary>
        private bool view;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the DriveParameterModel class.
        /// </summary>
        /// <param name="name">The Parameter Name.</param>
        /// <param name="description">The Description.</param>
        /// <param name="group">The Group.</param>
        /// <param name="grade">The Grade.</param>
        /// <param name="defaultValue">The Default Value.</param>
        /// <param name="valueType">The value type.</param>
        /// <param name="edit">Edit the parameter?.</param>
        /// <param name="view">View the parameter?.</param>
        public DriveParameterModel(string name, string description, int group, string grade, object defaultValue, Type valueType, bool edit, bool view)
        {
            this.ParameterName = name;
            this.Description = description;
            // The field is set directly because the Group setter is private to the base class.
            this.group = group;
            this.grade = grade;
            this.DefaultValue = defaultValue;
            this.ParamType = valueType;
            this.edit = edit;
            this.view = view;

            // Size 1 is the end-of-line character alone, so ActualSize is 0 for a plain parameter.
            this.Size = 1;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the index of this enum parameter based on enum Utils list.
        /// </summary>
        public int EnumIndex
        {
            get
            {
                // Computed on every read from the parameter name; nothing is cached.
                return Utils.GetEnumIndex(this.ParameterName);
            }
        }

        /// <summary>
        /// Gets the grade.
        /// </summary>
        public string Grade
        {
            get
            {
                return this.grade;
            }

            internal set
            {
                this.grade = value;
            }
        }

        /// <summary>
        /// Gets or sets the parameter default value.
        /// </summary>
        public override object DefaultValue { get; internal set; }

        /// <summary>
        /// Gets or sets the parameter max value.
        /// </summary>
        public double MaxValue { get; set; }

        /// <summary>
        /// Gets or sets the parameter min value.
        /// </summary>
        public double MinValue { get; set; }

        /// <summary>
        /// Gets a value indicating whether to view or not.
        /// </summary>
        public override bool View
        {
            get
            {
                return this.view;
            }

            internal set
            {
                this.view = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to edit or not.
        /// </summary>
        public bool Edit
        {
            get
            {
                return this.edit;
            }

            internal set
            {
                this.edit = value;
            }
        }

        #endregion
    }
}
