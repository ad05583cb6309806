using SyreLio.ErrorProcessing;
using System;

namespace SyreLio.GmasScriptManager.Model
{
    /// <summary>
    /// Represents an exception that has occurred during script execution.
    /// </summary>
    public class ScriptException : Exception
    {
        #region Members

        /// <summary>
        /// A failure is described either by a category, code and parameters or by a device error.
        /// Each constructor sets only its own group and leaves the other at its default.
        /// </summary>
        private string codeID;
        private string[] detailsParams;
        private MessageCategoryEnum category;

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the code ID.
        /// </summary>
        /// <value>
        /// The code ID.
        /// </value>
        public string CodeID
        {
            get { return codeID; }
            set { codeID = value; }
        }

        /// <summary>
        /// Gets or sets the details params.
        /// </summary>
        /// <value>
        /// The details params.
        /// </value>
        public string[] DetailsParams
        {
            get { return detailsParams; }
            set { detailsParams = value; }
        }

        /// <summary>
        /// Gets or sets the category.
        /// </summary>
        /// <value>
        /// The category.
        /// </value>
        public MessageCategoryEnum Category
        {
            get { return category; }
            set { category = value; }
        }

        /// <summary>
        /// Gets or sets the device error.
        /// </summary>
        /// <value>
        /// The device error.
        /// </value>
        public DeviceErrorMessage DeviceError { get; set; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptException"/> class.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="codeID">The code ID.</param>
        /// <param name="detailsParams">The details params.</param>
        public ScriptException(MessageCategoryEnum category, string codeID, params string[] detailsParams)
        {
            this.Category = category;
            this.CodeID = codeID;
            // With the params form, passing no details gives an empty array rather than null.
            this.DetailsParams = detailsParams;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptException"/> class.
        /// </summary>
        /// <param name="deviceError">The device error.</param>
        public ScriptException(DeviceErrorMessage deviceError)
        {
            // Category, CodeID and DetailsParams keep their defaults here, so DeviceError is the
            // only detail set.
            this.DeviceError = deviceError;
        }


    }
}
