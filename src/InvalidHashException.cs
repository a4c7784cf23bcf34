using System;
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    /// <summary>
    ///     Exception thrown when the hash value of a file does not match the expected value.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class InvalidHashException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidHashException"/> class.
        /// </summary>
        public InvalidHashException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidHashException"/> class.
        /// </summary>
        /// <param name="message">The exception's error message.</param>
        public InvalidHashException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidHashException"/> class.
        /// </summary>
        /// <param name="message">The exception's error message.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public InvalidHashException(string message, Exception innerException) : base(message, innerException) { }
    }
}
