/*
 * Contract for a BITS download manager that is also the job's callback sink, reporting state
 * changes and able to resume an unfinished job found by name.
 */
using BITSReference5_0;
using System;

namespace TorroTro.DownloadUpdates.BITS
{
    /// <summary>
    /// Each value is set explicitly, so reordering the members does not change their numbers.
    /// </summary>
    internal enum DownloadState
    {
        IDLE = 0,
        CANCELED = 1,
        ERROR = 2,
        DOWNLOADING = 3,
        PAUSED = 4,
        COMPLETE = 5
    }
    
    internal interface IBitsManager : IBackgroundCopyCallback2
    {
        event EventHandler<DownloadStateArgs> DownloadStateChanged;
        bool DownloadFile(DownloadSettings settings, IProgress<int> downloadProgress);
        bool ResumedExistingDownload(IBackgroundCopyJob job, DownloadSettings settings,
            IProgress<int> downloadProgress);
        bool IsJobStateTransferred(IBackgroundCopyJob job);
        void CancelDownload();
        void SuspendDownload();
        void ResumeDownload();
        DownloadError GetDownloadError();
        IBackgroundCopyJob AnyPreExistingDownloadJobs(string jobName);
    }
}
