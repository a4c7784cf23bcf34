using System.Linq;

namespace TorroTro
{
    /// <summary>
    /// Error code pertaining to the errors that can be encountered while trying to download an update.
    /// If a download fails, one of these errors will be returned.
    /// </summary>
    public enum DownloadErrorCodes
    {
        /// <summary>No download error</summary>
        NoError,

        /// <summary>Some type of error in BITS we don't have an Updater error code to map to. Will return an HRESULT if possible.</summary>
        UnknownError,

        /// <summary>Some type of error from the BITS API after it reports it was unable to find, download, or transfer a file. Will return an HRESULT if possible.</summary>
        DownloadApiError,

        /// <summary>An error reported by the BITS API when SOLVOFEN can't talk to the specified Remote URI.</summary>
        DownloadServerConnectionError,

        /// <summary>An error reported by the BITS API when SOLVOFEN wasn't able to find a local file to download into (like AppData\Local)</summary>
        DownloadLocalFileError,

        /// <summary>An error reported by the BITS API when SOLVOFEN wasn't able to find the file to download from its URI.</summary>
        DownloadRemoteFileError,

        /// <summary>After downloading the file, SOLVOFEN computed an SHA-256 hash of the update, and that hash did not match the expected hash code.</summary>
        InvalidHashcodeError,

        /// <summary>BITS reported an error when trying to download a file while on a metered connection not set to allow downloads over metered connections.</summary>
        MeteredConnectionError,
    }
}
