namespace DraleLix.Drive.EASComponents.Personality
{
    using System;

    /// <summary>
    /// Drive parameter reserved buffer.
    /// </summary>
    public class DriveReservedBuffer : DriveParameterBase
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the DriveReservedBuffer class.
        /// </summary>
        /// <param name="name">The Reserved Buffer Name.</param>
        /// <param name="description">The Description.</param>
        /// <param name="size">The size of the buffer.</param>
        /// <param name="group">The group.</param>
        /// <param name="type">The type.</param>
        public DriveReservedBuffer(string name, string description, int size, int group, Type type)
        {
            this.ParameterName = name;
            this.Description = description;
            // Size here includes the end-of-line character, so a size of 10 gives an ActualSize of
            // 9.
            this.Size = size;
            this.group = group;
            this.ParamType = type;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the default value.
        /// </summary>
        public override object DefaultValue
        {
            get
            {
                // Reserved buffers have no default value; any read or write throws, so callers
                // must check the type before touching DefaultValue.
                throw new Exception("This is an empty implementation, you are not supposed to use it.");
            }

            internal set
            {
                throw new Exception("This is an empty implementation, you are not supposed to use it.");
            }
        }

        /// <summary>
        /// Gets a value indicating whether to edit or not.
        /// </summary>
        public bool Edit
        {
            // Declared with new rather than override, so it is always false and has no setter.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to view or not.
        /// </summary>
        public override bool View
        {
            get
            {
                // Always false, so reserved buffers never show in views; setting it throws.
                return false;
            }

            internal set
            {
                throw new Exception("This is an empty implementation, you are not supposed to use it.");
            }
        }

        #endregion
    }
}
