/*
 * Tests Updater.InstallUpdate against a shell-script installer. The script records its arguments
 * in a file beside itself, which lets the test see the command line the updater built. A second
 * test checks that a hash mismatch is refused by both the synchronous and the asynchronous
 * install.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TorroTro;
using Xunit;

namespace TorroTroTest
{
    public class InstallTest : IDisposable
    {
        private readonly TestFolder _folder = new TestFolder();
        private readonly Updater _updater = new Updater();

        /// <summary>
        /// Writes an installer that records the arguments it was started with in a file beside it.
        /// </summary>
        private string WriteInstaller()
        {
            // The script writes a temporary file and then renames it, so the poll below never
            // reads half-written arguments. $0 is the script's own path.
            string installer = _folder.Write("setup.sh", Encoding.ASCII.GetBytes("#!/bin/sh\necho \"$*\" > \"$0.args.tmp\" && mv \"$0.args.tmp\" \"$0.args\"\n"));
            TestFolder.MakeExecutable(installer);
            return installer;
        }

        [Fact]
        public void InstallerIsStartedWithTheInstallOptionsArguments()
        {
            string installer = WriteInstaller();

            _updater.InstallUpdate(new DownloadResult(installer, TestFolder.Sha1(File.ReadAllBytes(installer))), InstallOptions.Quiet);

            // The installer runs as a separate process, so the test polls up to 200 times at 50
            // ms, about 10 seconds.
            for (int i = 0; i < 200 && !File.Exists(installer + ".args"); i++)
            {
                Thread.Sleep(50);
            }

            // The expected text ends in a newline because echo appends one.
            Assert.Equal("/q /norestart SOLVOFEN_INSTALLED_BY_UPDATER=1\n", File.ReadAllText(installer + ".args"));
        }

        [Fact]
        public async Task InstallerWithWrongHashIsRefused()
        {
            // The hash given is that of one zero byte, not of the script.
            var result = new DownloadResult(WriteInstaller(), TestFolder.Sha1(new byte[1]));

            Assert.Throws<UnableToInstallUpdateException>(() => _updater.InstallUpdate(result, InstallOptions.Quiet));
            await Assert.ThrowsAsync<UnableToInstallUpdateException>(() => _updater.InstallUpdateAsync(result));
        }

        public void Dispose()
        {
            _folder.Dispose();
        }
    }
}
