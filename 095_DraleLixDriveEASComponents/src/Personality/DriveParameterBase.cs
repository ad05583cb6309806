namespace DraleLix.Drive.EASComponents.Personality
{
    using System;

    using DraleLix.Common.EASComponents.Personality;

    /// <summary>
    /// Drive parameter base class.
    /// </summary>
    public abstract class DriveParameterBase : ParameterBase
    {
        #region Fields

        /// <summary>
        /// Parameter group.
        /// </summary>
        protected int group = int.MinValue;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DriveParameterBase" /> class.
        /// </summary>
        protected DriveParameterBase()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a basic name for array type (Name[0] ==> Name).
        /// </summary>
        public string ParameterNameBasic
        {
            get
            {
                // For "Name[0]" the index is 4 and the result is "Name"; a name with no bracket is
                // returned whole.
                int ind = this.ParameterName.IndexOf('[');

                // A null ParameterName throws at the IndexOf call above.
                if (ind == -1)
                {
                    return this.ParameterName;
                }
                else
                {
                    return this.ParameterName.Substring(0, ind);
                }
            }
        }

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        public abstract object DefaultValue { get; internal set; }

        /// <summary>
        /// Gets or sets a value indicating whether this parameter is read only.
        /// </summary>
        public override bool IsReadOnlyParameter { get; set; }

        /// <summary>
        /// Gets a value indicating whether to view or not.
        /// </summary>
        public abstract bool View { get; internal set; }

        /// <summary>
        /// Gets the personality group.
        /// </summary>
        public int Group
        {
            get
            {
                // Holds int.MinValue until a derived constructor assigns the field, marking a
                // group never set.
                return this.group;
            }

            private set
            {
                this.group = value;
            }
        }

        /// <summary>
        /// Gets the parameter actual data size (without the end-of-line character).
        /// </summary>
        public int ActualSize
        {
            get
            {
                // Size counts the end-of-line character, so Size 1 gives 0 and a Size of 0 gives
                // -1.
                return this.Size - 1;
            }
        }

        /// <summary>
        /// Gets the parameter data size (including the end-of-line character).
        /// </summary>
        public int Size { get; internal set; }

        #endregion
    }
}
