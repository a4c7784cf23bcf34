using System;
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    /// <summary>
    /// Container for passing text downloadError arguments.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class DownloadErrorArgs : EventArgs
    {
        /// <summary>
        /// Gets the downloadError result object.
        /// </summary>
        public DownloadError Result { get; }

        /// <summary>
        /// Creates a new instance of the <see cref="DownloadErrorArgs"/> class.
        /// </summary>
        public DownloadErrorArgs(DownloadError result) {
            this.Result = result;
        }
    }
}
