using System;
using System.Diagnostics.CodeAnalysis;

namespace SyreLio.Recorder.Action.Exceptions
{
    /// <summary>
    /// Exception carrying a specified error message.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Standard Exception Code.")]
    [Serializable]
    public class SpecifiedMessageException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SpecifiedMessageException" /> class with the specified error message and inner exception.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public SpecifiedMessageException(string errorMessage, Exception inner)
            : base(errorMessage, inner)
        {
        }
    }
}
