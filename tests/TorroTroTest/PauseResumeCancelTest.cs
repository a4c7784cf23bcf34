/*
 * Tests pausing, resuming, cancelling and reusing BITS download jobs. The source is a named pipe:
 * StartAsync writes the first 5000 bytes, and the transfer cannot finish until Finish writes the
 * rest and closes the pipe, which gives the test control over when each step happens. Some tests
 * create a second Updater to check that an existing job is picked up by its name.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BITSReference5_0;
using TorroTro;
using TorroTro.DownloadUpdates;
using TorroTro.DownloadUpdates.BITS;
using Xunit;

namespace TorroTroTest
{
    /// <summary>
    /// Downloads from a named pipe that the test writes, so that the test decides when the source ends.
    /// </summary>
    public class PauseResumeCancelTest : IDisposable
    {
        private readonly TestFolder _folder = new TestFolder();
        /// <summary>
        /// 20000 bytes: 5000 written at start and the other 15000 in Finish.
        /// </summary>
        private readonly byte[] _content = TestFolder.RandomBytes(20000);
        private readonly string _source;
        private readonly string _downloads;

        public PauseResumeCancelTest()
        {
            _source = _folder.Fifo("source.msi");
            _downloads = _folder.Folder("downloads");
        }

        private async Task<FileStream> StartAsync(Updater updater, string product, string version = "1.0.0", IProgress<int> progress = null)
        {
            // The hash covers all 20000 bytes, so completion requires the whole content.
            Assert.True(await updater.StartDownloadAsync(new DownloadOptions(_downloads), DownloadTest.Response(product, version, _source, TestFolder.Sha1(_content)), progress));

            // Opening the pipe waits for the download to open it too.
            var writer = new FileStream(_source, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            // Flushing hands the first part to the reader, so the download can make progress and
            // report it.
            writer.Write(_content, 0, 5000);
            writer.Flush();
            return writer;
        }

        private void Finish(FileStream writer)
        {
            // Disposing the writer closes the pipe, which ends the source.
            using (writer)
            {
                writer.Write(_content, 5000, _content.Length - 5000);
            }
        }

        /// <summary>
        /// The BITS COM interface returns the state through an out parameter.
        /// </summary>
        private static BG_JOB_STATE State(IBackgroundCopyJob job)
        {
            job.GetState(out BG_JOB_STATE state);
            return state;
        }

        [Fact]
        public async Task DownloadReportsProgressWaitsWhilePausedAndCompletesAfterResume()
        {
            var updater = new Updater();
            var watcher = new DownloadWatcher(updater);
            var reported = new TaskCompletionSource<int>();
            // Only the first reported percentage is kept, since later TrySetResult calls do
            // nothing.
            FileStream writer = await StartAsync(updater, "Pauser", progress: new Progress<int>(percent => reported.TrySetResult(percent)));
            // Fails if no progress arrives within 10 seconds.
            Assert.Same(reported.Task, await Task.WhenAny(reported.Task, Task.Delay(TimeSpan.FromSeconds(10))));
            Assert.InRange(await reported.Task, 0, 100);

            updater.PauseDownloadingUpdate();
            // The casts reach the underlying BITS job so the test can check that it is actually
            // suspended.
            Assert.Equal(BG_JOB_STATE.BG_JOB_STATE_SUSPENDED, State(((BitsManager)((BitsDownloadWrapper)updater.DownloadWrapper).Manager).DownloadJob));
            Finish(writer);
            // All the bytes are now available, yet the paused job must not end within 500 ms.
            Assert.False(watcher.EndsWithin(TimeSpan.FromMilliseconds(500)));

            updater.ResumeDownloadingUpdate();
            Assert.Equal(_content, File.ReadAllBytes(watcher.Completed().InstallerPath));
        }

        [Fact]
        public async Task CancelledDownloadLeavesNothingBehind()
        {
            var updater = new Updater();
            var watcher = new DownloadWatcher(updater);
            FileStream writer = await StartAsync(updater, "Canceller");

            updater.CancelDownloadingUpdate();
            // The pipe is closed only after the cancel.
            writer.Dispose();

            Assert.False(watcher.EndsWithin(TimeSpan.FromMilliseconds(500)));
            // A cancelled job must leave no file in the downloads folder.
            Assert.Empty(Directory.GetFileSystemEntries(_downloads));
        }

        [Fact]
        public async Task PausedDownloadIsFoundByNameAndFinishedByAnotherUpdater()
        {
            var first = new Updater();
            FileStream writer = await StartAsync(first, "Handover");
            // The first updater is abandoned while its job is suspended.
            first.PauseDownloadingUpdate();

            var second = new Updater();
            var watcher = new DownloadWatcher(second);
            // The second updater has the same product and version and returns true, finishing the
            // paused job rather than failing.
            Assert.True(await second.StartDownloadAsync(new DownloadOptions(_downloads), DownloadTest.Response("Handover", "1.0.0", _source, TestFolder.Sha1(_content))));
            Finish(writer);

            Assert.Equal(_content, File.ReadAllBytes(watcher.Completed().InstallerPath));
        }

        [Fact]
        public async Task PausedDownloadOfOlderVersionIsCancelledAndNewerOneDownloaded()
        {
            // The 1.0.0 job is left unfinished, with its pipe still open.
            FileStream writer = await StartAsync(new Updater(), "Upgrader");
            byte[] newer = TestFolder.RandomBytes(3000);
            string newerSource = _folder.Write("newer.msi", newer);

            var second = new Updater();
            var watcher = new DownloadWatcher(second);
            // Version 1.2.0 comes from a plain file, and its content is what must end up
            // installed.
            Assert.True(await second.StartDownloadAsync(new DownloadOptions(_downloads), DownloadTest.Response("Upgrader", "1.2.0", newerSource, TestFolder.Sha1(newer))));
            // Closing the pipe ends the old source after the newer download has started.
            writer.Dispose();

            Assert.Equal(newer, File.ReadAllBytes(watcher.Completed().InstallerPath));
        }

        [Fact]
        public async Task TransferredJobFoundByNameIsCompletedWithoutNewTransfer()
        {
            // "Finder1Update" follows the updater's naming of product plus major version, so the
            // updater finds this job by name.
            string installer = Path.Combine(_downloads, "Finder1Update.msi");
            string source = _folder.Write("finder.msi", _content);
            new BackgroundCopyManager5_0Class().CreateJob("Finder1Update", BG_JOB_TYPE.BG_JOB_TYPE_DOWNLOAD, out _, out IBackgroundCopyJob job);
            job.AddFile(new Uri(source).AbsoluteUri, installer);
            job.Resume();
            // Waits up to 200 × 50 ms for BITS to finish the transfer.
            for (int i = 0; i < 200 && State(job) != BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED; i++)
            {
                Thread.Sleep(50);
            }

            // A new transfer would bring these bytes, whose hash is not the expected one.
            File.WriteAllBytes(source, new byte[1]);
            var updater = new Updater();
            var watcher = new DownloadWatcher(updater);

            // False means no new transfer was started. The completed file holds the original
            // content, not the single byte now in the source.
            Assert.False(await updater.StartDownloadAsync(new DownloadOptions(_downloads), DownloadTest.Response("Finder", "1.0.0", source, TestFolder.Sha1(_content))));
            Assert.Equal(_content, File.ReadAllBytes(watcher.Completed().InstallerPath));
        }

        public void Dispose()
        {
            _folder.Dispose();
        }
    }
}
