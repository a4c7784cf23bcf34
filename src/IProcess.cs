/*
 * Abstraction over starting processes, by file name and arguments or by start info.
 */
using System.Diagnostics;

namespace TorroTro
{
    internal interface IProcess
    {
        System.Diagnostics.Process Start(string fileName, string arguments);

        System.Diagnostics.Process Start(ProcessStartInfo startInfo);
    }
}
