/*
 * Starts an update server executable under mono on a loopback port and serves a catalog folder.
 * The constructor blocks until the server prints its first line, so callers can use Uri at once.
 * Dispose kills the process and waits for it to exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace TorroTroTest
{
    /// <summary>
    /// Runs the stand-in update service (stubs/UpdateServer) on a free loopback port over a catalog folder.
    /// </summary>
    internal sealed class UpdateServerProcess : IDisposable
    {
        private readonly Process _process;

        internal UpdateServerProcess(string catalogFolder)
        {
            // The port comes from FreePort, and the trailing slash is part of the URI passed to
            // the server.
            Uri = new Uri($"http://127.0.0.1:{FreePort()}/");
            string server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateServer.exe");
            _process = Process.Start(new ProcessStartInfo("mono", $"\"{server}\" {Uri} \"{catalogFolder}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Standard output is redirected only to read this first line, which shows the server
            // is listening.
            Assert.StartsWith("Listening on", _process.StandardOutput.ReadLine());
        }

        internal Uri Uri { get; }

        internal static int FreePort()
        {
            // Port 0 lets the system pick an unused port. The listener is stopped straight away so
            // the server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Kill alone does not wait for the process to end, so WaitForExit follows it.
            _process.Kill();
            _process.WaitForExit();
        }
    }
}
