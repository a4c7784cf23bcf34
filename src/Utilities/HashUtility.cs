using System;
using System.IO;
using System.Security.Cryptography;

namespace TorroTro.Utilities
{
    /// <summary>
    /// Allows the Updater to compute hash codes for files for security and integrity
    /// </summary>
    internal sealed class HashUtility : IHashUtility
    {
        private readonly IFile _file;

        public HashUtility(IFile file)
        {
            _file = file ?? throw new ArgumentNullException(nameof(file));
        }

        /// <summary>
        /// Computes the SHA1 hash of the given file
        /// </summary>
        /// <param name="fileName">Full name (including path) of file to compute hash for.</param>
        /// <returns>Computed SHA1 hash, returned in hexadecimal without delimiters.</returns>
        public string GetSHA1Hash(string fileName)
        {
            using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
            {
                return ComputeHash(fileName, sha1);
            }
        }

        /// <summary>
        /// Computes the SHA256 hash of the given file.
        /// </summary>
        /// <param name="fileName">Full name (including path) of file to compute hash for.</param>
        /// <returns>Computed SHA256 hash, returned in hexadecimal without delimiters.</returns>
        public string GetSHA256Hash(string fileName)
        {
            using (SHA256CryptoServiceProvider sha256 = new SHA256CryptoServiceProvider())
            {
                return ComputeHash(fileName, sha256);
            }
        }

        /// <summary>
        /// Asserts that the provided file has a given hash value.
        /// </summary>
        /// <param name="fileName">Full name (including path) of file to compute hash for.</param>
        /// <param name="expectedHash">The expected hash value for the file. The hash algorithm utilized is SHA1.</param>
        public void AssertFileHasExpectedSHA1Hash(string fileName, string expectedHash)
        {
            string computedHash = GetSHA1Hash(fileName);
            if (string.Compare(expectedHash, computedHash, true) != 0)
            {
                throw new InvalidHashException(
                    "The file at the path " + fileName +" did not have the expected SHA1 Hash." +
                    " Hash was " + computedHash + ", but expected " + expectedHash + ".");
            }
        }

        private string ComputeHash(string fileName, HashAlgorithm hashAlgorithm)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            using (Stream inStream = _file.OpenRead(fileName))
            {
                return BitConverter.ToString(hashAlgorithm.ComputeHash(inStream)).Replace("-", "");
            }
        }
    }
}
