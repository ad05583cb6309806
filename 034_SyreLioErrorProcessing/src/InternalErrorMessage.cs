using SyreLio.ErrorProcessing.Properties;
namespace SyreLio.ErrorProcessing
{
    /// <summary>
    /// Holds all data about a message to be shown to the user. The ErrorMessageWindow is bound to this object 
    /// </summary>
    public class InternalErrorMessage
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is error.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is error; otherwise, <c>false</c>.
        /// </value>
        public bool IsError { get; set; }
        /// <summary>
        /// Gets or sets the code ID.
        /// </summary>
        /// <value>
        /// The code ID.
        /// </value>
        public string CodeID { get; set; }
        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Gets or sets the details message.
        /// </summary>
        /// <value>
        /// The details message.
        /// </value>
        public string DetailsMessage { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is RTF resolution file.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is RTF resolution file; otherwise, <c>false</c>.
        /// </value>
        public bool IsRtfResolutionFile { get; set; }
        /// <summary>
        /// Gets or sets the resolution message.
        /// </summary>
        /// <value>
        /// The resolution message.
        /// </value>
        public string ResolutionMessage { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is ok cancel message.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is ok cancel message; otherwise, <c>false</c>.
        /// </value>
        public bool IsOkCancelMessage { get; set; }
        /// <summary>
        /// Gets or sets the ok cancel message.
        /// </summary>
        /// <value>
        /// The ok cancel message.
        /// </value>
        public string OkCancelMessage { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is close.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is close; otherwise, <c>false</c>.
        /// </value>
        public bool IsClose { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [reset button required].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [reset button required]; otherwise, <c>false</c>.
        /// </value>
        public bool ResetButtonRequired { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [reset button pressed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [reset button pressed]; otherwise, <c>false</c>.
        /// </value>
        public bool ResetButtonPressed{ get; set; }


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalErrorMessage"/> class
        /// </summary>
        public InternalErrorMessage()
        {
            // always false unless set otherwise for specific messages
            IsClose = false;
        }

        #endregion
    }
}
