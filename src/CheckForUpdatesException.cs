using System;
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    /// <summary>
    ///     The base exception for when the <c>Updater.CheckForUpdatesAsync()</c> method fails.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class CheckForUpdatesException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckForUpdatesException"/> class.
        /// </summary>
        public CheckForUpdatesException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckForUpdatesException"/> class.
        /// </summary>
        /// <param name="message">The exception's error message.</param>
        public CheckForUpdatesException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckForUpdatesException"/> class.
        /// </summary>
        /// <param name="message">The exception's error message.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public CheckForUpdatesException(string message, Exception innerException) : base(message, innerException) { }
    }
}
