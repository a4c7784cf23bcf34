using System;
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    /// <summary>
    ///     The base exception for when the <c>Updater.InstallUpdate()</c> method fails. 
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class UnableToInstallUpdateException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnableToInstallUpdateException"/> class.
        /// </summary>
        public UnableToInstallUpdateException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnableToInstallUpdateException"/> class.
        /// </summary>
        /// <param name="message">The exception's error message.</param>
        public UnableToInstallUpdateException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnableToInstallUpdateException"/> class.
        /// </summary>
        /// <param name="message">The exception's error message.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public UnableToInstallUpdateException(string message, Exception innerException) : base(message, innerException) { }
    }
}
