using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Services.Protocols;
using TorroTro.CheckForUpdates;
using TorroTro.DownloadUpdates;
using TorroTro.Utilities;

[assembly:InternalsVisibleTo("TorroTroTest")]

namespace TorroTro
{
    /// <summary>
    /// Provides functionality for checking, downloading, and installing a ObsaDex product.
    /// </summary>
    public class Updater : IUpdater
    {
        internal ICheckForUpdatesWrapperFactory _checkForUpdatesWrapperFactory;
        internal readonly string _defaultServerUri = "https://updates.example/SOLVOFENUpdate_deploy/Updates.asmx";
        /// <summary>
        /// The server to use for checking for updates.
        /// </summary>
        public Uri ServerUri { get; set; }

        internal IDownloadWrapperFactory DownloadWrapperFactoryImpl { get; set; }
        internal IDownloadWrapper DownloadWrapper { get; set; }
        internal IHashUtility _hashUtility;
        internal IFile _fileHelper;
        internal IProcess _process;
        internal string _fileHashCode;
        internal string _downloadFileName;

        /// <summary>
        /// Initializes a new instance of the Updater class.
        /// </summary>
        public Updater()
        {
            ServerUri = new Uri(_defaultServerUri);
            _checkForUpdatesWrapperFactory = new CheckForUpdatesWrapperFactory();
            _hashUtility = new HashUtility(new TorroTro.Utilities.File());
            _process = new ProcessWrapper();
            _fileHelper = new TorroTro.Utilities.File();
            DownloadWrapperFactoryImpl = new DownloadWrapperFactory();
        }

        #region IUpdater Implementation 
        /// <summary>
        /// Checks the server if there is an update available to download for the product. CheckForUpdatesException is thrown if the request times out or failure contacting the server.
        /// </summary>
        /// <param name="productInfo">An object representing the product being updated. The Product property is the unique name of the product. The CurrentVersion property contains the total version number of the currently running product.</param>
        /// <exception cref="ArgumentNullException">Thrown when any required properties are null or empty.</exception>
        /// <exception cref="CheckForUpdatesException">Thrown if check for updates fails to get a valid response.</exception>
        public async Task<UpdateResponse> CheckForUpdatesAsync(ProductInfo productInfo)
        {
            return await CheckForUpdatesAsync(productInfo, new CancellationToken(false));
        }

        /// <summary>
        /// Checks the server if there is an update available to download for the product. CheckForUpdatesException is thrown if the request times out or failure contacting the server.
        /// </summary>
        /// <param name="productInfo">An object representing the product being updated. The Product property is the unique name of the product. The CurrentVersion property contains the total version number of the currently running product.</param>
        /// <param name="cancellationToken">A cancellation token to allow the user to process this task through some other activity.</param>
        /// <exception cref="ArgumentNullException">Thrown when any required properties are null or empty.</exception>
        /// <exception cref="CheckForUpdatesException">Thrown if check for updates fails to get a valid response.</exception>
        public async Task<UpdateResponse> CheckForUpdatesAsync(ProductInfo productInfo, CancellationToken cancellationToken)
        {
            try
            {
                return await _checkForUpdatesWrapperFactory.Create(ServerUri).SendCheckForUpdatesRequestAsync(productInfo, cancellationToken, ServerUri);
            }
            catch (Exception ex) when (ex is SoapException || ex is HttpRequestException || ex is TimeoutException || ex is ArgumentNullException || ex is TaskCanceledException || ex is CommunicationException)
            {
                throw new CheckForUpdatesException("Error occurred while checking for updates.", ex);
            }
        }

        /// <summary>
        /// Installs the update using the name of installer and installArgs provided asynchronously
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown when options are null.</exception>
        /// <exception cref="UnableToInstallUpdateException">Thrown when attempting to install the updating.</exception>
        public async Task InstallUpdateAsync(DownloadResult options)
        {
            await Task.Run(() =>
            {
                InstallUpdate(options, InstallOptions.None);
            });
        }

