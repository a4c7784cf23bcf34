/*
 * Passes process launches straight to Process.Start behind IProcess, so Updater can start the
 * verified installer with elevated start info.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    /// <inheritdoc />
    [ExcludeFromCodeCoverage]
    internal class ProcessWrapper : IProcess
    {
        /// <inheritdoc />
        public Process Start(string fileName, string arguments)
        {
            // Starts fileName with the arguments as a single command-line string.
            return Process.Start(fileName, arguments);
        }

        /// <inheritdoc />
        public Process Start(ProcessStartInfo startInfo)
        {
            return Process.Start(startInfo);
        }
    }
}
