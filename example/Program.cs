/*
 * Runs one update cycle from the command line: asks the server, or a response file, whether the
 * named product has a newer version, and if so downloads it into the given folder with percent
 * progress and installs it quietly. The updater's completion and error events are bridged into a
 * task, which is awaited after the download starts. Exit code 0 means up to date or installed, 1 a
 * reported failure and 2 wrong usage.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace TorroTro.Example
{
    /// <summary>
    /// Checks for an update, downloads it with progress and installs it, as a product that links TorroTro does.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: Example <server URI or response file> <product> <current version> <download folder>");
                return 2;
            }

            try
            {
                return RunAsync(args).GetAwaiter().GetResult();
            }
            catch (Exception ex) when (ex is CheckForUpdatesException || ex is UnableToInstallUpdateException || ex is ArgumentException)
            {
                Console.Error.WriteLine("Error: " + ex.Message);
                return 1;
            }
        }

        private static async Task<int> RunAsync(string[] args)
        {
            // An argument that is not an absolute URI becomes the file URI of its full path, so a
            // saved response file can serve as the server.
            var updater = new Updater
            {
                ServerUri = Uri.TryCreate(args[0], UriKind.Absolute, out Uri serverUri) ? serverUri : new Uri(Path.GetFullPath(args[0]))
            };

            UpdateResponse response = await updater.CheckForUpdatesAsync(new ProductInfo(args[1], new Version(args[2])));
            Console.Write(response);
            if (response.IsUpToDate())
            {
                Console.WriteLine("Up to date.");
                return 0;
            }

            var outcome = new TaskCompletionSource<DownloadResult>();
            // TrySetResult ignores any event after the first one instead of throwing.
            updater.DownloadCompleted += (sender, e) => outcome.TrySetResult(e.Result);
            updater.DownloadError += (sender, e) =>
            {
                Console.Write(e.Result);
                outcome.TrySetResult(null);
            };

            await updater.StartDownloadAsync(new DownloadOptions(args[3]), response, new Progress<int>(percent => Console.WriteLine($"Downloaded {percent}%")));
            DownloadResult result = await outcome.Task;
            if (result == null)
            {
                return 1;
            }

            Console.Write(result);
            updater.InstallUpdate(result, InstallOptions.Quiet);
            return 0;
        }
    }
}