        /// <summary>
        /// Installs the update using the name of installer and installArgs provided asynchronously
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown when options are null.</exception>
        /// <exception cref="UnableToInstallUpdateException">Thrown when attempting to install the updating.</exception>
        public async Task InstallUpdateAsync(DownloadResult options, InstallOptions installOptions)
        {
            await Task.Run(() =>
            {
                InstallUpdate(options, installOptions);
            });
        }

        /// <summary>
        /// Installs the update using the name of installer and installArgs provided.
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown when options are null.</exception>
        /// <exception cref="UnableToInstallUpdateException">Thrown when attempting to install the updating.</exception>
        public void InstallUpdate(DownloadResult options)
        {
           InstallUpdate(options, InstallOptions.None);
        }

        /// <summary>
        /// Installs the update using the name of installer and installArgs provided.
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown when options are null.</exception>
        /// <exception cref="UnableToInstallUpdateException">Thrown when attempting to install the updating.</exception>
        public void InstallUpdate(DownloadResult options, InstallOptions installOptions)
        {
            try
            {
                _hashUtility.AssertFileHasExpectedSHA1Hash(options.InstallerPath, options.FileHashCode);

                var startInfo = new ProcessStartInfo
                {
                    FileName = options.InstallerPath,
                    CreateNoWindow = true,
                    Arguments = installOptions.ToString(),
                    Verb = "runas",
                    UseShellExecute = true
                };

                _process.Start(startInfo);

            }
            catch (Exception ex) when (ex is FileNotFoundException || ex is ObjectDisposedException || ex is ArgumentNullException || ex is InvalidHashException || ex is Win32Exception || ex is InvalidOperationException || ex is PlatformNotSupportedException)
            {
                throw new UnableToInstallUpdateException("Unable to install update. Please examine the inner exception for more info.", ex);
            }
        }

        #endregion
        
        #region Download
        #region Event Handlers

        internal void HandleDownloadError(object sender, DownloadErrorArgs args)
        {
            OnDownloadError(args);
            CleanupDownloadApi();
        }

        internal void HandleDownloadFinished(object sender, EventArgs e)
        {
            try
            {
                _hashUtility.AssertFileHasExpectedSHA1Hash(_downloadFileName, _fileHashCode);
            }
            catch (InvalidHashException ex)
            {
                var downloadError = new DownloadError(DownloadErrorCodes.InvalidHashcodeError, 0, ex.Message);
                OnDownloadError(new DownloadErrorArgs(downloadError));
                CleanupDownloadApi();
                return;
            }

            DownloadResult result = new DownloadResult(_downloadFileName, _fileHashCode);
            var downloadCompletedArgs = new DownloadCompletedArgs { Result = result };
            OnDownloadCompleted(downloadCompletedArgs);
            CleanupDownloadApi();
        }

        /// <summary>
        /// Triggers a DownloadCompleted event when the download completes.
        /// </summary>
        public event EventHandler<DownloadCompletedArgs> DownloadCompleted;

        internal virtual void OnDownloadCompleted(DownloadCompletedArgs args)
        {
            DownloadCompleted?.Invoke(this, args);
        }

        /// <summary>
        /// Triggers an DownloadError event when the downloading encounters an error.
        /// </summary>
        public event EventHandler<DownloadErrorArgs> DownloadError;
        internal virtual void OnDownloadError(DownloadErrorArgs args)
        {
            this.DownloadError?.Invoke(this, args);
        }

