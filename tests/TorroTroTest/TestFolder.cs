/*
 * Gives each test a uniquely named folder under the system temp path and writes files, subfolders
 * and named pipes into it. It also provides random content and SHA-1 hashes matching what the
 * update responses expect. mkfifo and chmod are called through libc, so these helpers need a
 * Unix-like system.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Xunit;

namespace TorroTroTest
{
    /// <summary>
    /// A temporary folder for a test's files, deleted with the test.
    /// </summary>
    internal sealed class TestFolder : IDisposable
    {
        /// <summary>
        /// Shared by all instances, so access is locked: Random is not thread-safe, and test
        /// classes may run in parallel.
        /// </summary>
        private static readonly Random _random = new Random();

        internal TestFolder()
        {
            // The "N" format gives 32 hex digits without dashes, so each instance gets its own
            // folder.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "TorroTroTest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        internal string Path { get; }

        internal string Write(string name, byte[] content)
        {
            string path = System.IO.Path.Combine(Path, name);
            File.WriteAllBytes(path, content);
            return path;
        }

        /// <summary>
        /// Makes a named pipe, a download source that the test writes while the download runs.
        /// </summary>
        internal string Fifo(string name)
        {
            string path = System.IO.Path.Combine(Path, name);
            // Octal 600, decimal 384, gives the owner read and write access. mkfifo returns 0 on
            // success.
            Assert.Equal(0, mkfifo(path, Convert.ToUInt32("600", 8)));
            return path;
        }

        internal string Folder(string name)
        {
            return Directory.CreateDirectory(System.IO.Path.Combine(Path, name)).FullName;
        }

        internal static void MakeExecutable(string path)
        {
            // Octal 755, decimal 493, lets the owner write and everyone read and execute.
            Assert.Equal(0, chmod(path, Convert.ToUInt32("755", 8)));
        }

        internal static byte[] RandomBytes(int count)
        {
            var bytes = new byte[count];
            lock (_random)
            {
                _random.NextBytes(bytes);
            }

            return bytes;
        }

        internal static string Sha1(byte[] content)
        {
            using (var sha1 = SHA1.Create())
            {
                // Uppercase hex without dashes: 20 hash bytes become 40 characters.
                return BitConverter.ToString(sha1.ComputeHash(content)).Replace("-", "");
            }
        }

        public void Dispose()
        {
            // Recursive, so subfolders, pipes and downloaded files go too.
            Directory.Delete(Path, true);
        }

        [DllImport("libc")]
        private static extern int mkfifo(string path, uint mode);

        [DllImport("libc")]
        private static extern int chmod(string path, uint mode);
    }
}
