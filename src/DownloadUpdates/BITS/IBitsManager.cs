/*
 * Contract for a BITS download manager that is also the job's callback sink, reporting state
 * changes and able to resume an unfinished job found by name.
 */
using BITSReference5_0;
using System;

namespace TorroTro.DownloadUpdates.BITS
{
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
