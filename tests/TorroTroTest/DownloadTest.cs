/*
 * Tests Updater.StartDownloadAsync with sources that are local files. Each test writes a source
 * file into its own temporary folder and builds an UpdateResponse carrying that file's SHA-1. It
 * attaches a DownloadWatcher before starting, then checks either the finished installer or the
 * reported error code. Dispose deletes the folder after each test.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using TorroTro;
using Xunit;

namespace TorroTroTest
{
    public class DownloadTest : IDisposable
    {
        private readonly TestFolder _folder = new TestFolder();
        private readonly Updater _updater = new Updater();

        /// <summary>
        /// Also used by PauseResumeCancelTest. The version must parse as System.Version, and the
        /// source must be an absolute path or URI, or the constructors throw.
        /// </summary>
        internal static UpdateResponse Response(string product, string version, string source, string hash)
        {
            return new UpdateResponse
            {
                Product = product,
                NextVersion = new Version(version),
                DownloadLink = new Uri(source),
                FileHashCode = hash
            };
        }

        /// <summary>
        /// The second case puts a space in the source path.
        /// </summary>
        [Theory]
        [InlineData("releases")]
        [InlineData("new releases")]
        public async Task DownloadCompletesIntoInstallerNamedAfterProductAndMajorVersion(string sourceFolder)
        {
            byte[] content = TestFolder.RandomBytes(100000);
            _folder.Folder(sourceFolder);
            string source = _folder.Write(Path.Combine(sourceFolder, "source.msi"), content);
            string downloads = _folder.Folder("downloads");
            // The watcher subscribes before the download starts, so an event raised during the
            // call is not missed.
            var watcher = new DownloadWatcher(_updater);

            Assert.True(await _updater.StartDownloadAsync(new DownloadOptions(downloads), Response("Viewer", "3.2.1", source, TestFolder.Sha1(content))));

            DownloadResult result = watcher.Completed();
            // The installer name is the product plus the major version: product "Viewer" at 3.2.1
            // gives "Viewer3Update.msi".
            Assert.Equal(Path.Combine(downloads, "Viewer3Update.msi"), result.InstallerPath);
            Assert.Equal(content, File.ReadAllBytes(result.InstallerPath));
        }

        [Fact]
        public async Task DownloadWithWrongHashEndsInInvalidHashcodeError()
        {
            string source = _folder.Write("source.msi", TestFolder.RandomBytes(1000));
            var watcher = new DownloadWatcher(_updater);

            // The expected hash is that of a single zero byte, which does not match the 1000
            // random bytes served.
            await _updater.StartDownloadAsync(new DownloadOptions(_folder.Path), Response("Hasher", "1.0.0", source, TestFolder.Sha1(new byte[1])));

            Assert.Equal(DownloadErrorCodes.InvalidHashcodeError, watcher.Error());
        }

        [Fact]
        public async Task DownloadIntoMissingFolderEndsInLocalFileError()
        {
            byte[] content = TestFolder.RandomBytes(1000);
            string source = _folder.Write("source.msi", content);
            var watcher = new DownloadWatcher(_updater);

            // The "missing" subfolder is never created.
            await _updater.StartDownloadAsync(new DownloadOptions(Path.Combine(_folder.Path, "missing")), Response("Lost", "1.0.0", source, TestFolder.Sha1(content)));

            Assert.Equal(DownloadErrorCodes.DownloadLocalFileError, watcher.Error());
        }

        [Fact]
        public async Task InstallerAlreadyDownloadedCompletesAtOnce()
        {
            byte[] content = TestFolder.RandomBytes(1000);
            string source = _folder.Write("source.msi", content);
            // An installer with the expected name "Keeper2Update.msi" and the matching content
            // already exists.
            string installer = _folder.Write("Keeper2Update.msi", content);
            var watcher = new DownloadWatcher(_updater);

            // False means no transfer was started.
            Assert.False(await _updater.StartDownloadAsync(new DownloadOptions(_folder.Path), Response("Keeper", "2.0.0", source, TestFolder.Sha1(content))));

            // A zero timeout passes only if the completion event was already raised before the
            // call returned.
            Assert.True(watcher.EndsWithin(TimeSpan.Zero));
            Assert.Equal(installer, watcher.Completed().InstallerPath);
        }

        public void Dispose()
        {
            _folder.Dispose();
        }
    }
}
