using System;

namespace Fdt.Transformers
{
    /// <summary>
    /// Thrown when an object cannot be turned into XML, or XML does not comply with the schema a
    /// transformer reads.
    /// </summary>
    public class FdtXmlTransformationException : Exception
    {
        /// <summary>
        /// Creates the exception with a message.
        /// </summary>
        /// <param name="message">What went wrong.</param>
        public FdtXmlTransformationException(string message) : base(message)
        {
        }

        /// <summary>
        /// Creates the exception with a message and the exception that caused it.
        /// </summary>
        /// <param name="message">What went wrong.</param>
        /// <param name="innerException">The cause.</param>
        public FdtXmlTransformationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
