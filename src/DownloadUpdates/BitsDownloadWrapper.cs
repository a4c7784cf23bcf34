using System;
using BITSReference5_0;
using TorroTro.DownloadUpdates.BITS;

namespace TorroTro.DownloadUpdates
{
    internal class BitsDownloadWrapper : IDownloadWrapper, IDisposable
    {
        internal IBitsManager Manager { get; set; }

        public event EventHandler DownloadFinished;

        internal virtual void OnDownloadFinished()
        {
            DownloadFinished?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<DownloadErrorArgs> DownloadErrorOccurred;

        internal virtual void OnDownloadError(DownloadErrorArgs args)
        {
            DownloadErrorOccurred?.Invoke(this ,args);
        }

        internal BitsDownloadWrapper()
        {
            Manager = new BitsManager();
            Manager.DownloadStateChanged += HandleDownloadStateChanged;
        }

        /// <summary>
        /// Use this method to start a download.<br/>
        /// </summary>
        /// <returns>False if the user is on a connection which prevents downloading, unless allowDownloadingOverMeteredConnection is true.</returns>
        public bool DownloadFile(DownloadSettings downloadSettings, IProgress<int> downloadProgress)
        {
            bool success;

            IBackgroundCopyJob existingJob = Manager.AnyPreExistingDownloadJobs(downloadSettings.DownloadName);
            if (existingJob != null) // there was a pre-existing job; we can reuse it rather than starting over
            {
                success = !Manager.IsJobStateTransferred(existingJob);
                if (Manager.ResumedExistingDownload(existingJob, downloadSettings, downloadProgress))
                {
                    return success;
                }
            }

            success = Manager.DownloadFile(downloadSettings, downloadProgress);

            return success;
        }

        /// <summary>
        /// Cancels an active download. Use this method to cancel a download when you no longer need the file being downloaded and you want to release resources that the job uses.
        /// </summary>
        public void CancelDownload()
        {
            Manager.CancelDownload();
        }

        /// <summary>
        /// Pauses an active download. Use this method to pause a download. Resume the download with the <c>ResumeDownload</c> method.
        /// </summary>
        public void PauseDownload()
        {
            Manager.SuspendDownload();
        }

        /// <summary>
        /// Resumes a paused download. A paused download might enter an error state. Use this method to resume the download once the problem is resolved.
        /// </summary>
        public void ResumeDownload()
        {
            Manager.ResumeDownload();
        }

        internal void HandleDownloadStateChanged(object sender, DownloadStateArgs args)
        {
            switch (args.State) {
                case DownloadState.ERROR:
                    var error = Manager.GetDownloadError();
                    var downloadError = new DownloadErrorArgs(error);
                    OnDownloadError(downloadError);
                    break;
                case DownloadState.COMPLETE:
                    OnDownloadFinished();
                    break;
            }
        }

        #region IDisposable Support
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Manager.DownloadStateChanged -= HandleDownloadStateChanged;
                }
                disposedValue = true;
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
