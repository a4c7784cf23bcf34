using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    /// <summary>
    /// A data contract that defines the result of a download.
    /// </summary>
    public sealed class DownloadResult
    {
        /// <summary>
        /// Creates a new instance of the <see cref="DownloadResult"/> class.
        /// </summary>
        /// <param name="installerPath"></param>
        /// <param name="fileHashCode"></param>
        public DownloadResult(string installerPath, string fileHashCode)
        {
            this.InstallerPath = installerPath;
            this.FileHashCode = fileHashCode;
        }
        
        /// <summary>
        /// The installer path after the download is completed.
        /// </summary>
        public string InstallerPath { get; }
        
        /// <summary>
        /// The file hashcode of the update.
        /// </summary>
        public string FileHashCode { get; }

        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            return "Download Result:\n" +
                $"  Installer Path: {InstallerPath}\n"+
                $"  File Hash Code: {FileHashCode}\n";
        }
    }
}
