/*
 * Computes SHA-1 or SHA-256 file hashes and checks a file against an expected SHA-1.
 */
namespace TorroTro.Utilities
{
    internal interface IHashUtility
    {
        void AssertFileHasExpectedSHA1Hash(string fileName, string expectedHash);
        string GetSHA1Hash(string fileName);
        string GetSHA256Hash(string fileName);
    }
}
