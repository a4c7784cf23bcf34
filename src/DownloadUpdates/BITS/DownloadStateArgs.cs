/*
 * Carries a download state to handlers of the manager's state-change event.
 */
using System;

namespace TorroTro.DownloadUpdates.BITS
{
    internal sealed class DownloadStateArgs : EventArgs
    {
        public DownloadState State { get; set; }
    }
}
