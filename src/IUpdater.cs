using System;
using System.Threading;
using System.Threading.Tasks;

namespace TorroTro
{
    /// <summary>
    /// The Updater class that one creates to interface with both the Server
    /// and the Downloader.
    /// </summary>
    public interface IUpdater
    {
        /// <summary>
        /// The URI for the Updater server.
        /// </summary>
        Uri ServerUri { get; set; }

        /// <summary>
        /// Checks for updates
        /// </summary>
        /// <param name="productInfo">The product information</param>
        /// <returns>Update response.</returns>
        Task<UpdateResponse> CheckForUpdatesAsync(ProductInfo productInfo);

        /// <summary>
        /// Checks for updates
        /// </summary>
        /// <param name="productInfo">The product information</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>Update response.</returns>
        Task<UpdateResponse> CheckForUpdatesAsync(ProductInfo productInfo, CancellationToken cancellationToken);

        /// <summary>
        /// Launches an installation of the requested update using the default <see cref="InstallOptions"/>. 
        /// Be sure to subscribe to the <see cref="DownloadCompleted"/> event instead of using this method directly.
        /// </summary>
        /// <param name="downloadResult">Contains information about the download file</param>
        void InstallUpdate(DownloadResult downloadResult);

        /// <summary>
        /// Launches an installation of the requested update using the default <see cref="InstallOptions"/>. 
        /// Be sure to subscribe to the <see cref="DownloadCompleted"/> event instead of awaiting this method since
        /// Visual Studio is impacted by it.
        /// </summary>
        /// <param name="downloadResult">Contains information about the download file</param>
        /// <returns>Task</returns>
        Task InstallUpdateAsync(DownloadResult downloadResult);

        /// <summary>
        /// Launches an installation of the requested update.
        /// </summary>
        /// <param name="downloadResult">Contains information about the download file</param>
        /// <param name="installOptions">Configurations for the installation.</param>
        void InstallUpdate(DownloadResult downloadResult, InstallOptions installOptions);

        /// <summary>
        /// Launches an installation of the requested update.
        /// </summary>
        /// <param name="downloadResult">Contains information about the download file</param>
        /// <param name="installOptions">Configurations for the installation</param>
        /// <returns>Task</returns>
        Task InstallUpdateAsync(DownloadResult downloadResult, InstallOptions installOptions);

        /// <summary>
        /// Event which is raised when a download has either completed or canceled.
        /// </summary>
        event EventHandler<DownloadCompletedArgs> DownloadCompleted;

        /// <summary>
        /// Event which is raised when an error occurs during the download process.
        /// </summary>
        event EventHandler<DownloadErrorArgs> DownloadError;

        /// <summary>
        /// Begins the downloading process of an update.
        /// </summary>
        /// <remarks>
        /// Subscribe to the DownloadError event to be notified whether an error occurs.
        /// </remarks>
        /// <param name="downloadOptions">Configuration options for the download.</param>
        /// <param name="updateResponse">Contains information about the file to be downloaded.</param>
        /// <param name="downloadProgress">Receives the percentage of the download's completion.</param>
        /// <returns>Returns a Task that is watching the download progress</returns>
        Task<bool> StartDownloadAsync(DownloadOptions downloadOptions, UpdateResponse updateResponse, IProgress<int> downloadProgress);

        /// <summary>
        /// Begins the downloading process of an update.
        /// </summary>
        /// <remarks>
        /// Subscribe to the DownloadError event to be notified whether an error occurs.
        /// </remarks>
        /// <param name="downloadOptions">Configuration options for the download.</param>
        /// <param name="updateResponse">Contains information about the file to be downloaded.</param>
        /// <returns>Returns a Task that is watching the download progress</returns>
        Task<bool> StartDownloadAsync(DownloadOptions downloadOptions, UpdateResponse updateResponse);

        /// <summary>
        /// Cancels the currently running download.
        /// </summary>
        /// <remarks>
        /// To be notified, subscribe to the DownloadError event.
        /// To see that the cancellation is completed, subscribe to the DownloadCompleted event.
        /// </remarks>
        void CancelDownloadingUpdate();

        /// <summary>
        /// Suspends or pauses the currently running download. To continue, use the ResumeDownloadingUpdate method.
        /// </summary>
        /// <remarks>
        /// To be notified, subscribe to the DownloadError event.
        /// To resume the download, use ResumeDownloadingUpdate()
        /// </remarks>
        void PauseDownloadingUpdate();

        /// <summary>
        /// Continues a download which is suspended or paused. To pause a current download, use PauseDownloadingUpdate
        /// </summary>
        /// <remarks>
        /// To be notified, subscribe to the DownloadError event.
        /// </remarks>
        void ResumeDownloadingUpdate();
    }
}
