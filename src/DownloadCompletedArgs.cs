using System;

namespace TorroTro
{
    /// <summary>
    /// Container for passing text completed arguments.
    /// </summary>
    public sealed class DownloadCompletedArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of the <see cref="DownloadCompletedArgs"/> class.
        /// </summary>
        public DownloadCompletedArgs() { }

        /// <summary>
        /// Gets the completed result object.
        /// </summary>
        public DownloadResult Result { get; set; }
    }
}