        #endregion
        /// <summary>
        /// Use this method to start a download asynchronously.
        /// </summary>
        /// <param name="downloadOptions">The desired options for the download.</param>
        /// <param name="downloadProgress">The ability to get the progress of the download.</param>
        /// <param name="updateResponse"></param>
        /// <returns>False if the user is on a connection which prevents downloading, unless allowDownloadingOverMeteredConnection is true.</returns>
        public async Task<bool> StartDownloadAsync(DownloadOptions downloadOptions, UpdateResponse updateResponse, IProgress<int> downloadProgress)
        {
            return await Task.Run(() =>
            {
                try
                {
                    InitializeDownloadApi();
                }
                catch (Exception ex)
                {
                    while (ex.InnerException != null) { ex = ex.InnerException; }
                    var downloadError = new DownloadError(DownloadErrorCodes.DownloadApiError, ex.HResult, ex.Message ?? string.Empty);
                    OnDownloadError(new DownloadErrorArgs(downloadError));
                    return false;
                }

                DownloadSettings settings = new DownloadSettings(downloadOptions, updateResponse);
                _fileHashCode = updateResponse.FileHashCode;

                var downloadName = GetDownloadName(updateResponse.Product, updateResponse.NextVersion);
                _downloadFileName = GetDownloadFileName(downloadName, downloadOptions.DownloadLocation, updateResponse.DownloadLink.AbsoluteUri);

                if (HasFileBeenDownloaded(_downloadFileName, _fileHashCode))
                {
                    DownloadResult result = new DownloadResult(_downloadFileName, _fileHashCode);
                    var downloadCompletedArgs = new DownloadCompletedArgs { Result = result };
                    OnDownloadCompleted(downloadCompletedArgs);
                    CleanupDownloadApi();
                    return false;
                }

                settings.DownloadName = downloadName;
                settings.DownloadFileName = _downloadFileName;

                return DownloadWrapper.DownloadFile(settings, downloadProgress);
            });
        }

        /// <summary>
        /// Use this method to start a download asynchronously.
        /// </summary>
        /// <param name="downloadOptions">The desired options for the download.</param>
        /// <param name="updateResponse"></param>
        /// <returns>False if the user is on a connection which prevents downloading, unless allowDownloadingOverMeteredConnection is true.</returns>
        public async Task<bool> StartDownloadAsync(DownloadOptions downloadOptions, UpdateResponse updateResponse)
        {
            return await StartDownloadAsync(downloadOptions, updateResponse, null);
        }

        /// <summary>
        /// Cancels an active download.
        /// </summary>
        public void CancelDownloadingUpdate()
        {
            DownloadWrapper?.CancelDownload();
            CleanupDownloadApi();
        }

        /// <summary>
        /// Pauses an active download.
        /// </summary>
        public void PauseDownloadingUpdate()
        {
            DownloadWrapper?.PauseDownload();
        }

        /// <summary>
        /// Resumes a paused download.
        /// </summary>
        public void ResumeDownloadingUpdate()
        { 
            DownloadWrapper?.ResumeDownload();
        }

        private void InitializeDownloadApi()
        {
            DownloadWrapper = DownloadWrapperFactoryImpl.CreateDownloadWrapper();

            DownloadWrapper.DownloadFinished += HandleDownloadFinished;
            DownloadWrapper.DownloadErrorOccurred += HandleDownloadError;
        }

        private void CleanupDownloadApi()
        {
            if (DownloadWrapper != null)
            {
                DownloadWrapper.DownloadFinished -= HandleDownloadFinished;
                DownloadWrapper.DownloadErrorOccurred -= HandleDownloadError;
                DownloadWrapper = null;
            }
        }

        internal string GetDownloadName(string productName, Version nextVersion)
        {
            // TSX does not follow the convention of using Major Version wherein the major version 
            // should stay up to date whereas major version crosses into minor version pub changes like
            // TSX - 4.x.To fix this customers just use the major version (4) to name the download. Downloaded
            // updates should be in the same folder because they are all updates to the currently used pub.
            // Example now: tsx4Update.msi / tsx4Update.msp (update patch, but can use same name after previous update)
            return productName + nextVersion.Major + "Update";
        }

        internal string GetDownloadFileName(string downloadName, string folder, string url)
        {
            var fileExtension = Path.GetExtension(url);

            string downloadFileName = downloadName + fileExtension;
            return Path.Combine(folder, downloadFileName);
        }

        internal bool HasFileBeenDownloaded(string downloadFileName, string fileHashCode)
        {
            if (_fileHelper.Exists(downloadFileName))
            {
                try
                {
                    _hashUtility.AssertFileHasExpectedSHA1Hash(downloadFileName, fileHashCode);
                }
                catch
                {
                    // if an exception is thrown that means the file is corrupt or invalid
                    return false;
                }
                
                return true;
            }

            return false;
        }
        #endregion
    }
}
