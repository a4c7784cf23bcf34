using System;

namespace TorroTro.DownloadUpdates
{
    /// <summary>
    /// An interface allowing us to mock Download Wrappers
    /// to test the Downloader class.
    /// </summary>
    internal interface IDownloadWrapper
    {
        /// <summary>
        /// Event to notify listeners upon completion of a download
        /// </summary>
        event EventHandler DownloadFinished;

        /// <summary>
        /// Event to notify listeners whenever an error occurs in a download.
        /// </summary>
        event EventHandler<DownloadErrorArgs> DownloadErrorOccurred;

        /// <summary>
        /// Downloads the given file with the given parameters
        /// </summary>
        /// <param name="downloadSettings">Download options and settings</param>
        /// <param name="downloadProgress">Object that will respond to changes in the percentage of the download's completion</param>
        /// <returns>True if the download was added to the queue or started, false if the download failed to queue/start.</returns>
        bool DownloadFile(DownloadSettings downloadSettings, IProgress<int> downloadProgress);

        /// <summary>
        /// Cancels a download if one is in progress
        /// </summary>
        void CancelDownload();

        /// <summary>
        /// Suspends or "pauses" a download if one is in progress
        /// </summary>
        void PauseDownload();

        /// <summary>
        /// Resumes a suspended or "paused" download if one is in progress
        /// </summary>
        void ResumeDownload();
    }
}
