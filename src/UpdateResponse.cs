using System;
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    /// <summary>
    ///     Represents a response from <c>Updater.CheckForUpdatesAsync()</c>,
    ///     which may include properties for a newer version of the software. 
    /// </summary>
    public class UpdateResponse
    {
        /// <summary>
        /// Gets whether or not a newer version exists on the server.
        /// </summary>
        public bool IsUpToDate()
        {
            return NextVersion == null || NextVersion.CompareTo(CurrentVersion) <= 0;
        }

        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            return "Update Response:\n" +
                $"  Next Version: {NextVersion}\n" +
                $"  Current Version: {CurrentVersion}\n" +
                $"  Release Notes URL: {ReleaseNotesURL}\n" +
                $"  Is Up-to-date: {IsUpToDate()}\n" +
                $"  Download Link: {DownloadLink}\n" +
                "  File Hash Code: " + FileHashCode + "\n" +
                "  Product: " + Product + "\n";
        }

        /// <summary>
        ///     The link to download the updated software from.
        /// </summary>
        internal Uri DownloadLink { get; set; }

        /// <summary>
        ///     Gets or sets the version number of the software on the server.
        /// </summary>
        public Version NextVersion { get; set; }
        
        /// <summary>
        ///     Gets or sets the CurrentVersion is used to compare with the NextVersion.
        /// </summary>
        public Version CurrentVersion { get; set; }

        /// <summary>Gets or sets the release notes url.</summary>
        public Uri ReleaseNotesURL { get; set; }

        internal string FileHashCode { get; set; }
        internal string Product { get; set; }
    }
}
