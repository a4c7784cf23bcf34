/*
 * Tests Updater.CheckForUpdatesAsync against a running UpdateServer process and against saved
 * response files. Each test builds its inputs in a TestFolder that Dispose disposes: a catalog and
 * installers for the service, or XML files for the file path. The cases cover picking the newest
 * release above the current version and the up-to-date answer. They also cover failures from a
 * SOAP fault, an unreachable server, a missing file and a file that is not XML, each expected to
 * throw CheckForUpdatesException.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using TorroTro;
using Xunit;

namespace TorroTroTest
{
    public class CheckForUpdatesTest : IDisposable
    {
        private readonly TestFolder _folder = new TestFolder();

        private Task<UpdateResponse> CheckAsync(Uri serverUri, Version currentVersion)
        {
            return new Updater { ServerUri = serverUri }.CheckForUpdatesAsync(new ProductInfo("Tool", currentVersion));
        }

        [Fact]
        public async Task ServiceAnswersNewestReleaseAboveCurrentVersion()
        {
            byte[] installer = TestFolder.RandomBytes(500);
            string installerPath = _folder.Write("Tool-2.0.0.sh", installer);
            _folder.Write("Tool-1.5.0.sh", new byte[1]);
            // Release 1.5.0 is also above 1.2.0, and 9.0.0 belongs to another product. An answer
            // of 2.0.0 therefore shows both the newest-first order and the product filter.
            _folder.Write("catalog.xml", Encoding.UTF8.GetBytes(
                "<catalog>" +
                "<release product='Tool' version='2.0.0' installer='Tool-2.0.0.sh' notes='https://updates.example/2.0.0' />" +
                "<release product='Tool' version='1.5.0' installer='Tool-1.5.0.sh' notes='https://updates.example/1.5.0' />" +
                "<release product='Other' version='9.0.0' installer='Tool-1.5.0.sh' notes='https://updates.example/9.0.0' />" +
                "</catalog>"));

            using (var server = new UpdateServerProcess(_folder.Path))
            {
                UpdateResponse older = await CheckAsync(server.Uri, new Version(1, 2, 0));
                Assert.Equal(new Version(2, 0, 0), older.NextVersion);
                Assert.Equal(new Uri("https://updates.example/2.0.0"), older.ReleaseNotesURL);
                // The server links the installer by the file URI of its full path and hashes its
                // bytes with SHA-1, so both compare against the local file.
                Assert.Equal(new Uri(installerPath), older.DownloadLink);
                Assert.Equal(TestFolder.Sha1(installer), older.FileHashCode);
                Assert.False(older.IsUpToDate());

                // A current version of 2.0.0 equals the newest release. The server takes only
                // releases strictly above it, so the result is empty and counts as up to date.
                Assert.True((await CheckAsync(server.Uri, new Version(2, 0, 0))).IsUpToDate());
            }
        }

        [Fact]
        public async Task ServiceErrorOrNoServiceThrowsCheckForUpdatesException()
        {
            // A folder without catalog.xml makes the service answer a SOAP fault.
            using (var server = new UpdateServerProcess(_folder.Path))
            {
                await Assert.ThrowsAsync<CheckForUpdatesException>(() => CheckAsync(server.Uri, new Version(1, 0, 0)));
            }

            // A free port with nothing listening on it makes the connection fail.
            await Assert.ThrowsAsync<CheckForUpdatesException>(() => CheckAsync(new Uri($"http://127.0.0.1:{UpdateServerProcess.FreePort()}/"), new Version(1, 0, 0)));
        }

        [Fact]
        public async Task ResponseFileGivesNextVersion()
        {
            // The file holds only the result element, with no SOAP envelope around it.
            string file = _folder.Write("response.xml", Encoding.UTF8.GetBytes(
                "<CheckForUpdatesResult xmlns='http://localhost/TorroTro'><NextVersion>3.1.0</NextVersion><InfoLink>https://updates.example/3.1.0</InfoLink></CheckForUpdatesResult>"));

            UpdateResponse response = await CheckAsync(new Uri(file), new Version(3, 0, 0));

            Assert.Equal(new Version(3, 1, 0), response.NextVersion);
            Assert.Equal(new Uri("https://updates.example/3.1.0"), response.ReleaseNotesURL);
            Assert.False(response.IsUpToDate());
        }

        [Fact]
        public async Task MissingOrBrokenResponseFileThrowsCheckForUpdatesException()
        {
            string broken = _folder.Write("broken.xml", Encoding.UTF8.GetBytes("not XML"));

            await Assert.ThrowsAsync<CheckForUpdatesException>(() => CheckAsync(new Uri(Path.Combine(_folder.Path, "missing.xml")), new Version(1, 0, 0)));
            await Assert.ThrowsAsync<CheckForUpdatesException>(() => CheckAsync(new Uri(broken), new Version(1, 0, 0)));
        }

        public void Dispose()
        {
            _folder.Dispose();
        }
    }
}
