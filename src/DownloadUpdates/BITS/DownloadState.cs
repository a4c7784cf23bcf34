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
}
