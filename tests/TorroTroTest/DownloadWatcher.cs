/*
 * Turns an Updater's completion and error events into one awaitable outcome. Tests use it to block
 * until a download ends and then assert which way it ended.
 */
using System;
using System.Threading.Tasks;
using TorroTro;
using Xunit;

namespace TorroTroTest
{
    /// <summary>
    /// Waits for the DownloadCompleted or DownloadError event of an <see cref="Updater"/>.
    /// </summary>
    internal sealed class DownloadWatcher
    {
        /// <summary>
        /// Holds the first event's arguments. TrySetResult makes any later event a no-op instead of
        /// an exception.
        /// </summary>
        private readonly TaskCompletionSource<EventArgs> _outcome = new TaskCompletionSource<EventArgs>();

        internal DownloadWatcher(Updater updater)
        {
            updater.DownloadCompleted += (sender, e) => _outcome.TrySetResult(e);
            updater.DownloadError += (sender, e) => _outcome.TrySetResult(e);
        }

        internal DownloadResult Completed()
        {
            EventArgs outcome = Wait();
            // If the download failed, the assertion message carries the error result.
            Assert.True(outcome is DownloadCompletedArgs, (outcome as DownloadErrorArgs)?.Result.ToString());
            return ((DownloadCompletedArgs)outcome).Result;
        }

        internal DownloadErrorCodes Error()
        {
            EventArgs outcome = Wait();
            Assert.IsType<DownloadErrorArgs>(outcome);
            return ((DownloadErrorArgs)outcome).Result.DownloadErrorCode;
        }

        internal bool EndsWithin(TimeSpan timeout)
        {
            // Unlike Wait, this only reports whether an outcome arrived and asserts nothing. Tests
            // use it to check that a download has not ended.
            return _outcome.Task.Wait(timeout);
        }

        private EventArgs Wait()
        {
            // A download that raises neither event fails the test after 20 seconds instead of
            // hanging it.
            Assert.True(_outcome.Task.Wait(TimeSpan.FromSeconds(20)), "The download neither completed nor failed.");
            return _outcome.Task.Result;
        }
    }
}
