using System;
using System.Globalization;
using System.Linq;
using BITSReference5_0;
using System.Threading.Tasks;
using System.Threading;

namespace TorroTro.DownloadUpdates.BITS
{
    /// <summary>
    /// Manages BITS BackgroundCopyJobs.
    /// </summary>
    internal class BitsManager : IBitsManager, IBackgroundCopyCallback2, IBackgroundCopyCallback, IDisposable
    {
        private const int MeteredConnectionErrorCode = -2145386407;
        private const uint TransferCostFlagsAlways = 0x800000FF;
        private const uint TransferCostFlagsUnrestricted = 0x80000021;
        private const uint NotifyJobError = 0x2;
        private const uint NotifyJobModification = 0x8;

        internal CancellationTokenSource _tokenSource;
        internal volatile int _percentDownloaded;
        internal DownloadError _downloadErrorCode;

        internal BitsManager()
        {
            DownloadManager = new BackgroundCopyManager5_0Class();
        }

        internal BackgroundCopyManager5_0 DownloadManager { get; set; }
        internal IBackgroundCopyJob DownloadJob { get; set; }

        public event EventHandler<DownloadStateArgs> DownloadStateChanged;

        internal virtual void OnDownloadStateChanged(DownloadStateArgs e)
        {
            DownloadStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Attempts to start a BITS download of the given file. Only starts one download at a time.
        /// </summary>
        /// <param name="settings">
        /// Download information such as the file to download,
        /// the file to download into, and the download options to use.
        /// </param>
        /// <param name="downloadProgress">
        /// An object that will be notified of the new percentage of downloading of the file whenever a new percent download comes in.
        /// </param>
        /// <returns>Returns true if the download was successfully started. If another file is currently downloading, return false.</returns>
        public bool DownloadFile(DownloadSettings settings, IProgress<int> downloadProgress)
        {
            bool didStartDownload = false;
            IBackgroundCopyJob job = null;

            try
            {
                // Create the download job, which will be activated later
                DownloadManager.CreateJob(settings.DownloadName, BG_JOB_TYPE.BG_JOB_TYPE_DOWNLOAD, out _, out job);
                job?.AddFile(settings.Response.DownloadLink.AbsoluteUri, settings.DownloadFileName);
                job?.SetDescription(settings.Response.NextVersion.ToString());

                if (StartJobUsingDownloadPreferences(job, job as IBackgroundCopyJob5, settings.Options))
                {
                    StartMonitoringDownloadProgress(downloadProgress);
                    didStartDownload = true;
                }
            }
            catch (Exception ex)
            {
                NotifyClientOfException(ex, job);
                CancelJob(job);
            }

            return didStartDownload;
        }

        public bool ResumedExistingDownload(IBackgroundCopyJob job, DownloadSettings settings, IProgress<int> downloadProgress)
        {
            // If resuming a job and its completed, we can't use Complete() on it, but we can set up the code as if
            // it was completed, then just close it.
            if (!JobIsLatestVersion(job, settings))
            {
                CancelJob(job);
                return false;
            }

            if (IsJobStateTransferred(job))
            {
                try
                {
                    job.Complete();
                }
                catch
                {
                    CancelJob(job);
                    return false;
                }

                OnDownloadStateChanged(new DownloadStateArgs { State = DownloadState.COMPLETE });
                return true;
            }

            // Get the IBackgroundCopyJob5, which is the version that lets you set metered or
            // high priority download properties
            IBackgroundCopyJob5 job5 = job as IBackgroundCopyJob5;

            if (!StartJobUsingDownloadPreferences(job, job5, settings.Options))
            {
                return false;
            }

            // Start monitoring the download progress, and put the job in the queue to begin processing
            StartMonitoringDownloadProgress(downloadProgress);
            return true;
        }

        public bool IsJobStateTransferred(IBackgroundCopyJob job)
        {
            return GetJobState(job) == BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED;
        }
        
        public void CancelDownload()
        {
            _tokenSource?.Cancel();
            _percentDownloaded = 0;

            if (!CancelJob(DownloadJob))
            {
                OnDownloadStateChanged(new DownloadStateArgs { State = DownloadState.ERROR });
            }

            DownloadJob = null;
        }

        public void SuspendDownload()
        {
            try
            {
                DownloadJob?.Suspend();
            }
            catch (Exception ex)
            {
                NotifyClientOfException(ex, DownloadJob);
            }
        }

        public void ResumeDownload()
        {
            try
            {
                DownloadJob?.Resume();
            }
            catch (Exception ex)
            {
                NotifyClientOfException(ex, DownloadJob);
            }
        }

        public DownloadError GetDownloadError()
        {
            if (_downloadErrorCode == null)
            {
                _downloadErrorCode = new DownloadError(DownloadErrorCodes.NoError, 0, string.Empty);
            }
            else
            {
                DownloadError tempDownloadError = _downloadErrorCode;
                _downloadErrorCode = new DownloadError(DownloadErrorCodes.NoError, 0, string.Empty);
                return tempDownloadError;
            }

            return _downloadErrorCode;
        }

        /// <summary>
        /// Uses the parameters to build a DownloadError object, which contains the error information.
        ///
        /// We use this to build a true programmatic representation of a BITS error in the bits manager's
        /// code before passing it upwards to the downloader class.
        /// </summary>
        /// <param name="job">
        /// The IBackgroundCopyJob having trouble.
        /// </param>
        /// <param name="error">
        /// An IBackgroundCopyError interface.
        /// </param>
        /// <returns>
        /// A DownloadError object containing the DownloadErrorCodes and error message.
        /// </returns>
        internal DownloadError GetBitsErrorCode(IBackgroundCopyJob job, IBackgroundCopyError error)
        {
            int errorCode = 0;
            string errorDescription = string.Empty;
            DownloadErrorCodes downloadErrorCode = DownloadErrorCodes.NoError;
            BG_ERROR_CONTEXT bgErrorContext = BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_NONE;

            try
            {
                // This should set error to non-null, if there's an error to report
                job?.GetError(out error);

                // But its best to check that there's an error to report before parsing its information
                if (error != null)
                {
                    error.GetError(out bgErrorContext, out errorCode);
                    uint languageId = (uint)CultureInfo.CurrentUICulture.LCID;
                    error.GetErrorDescription(languageId, out errorDescription);
                }
            }
            catch (Exception ex)
            {
                bgErrorContext = BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_UNKNOWN;
                errorDescription = "Exception thrown while getting error information:" +
                                    Environment.NewLine +
                                    (ex.InnerException?.Message ?? ex.Message);
            }

            switch (bgErrorContext)
            {
                case BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_UNKNOWN:
                    downloadErrorCode = DownloadErrorCodes.UnknownError;
                    break;
                case BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_LOCAL_FILE:
                    downloadErrorCode = DownloadErrorCodes.DownloadLocalFileError;
                    break;
                case BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_REMOTE_FILE:
                    downloadErrorCode = DownloadErrorCodes.DownloadRemoteFileError;
                    break;
                case BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_GENERAL_TRANSPORT:
                    downloadErrorCode = DownloadErrorCodes.DownloadServerConnectionError;
                    break;
                case BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_GENERAL_QUEUE_MANAGER:
                    downloadErrorCode = (errorCode == MeteredConnectionErrorCode) ? 
                        DownloadErrorCodes.MeteredConnectionError : 
                        DownloadErrorCodes.DownloadServerConnectionError;
                    break;
                default:
                    downloadErrorCode = DownloadErrorCodes.DownloadApiError;
                    break;
            }

            return new DownloadError(downloadErrorCode, errorCode, errorDescription);
        }

        internal bool ShouldMonitorDownloadProgress()
        {
            if (DownloadJob == null)
            {
                return false;
            }

            BG_JOB_STATE jobState = GetJobState(DownloadJob);
            return jobState != BG_JOB_STATE.BG_JOB_STATE_CANCELLED &&
                   jobState != BG_JOB_STATE.BG_JOB_STATE_ERROR &&
                   jobState != BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED &&
                   jobState != BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED;
        }

        internal async Task GetPercentDownloadProgress(IProgress<int> progress)
        {
            await Task.Run(() =>
            {
                while (DownloadJob != null && ShouldMonitorDownloadProgress())
                {
                    BG_JOB_STATE state = GetJobState(DownloadJob);

                    if (progress == null ||
                        _tokenSource?.IsCancellationRequested != false ||
                        state == BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED ||
                        state == BG_JOB_STATE.BG_JOB_STATE_CANCELLED ||
                        state == BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED ||
                        state == BG_JOB_STATE.BG_JOB_STATE_ERROR)
                    {
                        // We've completed the download or we're done monitoring progress here, so break.
                        break;
                    }

                    _BG_JOB_PROGRESS jobProgress;

                    try
                    {
                        DownloadJob.GetProgress(out jobProgress);
                    }
                    catch
                    {
                        // GetProgress() can throw when there is no file to download when resuming
                        // from a bits transfer file that was cleared from the cache.
                        break;
                    }

                    double percentDownloaded = (double)jobProgress.BytesTransferred /
                                                jobProgress.BytesTotal;
                    _percentDownloaded = (int)(percentDownloaded * 100.0);
                    progress?.Report(_percentDownloaded);

                    // Totally arbitrary refresh rate of 20 Hz (50 ms)
                    Thread.Sleep(50);
                }
            });

            progress?.Report(_percentDownloaded);
        }

        /// <summary>
        /// Check if any preexisting job exists for the given job name.
        /// If so, return the preexisting job.
        /// </summary>
        /// <param name="jobName">The display name of the job to check for.</param>
        /// <returns>Returns an existing job with that display name, or null if no such job exists.</returns>
        public IBackgroundCopyJob AnyPreExistingDownloadJobs(string jobName)
        {
            if (string.IsNullOrEmpty(jobName))
            {
                return null;
            }

            IBackgroundCopyJob job;
            uint count;
            string name;

            try
            {
                DownloadManager.EnumJobs(0, out IEnumBackgroundCopyJobs jobEnumerator);

                // No jobs exist, so return null
                if (jobEnumerator == null)
                {
                    return null;
                }

                do
                {
                    jobEnumerator.Next(1, out job, out count);

                    if (count > 0)
                    {
                        job.GetDisplayName(out name);
                        if (name != null && name.Equals(jobName))
                        {
                            return job;
                        }
                    }
                } while (count > 0);
            }
            catch (Exception ex)
            {
                NotifyClientOfException(ex, null);
            }

            return null;
        }

        internal bool JobIsLatestVersion(IBackgroundCopyJob job, DownloadSettings settings)
        {
            bool isLatest = true;

            try
            {
                string jobDescription;
                job.GetDescription(out jobDescription);
                Version jobVersion = new Version(jobDescription);

                if (jobVersion != null && settings.Response.NextVersion.CompareTo(jobVersion) > 0)
                {
                    isLatest = false;
                }
            }
            catch
            {
                // If the description can't be read or parsed as a version,
                // just assume the previous job is the latest version.
            }

            return isLatest;
        }

        internal void StartMonitoringDownloadProgress(IProgress<int> downloadProgress)
        {
            if (downloadProgress == null)
            {
                return;
            }

            // Starting monitoring download progress; set presumptive percent downloaded to zero.
            _percentDownloaded = 0;

            // Make a new token source
            _tokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = _tokenSource.Token;

            // And monitor the progress in the new task, using the new token source
            Task.Run(() => GetPercentDownloadProgress(downloadProgress), cancellationToken);
        }

        internal bool StartJobUsingDownloadPreferences(IBackgroundCopyJob job, IBackgroundCopyJob5 job5, DownloadOptions options)
        {
            try
            {
                // Prevent the job from ever timing out due to a lack of progress in downloading the file
                if (options.DisableAutomaticRetry)
                {
                    job.SetNoProgressTimeout(0);
                }

                // Set up the job to use the ProxyUsage properties.
                if (string.IsNullOrEmpty(options.ProxyList))
                {
                    job.SetProxySettings(BG_JOB_PROXY_USAGE.BG_JOB_PROXY_USAGE_AUTODETECT, null, null);
                }
                else
                {
                    job.SetProxySettings(
                        BG_JOB_PROXY_USAGE.BG_JOB_PROXY_USAGE_OVERRIDE,
                        options.ProxyList,
                        string.Empty);
                }

                if (job5 != null)
                {
                    // Set up the code using the IBackgroundCopyJob5 interface
                    // Set the transfer cost flags depending on whether
                    // downloading over metered connections is allowed.
                    BITS_JOB_PROPERTY_VALUE propertyValue = new BITS_JOB_PROPERTY_VALUE();
                    propertyValue.Dword = options.AllowDownloadingOverMeteredConnection ?
                        TransferCostFlagsAlways : TransferCostFlagsUnrestricted;
                    job5.SetProperty(
                        BITS_JOB_PROPERTY_ID.BITS_JOB_PROPERTY_ID_COST_FLAGS,
                        propertyValue);
                }

                // Next, set job priority to foreground for a more urgent job,
                // or a low background priority for a BITS job that's "unnoticeable".
                job.SetPriority(options.HighPriority
                    ? BG_JOB_PRIORITY.BG_JOB_PRIORITY_FOREGROUND
                    : BG_JOB_PRIORITY.BG_JOB_PRIORITY_LOW);

                // Tell the job notify us of job progress and errors
                job.SetNotifyFlags(NotifyJobModification | NotifyJobError);
                job.SetNotifyInterface(this);
            }
            catch (Exception ex)
            {
                NotifyClientOfException(ex, job);
                CancelJob(job);
                return false;
            }

            // If we create the download job, set the DownloadJob property to that new one
            DownloadJob = job;
            ResumeDownload();
            return true;
        }

        /// <summary>
        /// Implementation of the interface method from IBackgroundCopyCallback2,
        /// notifies us of updates during the job
        /// </summary>
        /// <param name="job">The job being modified</param>
        /// <param name="reserved">Unused parameter</param>
        public void JobModification(IBackgroundCopyJob job, uint reserved)
        {
            // Handle various job situations, reporting download status
            // on the status of the job
            BG_JOB_STATE jobState = GetJobState(job);

            switch (jobState)
            {
                case BG_JOB_STATE.BG_JOB_STATE_CANCELLED:
                    OnDownloadStateChanged(new DownloadStateArgs { State = DownloadState.CANCELED });
                    break;
                case BG_JOB_STATE.BG_JOB_STATE_CONNECTING:
                case BG_JOB_STATE.BG_JOB_STATE_TRANSFERRING:
                case BG_JOB_STATE.BG_JOB_STATE_QUEUED:
                    OnDownloadStateChanged(new DownloadStateArgs { State = DownloadState.DOWNLOADING });
                    break;
                case BG_JOB_STATE.BG_JOB_STATE_ERROR:
                    // Errors are reported through JobError
                    break;
                case BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED:
                case BG_JOB_STATE.BG_JOB_STATE_TRANSIENT_ERROR:
                    OnDownloadStateChanged(new DownloadStateArgs { State = DownloadState.IDLE });
                    break;
                case BG_JOB_STATE.BG_JOB_STATE_SUSPENDED:
                    OnDownloadStateChanged(new DownloadStateArgs { State = DownloadState.PAUSED });
                    break;
                case BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED:
                    bool didCompleteJob = false;

                    try
                    {
                        job.Complete(); // SUCCEEDS if job is in the transferred state. Else FAILS
                        didCompleteJob = true;
                    }
                    catch (Exception ex)
                    {
                        NotifyClientOfException(ex, job);
                    }

                    _percentDownloaded = 100;
                    _tokenSource?.Cancel();
                    _tokenSource = null;

                    DownloadJob = null;

                    if (didCompleteJob)
                    {
                        OnDownloadStateChanged(new DownloadStateArgs { State = DownloadState.COMPLETE });
                        break;
                    }

                    CancelJob(job);
                    break;
            }
        }

        public void JobTransferred(IBackgroundCopyJob job)
        {
            // The bits documentation provided by microsoft states for this method that "This method is not used."
            // https://docs.microsoft.com/en-us/windows/win32/api/bits1_5/nf-bits1_5-ibackgroundcopycallback-jobtransferred
        }

        public void JobError(IBackgroundCopyJob job, IBackgroundCopyError error)
        {
            // Get the appropriate error info from the job, and report it to the client.
            _downloadErrorCode = GetBitsErrorCode(job, error);

            OnDownloadStateChanged(new DownloadStateArgs { State = DownloadState.ERROR });
            CancelJob(job);
            _tokenSource?.Cancel();
            _tokenSource = null;

            DownloadJob = null;
        }

        public void FileTransferred(IBackgroundCopyJob job, IBackgroundCopyFile file)
        {
            // The bits documentation provided by microsoft states for this method that "This method is not used."
            // https://docs.microsoft.com/en-us/windows/win32/api/bits1_5/nf-bits1_5-ibackgroundcopycallback-filetransferred
        }

        internal void NotifyClientOfException(Exception ex, IBackgroundCopyJob job)
        {
            Exception root = ex;

            while (root.InnerException != null)
            {
                root = root.InnerException;
            }

            // Copy the data from the exception
            _downloadErrorCode = GetBitsErrorCode(job, null);
            _downloadErrorCode.NonLocalizedErrorMessage = root.Message ?? "";

            if (_downloadErrorCode.ApiErrorCode == 0)
            {
                _downloadErrorCode.ApiErrorCode = root.HResult;
            }

            OnDownloadStateChanged(new DownloadStateArgs{ State = DownloadState.ERROR });
        }

        private BG_JOB_STATE GetJobState(IBackgroundCopyJob job)
        {
            BG_JOB_STATE jobState = BG_JOB_STATE.BG_JOB_STATE_ERROR;

            try
            {
                job?.GetState(out jobState);
            }
            catch
            {
                // Use the default of BG_JOB_STATE_ERROR from above if an error occurs
            }

            return jobState;
        }

        private bool CancelJob(IBackgroundCopyJob job)
        {
            try
            {
                job?.Cancel();
            }
            catch
            {
                return false;
            }

            return true;
        }

        #region IDisposable Support

        private bool _disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                DownloadJob = null;
                DownloadManager = null;
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
